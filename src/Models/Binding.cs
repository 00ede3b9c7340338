namespace Northwoods.Go.Models
{
    /// <summary>Converts a data value to a target value.</summary>
    public delegate object SimpleConversion(object val);
    /// <summary>Converts a data value to a target value, given the target object.</summary>
    public delegate object TargetConversion(object val, object target);
    /// <summary>Converts a target value back to a data value, given the data object.</summary>
    public delegate object BackConversion(object val, object data);

    public partial class Binding
    {
        public Binding(string targetprop, string sourceprop, SimpleConversion? conv, BackConversion? backconv = null) { }
        public Binding(string targetprop, string sourceprop, SimpleConversion? conv, SimpleConversion? backconv) { }
        public Binding(string targetprop, string sourceprop, TargetConversion? conv = null, BackConversion? backconv = null) { }
        public Binding(string targetprop, string sourceprop, TargetConversion? conv, SimpleConversion? backconv) { }
        internal object _TargetElement;
        internal void UpdateSource(object obj, object data, string propname, Panel bindpanel) { throw new NotImplementedException(); }
    }
}
