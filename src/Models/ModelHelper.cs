namespace Northwoods.Go.Models
{
    internal static partial class ModelHelper
    {
        internal static void PropertySet(object obj, string propertyname, object value, bool b) { throw new NotImplementedException(); }
        internal static void SafePropertySet(object obj, PropertyInfo prop, object value) { throw new NotImplementedException(); }
    }
}
