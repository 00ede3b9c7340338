using System;
using System.ComponentModel;
using System.Globalization;

namespace Northwoods.Go
{
    // Type converter for the Brush class.
    internal class BrushTypeConverter : TypeConverter
    {
        /// This can convert from a string.
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return false;
        }

        /// This converts a string into a Brush.
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string) && value != null)
            {
                Trace.Error("Can't convert to Brush");
            }
            // A null value passes through as a null string, so the result is whatever Brush makes
            // of null. A non-string value is reported but still converted, arriving as null.
            return new Brush(value as string);
        }
    }
}
