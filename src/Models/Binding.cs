namespace Northwoods.Go.Models
{
    /// <summary>Converts a data value to a target value.</summary>
    public delegate object SimpleConversion(object val);
    /// <summary>Converts a data value to a target value, given the target object.</summary>
    public delegate object TargetConversion(object val, object target);
    /// <summary>Converts a target value back to a data value, given the data object.</summary>
    public delegate object BackConversion(object val, object data);

    /// <summary>
    /// A Binding sets a target property of a <see cref="GraphObject"/> (or of a row or column definition) from a
    /// source property of the data of its binding panel, optionally through a conversion.
    /// </summary>
    /// <remarks>
    /// A binding with a back conversion is two-way: a change of the target property is written back to the data.
    /// An empty source property name binds to the whole data object.
    /// </remarks>
    public class Binding
    {
        private readonly string _TargetProperty;
        private readonly string _SourceProperty;
        private readonly TargetConversion _Converter;
        private readonly BackConversion _BackConverter;
        internal object _TargetElement;

        /// <summary>Creates a binding with a one-value conversion and an optional back conversion that sees the data.</summary>
        public Binding(string targetprop, string sourceprop, SimpleConversion? conv, BackConversion? backconv = null)
            : this(targetprop, sourceprop, Wrap(conv), backconv) { }

        /// <summary>Creates a binding with one-value conversions in both directions.</summary>
        public Binding(string targetprop, string sourceprop, SimpleConversion? conv, SimpleConversion? backconv)
            : this(targetprop, sourceprop, Wrap(conv), WrapBack(backconv)) { }

        /// <summary>Creates a binding with a conversion that sees the target and an optional back conversion that sees the data.</summary>
        public Binding(string targetprop, string sourceprop, TargetConversion? conv = null, BackConversion? backconv = null)
        {
            _TargetProperty = targetprop ?? "";
            _SourceProperty = sourceprop ?? "";
            _Converter = conv;
            _BackConverter = backconv;
        }

        /// <summary>Creates a binding with a conversion that sees the target and a one-value back conversion.</summary>
        public Binding(string targetprop, string sourceprop, TargetConversion? conv, SimpleConversion? backconv)
            : this(targetprop, sourceprop, conv, WrapBack(backconv)) { }

        private static TargetConversion Wrap(SimpleConversion conv)
        {
            return conv == null ? null : (val, target) => conv(val);
        }

        private static BackConversion WrapBack(SimpleConversion conv)
        {
            return conv == null ? null : (val, data) => conv(val);
        }

        /// <summary>Gets the name of the data property that is read; empty for the whole data object.</summary>
        public string SourceProperty => _SourceProperty;

        /// <summary>
        /// Sets the target property of obj from the data, through the conversion.
        /// A data object that lacks the source property leaves the target unchanged.
        /// </summary>
        internal void UpdateTarget(object obj, object data)
        {
            if (_TargetProperty.Length == 0) return;
            if (!ModelHelper.TryPropertyGet(data, _SourceProperty, out object val)) return;
            if (_Converter != null) val = _Converter(val, obj);
            ModelHelper.PropertySet(obj, _TargetProperty, val, false);
        }

        /// <summary>
        /// Writes the changed target property of obj back to the data through the back conversion, when this
        /// binding is two-way and targets propname; then the other bindings of the binding panel that read
        /// the same source property are brought up to date.
        /// </summary>
        internal void UpdateSource(object obj, object data, string propname, Panel bindpanel)
        {
            if (_BackConverter == null || _SourceProperty.Length == 0 || propname != _TargetProperty) return;
            if (!ModelHelper.TryPropertyGet(obj, _TargetProperty, out object val)) return;
            val = _BackConverter(val, data);
            ModelHelper.TryPropertyGet(data, _SourceProperty, out object oldval);
            if (Equals(oldval, val)) return;
            ModelHelper.PropertySet(data, _SourceProperty, val, true);
            if (bindpanel != null) bindpanel.UpdateTargetBindings(_SourceProperty, this);
        }

        /// <summary>Describes this binding's target and source properties.</summary>
        public override string ToString()
        {
            return "Binding(" + _TargetProperty + ":" + _SourceProperty + (_BackConverter != null ? " TwoWay" : "") + ")";
        }
    }
}
