using System.Globalization;

namespace Northwoods.Go.Models
{
    /// <summary>
    /// Reads and writes named properties of target objects and data objects (objects with public properties, or
    /// IDictionary&lt;string, object&gt;), converting a value to the property's type when it is not already of it.
    /// </summary>
    internal static class ModelHelper
    {
        /// <summary>
        /// Sets the named property of obj (or the key of a dictionary). An unknown property is reported
        /// through Trace.Error, unless quiet is true.
        /// </summary>
        internal static void PropertySet(object obj, string propertyname, object value, bool quiet)
        {
            if (obj is IDictionary<string, object> dict)
            {
                dict[propertyname] = value;
                return;
            }
            PropertyInfo prop = FindProperty(obj.GetType(), propertyname);
            if (prop == null || prop.GetSetMethod() == null)
            {
                if (!quiet) Trace.Error("Unknown or read-only property \"" + propertyname + "\" on " + obj);
                return;
            }
            SafePropertySet(obj, prop, value);
        }

        /// <summary>
        /// Sets a public writable property, converting the value to the property's type; a value that
        /// cannot be converted is reported through Trace.Error and the property is left unchanged.
        /// An exception thrown by the setter comes out as itself, not wrapped by reflection.
        /// </summary>
        internal static void SafePropertySet(object obj, PropertyInfo prop, object value)
        {
            if (prop.GetSetMethod() == null) return;
            if (!TryConvert(value, prop.PropertyType, out object converted))
            {
                Trace.Error("Cannot convert " + value + " to " + prop.PropertyType.Name + " for property " + prop.Name + " on " + obj);
                return;
            }
            try
            {
                prop.SetValue(obj, converted);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        /// <summary>
        /// Reads the named property of obj (or the key of a dictionary); an empty name gives obj itself.
        /// Returns false when obj has no such property or key.
        /// </summary>
        internal static bool TryPropertyGet(object obj, string propertyname, out object value)
        {
            value = null;
            if (obj == null) return false;
            if (string.IsNullOrEmpty(propertyname))
            {
                value = obj;
                return true;
            }
            if (obj is IDictionary<string, object> dict) return dict.TryGetValue(propertyname, out value);
            PropertyInfo prop = FindProperty(obj.GetType(), propertyname);
            if (prop == null || prop.GetGetMethod() == null || prop.GetIndexParameters().Length > 0) return false;
            value = prop.GetValue(obj);
            return true;
        }

        /// <summary>
        /// A copy of a data object: a new dictionary with the same entries, or a member-wise clone of any other object.
        /// </summary>
        internal static object CopyData(object data)
        {
            if (data == null || data is string || data.GetType().IsValueType) return data;
            if (data is IDictionary<string, object> dict)
            {
                var copy = (IDictionary<string, object>)Activator.CreateInstance(data.GetType());
                foreach (var kvp in dict) copy[kvp.Key] = kvp.Value;
                return copy;
            }
            return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(data, null);
        }

        // The most derived public instance property of that name (a property re-declared with "new" appears
        // once per declaring class, the most derived first).
        private static PropertyInfo FindProperty(Type type, string propertyname)
        {
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.Name == propertyname) return p;
            }
            return null;
        }

        // Converts a value to a type: an instance of it as is; null for reference and nullable types; a string
        // through the type's TypeConverter (e.g. Brush) or as an enum name; numbers and other IConvertible values
        // through Convert.ChangeType.
        private static bool TryConvert(object value, Type type, out object result)
        {
            result = value;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null) return !type.IsValueType || target != type;
            if (target.IsInstanceOfType(value)) return true;
            Type vtype = value.GetType();
            if (target.IsEnum)
            {
                if (value is string s)
                {
                    try { result = Enum.Parse(target, s, true); return true; } catch (ArgumentException) { return false; }
                }
                if (value is IConvertible) { result = Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture)); return true; }
                return false;
            }
            var converter = TypeDescriptor.GetConverter(target);
            if (converter != null && converter.CanConvertFrom(vtype))
            {
                try { result = converter.ConvertFrom(null, CultureInfo.InvariantCulture, value); return true; }
                catch (Exception) { return false; }
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
            {
                try { result = Convert.ChangeType(value, target, CultureInfo.InvariantCulture); return true; }
                catch (FormatException) { return false; }
                catch (InvalidCastException) { return false; }
                catch (OverflowException) { return false; }
            }
            return false;
        }
    }
}
