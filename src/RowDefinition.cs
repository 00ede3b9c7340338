using Northwoods.Go.Models;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Northwoods.Go
{
    /// <summary>
    /// This class describes a row in a <see cref="Panel" /> that is arranged as a table.
    /// A RowDefinition may only belong to a single Panel.
    /// </summary>
    public class RowDefinition
    {
        private Panel _Panel;
        private protected int _Row;
        private protected double _MinHeight;
        private protected double _Position;
        private Stretch _Stretch;
        private Margin? _SeparatorPadding;
        private Brush _SeparatorStroke;
        private float[] _SeparatorDashArray;
        private Brush _Background;
        private bool _CoversSeparators;
        internal List<Binding> _Binds;
        private protected double _Actual;
        private protected double _Measured;
        private static RowDefinition _CachedInstance;
        private protected double _MaxHeight = double.PositiveInfinity;
        private Spot _Alignment = Spot.Default;
        private Sizing _Sizing = Sizing.Default;
        private double _SeparatorStrokeWidth = double.NaN;
        private protected double _Height = double.NaN;

        /// <summary>
        /// Create a new row definition.
        /// </summary>
        public RowDefinition() {
        }

        [Undocumented]
        public RowDefinition Copy() {
          // The copy shares the brushes and the binding list with this row, but gets its own dash
          // array, so editing one dash array does not alter the other. The Panel is not copied, so
          // the copy belongs to no panel.
          var rd = new RowDefinition();
          rd._Row = _Row;
          rd._Height = _Height;
          rd._MinHeight = _MinHeight;
          rd._MaxHeight = _MaxHeight;
          rd._Alignment = _Alignment;
          rd._Actual = _Actual;
          rd._Measured = _Measured;
          rd._Position = _Position;
          rd._Stretch = _Stretch;
          rd._Sizing = _Sizing;
          rd._SeparatorPadding = _SeparatorPadding;
          rd._SeparatorStroke = _SeparatorStroke;
          rd._SeparatorStrokeWidth = _SeparatorStrokeWidth;
          rd._SeparatorDashArray = null;
          if (_SeparatorDashArray != null) {
            rd._SeparatorDashArray = new float[_SeparatorDashArray.Length];
            Array.Copy(_SeparatorDashArray, rd._SeparatorDashArray, _SeparatorDashArray.Length);
          }
          rd._Background = _Background;
          rd._CoversSeparators = _CoversSeparators;
          rd._Binds = _Binds;
          return rd;
        }

        [Undocumented]
        public void CopyFrom(RowDefinition rd) {
          MinHeight = rd.MinHeight;
          MaxHeight = rd.MaxHeight;
          // Height is set after the limits, so its clamp of the actual height uses the copied
          // MinHeight and MaxHeight.
          Height = rd.Height;
          Alignment = rd.Alignment;
          Stretch = rd.Stretch;
          Sizing = rd.Sizing;
          _SeparatorPadding = rd.SeparatorPadding;
          SeparatorStroke = rd.SeparatorStroke;
          SeparatorStrokeWidth = rd.SeparatorStrokeWidth;
          _SeparatorDashArray = null;
          if (rd.SeparatorDashArray != null) {
            _SeparatorDashArray = new float[rd.SeparatorDashArray.Length];
            rd.SeparatorDashArray.CopyTo(_SeparatorDashArray, 0);
          }
          Background = rd.Background;
          CoversSeparators = rd.CoversSeparators;
          // The binding list is shared with the source row, so a later Bind on either row also
          // adds to the other.
          _Binds = rd._Binds;
        }

        [Undocumented]
        public override String ToString() {
          return "RowDefinition(" + _Row + ") #" + GetHashCode();
        }

        [Undocumented]
        public double ComputeEffectiveSpacing(int first) {
          double spc = 0;
          Panel panel = _Panel;
          if (_Row != first) {
            Brush stroke = SeparatorStroke;
            if (stroke == null && panel != null) stroke = panel.DefaultRowSeparatorStroke;
            if (stroke != null) {
              spc = SeparatorStrokeWidth;
              if (Double.IsNaN(spc)) {
                if (panel != null) spc = panel.DefaultRowSeparatorStrokeWidth; else spc = 0;
              }
            }
          }
          Margin? pad = _SeparatorPadding;
          if (pad == null) {
            if (panel != null) {
              pad = panel.DefaultSeparatorPadding;
            } else {
              return spc;
            }
          }
          return spc + pad.Value.Top;
        }

        [Undocumented]
        public double ComputeEffectiveSpacing() {
          double spc = 0;
          Panel panel = _Panel;
          int first = 0;
          // The first row that gets no separator is the first row, in RowDefs order, whose actual
          // height is nonzero, so a collapsed leading row does not push a separator onto the row
          // below it. Outside a table panel the first row is taken to be row 0.
          if (panel != null && panel.Type == PanelLayouts.PanelLayoutTable.Instance) {
            foreach (KeyValuePair<int, RowDefinition> kvp in panel.RowDefs) {
              RowDefinition rd = kvp.Value;
              if (rd.ActualHeight != 0) {  // ignore spacing above rows that have no height
                first = rd._Row;
                break;
              }
            }
          }
          // Only rows after the first get a separator stroke width; a stroke of its own or from
          // the panel must exist, and a NaN width falls back to the panel default, or 0 without a
          // panel.
          if (_Row != first) {
            Brush stroke = SeparatorStroke;
            if (stroke == null && panel != null) stroke = panel.DefaultRowSeparatorStroke;
            if (stroke != null) {
              spc = SeparatorStrokeWidth;
              if (Double.IsNaN(spc)) {
                if (panel != null) spc = panel.DefaultRowSeparatorStrokeWidth; else spc = 0;
              }
            }
          }
          Margin? pad = _SeparatorPadding;
          if (pad == null) {
            if (panel != null) {
              pad = panel.DefaultSeparatorPadding;
            } else {
              return spc;
            }
          }
          // Both the top and bottom separator padding count here, e.g. stroke width 1 with padding
          // top 2 and bottom 3 gives 6. Without a panel and without padding of its own, only the
          // stroke width is returned.
          return spc + pad.Value.Top + pad.Value.Bottom;
        }

        /// <summary>
        /// Does nothing until the row belongs to a panel, so changes made before it is attached are
        /// neither recorded nor pushed back to bound data.
        /// </summary>
        private protected void _RaiseChanged(string pname, object oldval, object newval, object oldparam = null, object newparam = null) {
          Panel panel = _Panel;
          if (panel == null) return;
          // The property change is reported to the panel first; after that each binding may write
          // the new value back to the data of the nearest binding panel.
          panel.RaiseChangedEvent(Models.ChangeType.Property, pname, this, oldval, newval, oldparam, newparam);
          if (_Binds != null) {
            Diagram diagram = panel.Diagram;
            // Source updates are skipped when the diagram is applying model values to targets,
            // which keeps a target update from echoing back into the model.
            if (diagram != null && !diagram.SkipsModelSourceBindings) {
              Panel bpanel = panel.FindBindingPanel();
              if (bpanel != null) {
                object sourceobj = bpanel.Data;
                if (sourceobj != null) {
                  foreach (Binding bind in _Binds) {
                    bind.UpdateSource(this, sourceobj, pname, bpanel);
                  }
                }
              }
            }
          }
        }

        /// <summary>
        /// Gets the <see cref="Panel" /> that this row definition belongs to.
        /// </summary>
        public Panel Panel {
          get { return _Panel; }
          internal set { _Panel = value; }
        }

        /// <summary>
        /// Gets or sets the default alignment for objects in cells of this row.
        /// The default is <see cref="Spot.Default" />.
        /// </summary>
        public Spot Alignment {
          get { return _Alignment; }
          set {
            Spot oldval = _Alignment;
            if (oldval != value) {
              _Alignment = value;
              if (this.Panel != null) this.Panel.InvalidateMeasure(false);
              _RaiseChanged("Alignment", oldval, value);
            }
          }
        }

        /// <summary>
        /// Gets or sets the default stretch for objects in cells of this row.
        /// </summary>
        public Stretch Stretch {
          get { return _Stretch; }
          set {
            Stretch oldval = _Stretch;
            if (oldval != value) {
              _Stretch = value;
              if (this.Panel != null) this.Panel.InvalidateMeasure(false);
              _RaiseChanged("Stretch", oldval, value);
            }
          }
        }

        /// <summary>
        /// Gets or sets the padding around the separator of this row.
        /// The default is null, meaning the panel's default separator padding is used.
        /// </summary>
        public Margin? SeparatorPadding {
          get { return _SeparatorPadding; }
          set {
            Margin? oldval = _SeparatorPadding;
            // A null value, or a change between null and a value, always counts as a change, so
            // assigning null to a null padding still invalidates and raises a change event.
            if (value.HasValue && oldval.HasValue && value.Value == oldval.Value) return;
            _SeparatorPadding = value;
            if (this.Panel != null) this.Panel.InvalidateMeasure(false);
            _RaiseChanged("SeparatorPadding", oldval, value);
          }
        }

        /// <summary>
        /// Gets or sets the brush used to draw the separator above this row.
        /// The default is null, meaning the panel's default row separator stroke is used.
        /// </summary>
        public Brush SeparatorStroke {
          get { return _SeparatorStroke; }
          set {
            Brush oldval = _SeparatorStroke;
            if (oldval != value) {
              _SeparatorStroke = value;
              if (this.Panel != null) this.Panel.InvalidateMeasure(false);
              _RaiseChanged("SeparatorStroke", oldval, value);
            }
          }
        }

        /// <summary>
        /// Gets or sets the thickness of the separator above this row.
        /// The default is NaN, meaning the panel's default row separator stroke width is used.
        /// </summary>
        public double SeparatorStrokeWidth {
          get { return _SeparatorStrokeWidth; }
          set {
            double oldval = _SeparatorStrokeWidth;
            if (oldval != value) {
              _SeparatorStrokeWidth = value;
              if (this.Panel != null) this.Panel.InvalidateMeasure(false);
              _RaiseChanged("SeparatorStrokeWidth", oldval, value);
            }
          }
        }

        /// <summary>
        /// Gets or sets the dash array used to draw the separator above this row.
        /// An array whose values sum to zero is treated as null.
        /// </summary>
        public float[]? SeparatorDashArray {
          get { return _SeparatorDashArray; }
          set {
            float[]? oldval = _SeparatorDashArray;
            // This compares array references, so assigning the same array instance after editing
            // its contents is not noticed.
            if (oldval != value) {
              if (value != null) {
                int count = value.Length;
                double sum = 0;
                for (int i = 0; i < count; i++) {
                  float f = value[i];
                  sum += f;
                }
                // A dash array summing to zero draws no dashes and is stored as null. If the old
                // value was already null nothing changes, so no event is raised.
                if (sum == 0) {
                  if (oldval == null) return;
                  value = null;
                }
              }
              _SeparatorDashArray = value;
              // Dash arrays, backgrounds and covering only affect drawing, so these setters
              // invalidate drawing rather than measurement.
              if (this.Panel != null) this.Panel.InvalidateDraw();
              _RaiseChanged("SeparatorDashArray", oldval, value);
            }
          }
        }

        /// <summary>
        /// Gets or sets the background brush of this row.
        /// </summary>
        public Brush Background {
          get { return _Background; }
          set {
            Brush oldval = _Background;
            if (oldval != value) {
              _Background = value;
              if (this.Panel != null) this.Panel.InvalidateDraw();
              _RaiseChanged("Background", oldval, value);
            }
          }
        }

        /// <summary>
        /// Gets or sets whether the <see cref="Background" /> of this row covers the separators beside it.
        /// </summary>
        public bool CoversSeparators {
          get { return _CoversSeparators; }
          set {
            bool oldval = _CoversSeparators;
            if (oldval != value) {
              _CoversSeparators = value;
              if (this.Panel != null) this.Panel.InvalidateDraw();
              _RaiseChanged("CoversSeparators", oldval, value);
            }
          }
        }

        /// <summary>
        /// Gets or sets how this row is sized.
        /// The default is <see cref="Sizing.Default" />, meaning the panel's row sizing is used.
        /// </summary>
        public Sizing Sizing {
          get { return _Sizing; }
          set {
            Sizing oldval = _Sizing;
            if (oldval != value) {
              _Sizing = value;
              if (this.Panel != null) this.Panel.InvalidateMeasure(false);
              _RaiseChanged("Sizing", oldval, value);
            }
          }
        }

        /// <summary>
        /// Gets the row index of this definition within its panel.
        /// </summary>
        public int Row {
          get { return _Row; }
          init { _Row = value; }
        }

        /// <summary>
        /// Gets or sets the minimum height of this row, a non-negative finite number.
        /// This determines a limit on <see cref="ActualHeight" />.
        /// </summary>
        public double MinHeight {
          get { return _MinHeight; }
          set {
            double oldval = _MinHeight;
            if (oldval != value) {
              // NaN fails the finiteness check as well, so MinHeight accepts only finite values of
              // zero or more.
              if (value < 0 || !(Util.IsFinite(value))) Trace.RangeError(value, ">= 0", typeof(RowDefinition), "MinHeight");
              _MinHeight = value;
              // Reassigning the current actual height re-runs the clamp in the ActualHeight
              // setter, so the stored value honors the new limit before the panel remeasures.
              ActualHeight = _Actual;  // enforce constraint
              if (this.Panel != null) this.Panel.InvalidateMeasure(false);
              _RaiseChanged("MinHeight", oldval, value);
            }
          }
        }

        /// <summary>
        /// Gets or sets the maximum height of this row, a non-negative number.
        /// This determines a limit on <see cref="ActualHeight" />.
        /// </summary>
        public double MaxHeight {
          get { return _MaxHeight; }
          set {
            double oldval = _MaxHeight;
            if (oldval != value) {
              // Unlike MinHeight, infinity is allowed here, and it is the default meaning no upper
              // limit.
              if (value < 0) Trace.RangeError(value, ">= 0", typeof(RowDefinition), "MaxHeight");
              _MaxHeight = value;
              ActualHeight = _Actual;  // enforce constraint
              if (this.Panel != null) this.Panel.InvalidateMeasure(false);
              _RaiseChanged("MaxHeight", oldval, value);
            }
          }
        }

        /// <summary>
        /// Gets or sets the desired height of this row, or NaN if it should be computed.
        /// The default is <c>double.NaN</c>.
        /// </summary>
        public double Height {
          get { return _Height; }
          set {
            double oldval = _Height;
            if (oldval != value) {
              if (value < 0) Trace.RangeError(value, ">= 0", typeof(RowDefinition), "Height");
              _Height = value;
              // When Height becomes a number, this replaces the actual height with the clamped
              // Height; when it becomes NaN, the previous actual height is only re-clamped.
              ActualHeight = _Actual;  // enforce constraint
              if (this.Panel != null) this.Panel.InvalidateMeasure(false);
              _RaiseChanged("Height", oldval, value);
            }
          }
        }

        internal Sizing GetEffectiveSizing() {
          // Requires the row to belong to a panel; Sizing.Default defers to the panel's RowSizing.
          if (this.Sizing == Sizing.Default) return this.Panel.RowSizing;
          return this.Sizing;
        }

        /// <summary>
        /// Gets or sets the actual height of this row.
        /// </summary>
        /// <remarks>
        /// This value takes into account <see cref="MinHeight" />, <see cref="Height" /> (if not NaN), and <see cref="MaxHeight" />.
        /// If <see cref="Height" /> is not NaN, the assigned value is ignored.
        /// </remarks>
        public double ActualHeight {
          get { return _Actual; }
          set {
            if (!(double.IsNaN(_Height))) {
              // A fixed Height wins over the assigned value, but is still clamped: Height 50 with
              // MaxHeight 40 and MinHeight 10 gives 40. MinHeight is applied last, so if MinHeight
              // exceeds MaxHeight the minimum wins, e.g. Min 60, Max 40 gives 60.
              _Actual = Math.Max(Math.Min(_MaxHeight, _Height), _MinHeight);
            } else {
              // With Height NaN the assigned value is clamped instead: value 100, MaxHeight 80,
              // MinHeight 10 gives 80; value 5 gives 10.
              _Actual = Math.Max(Math.Min(_MaxHeight, value), _MinHeight);
            }
          }
        }

        [Undocumented]
        public double MeasuredHeight {
          get { return _Measured; }
          set { _Measured = value; }
        }

        /// <summary>
        /// Gets the total height of the row: its actual height plus its computed separator spacing.
        /// </summary>
        /// <see cref="ComputeEffectiveSpacing()"/>
        public double TotalHeight {
          // Recomputed on every read, and in a table panel this scans the panel's rows each time.
          get { return _Actual + ComputeEffectiveSpacing(); }
        }

        /// <summary>
        /// Gets or sets the actual vertical offset of the row relative to the top of its panel.
        /// </summary>
        public double ActualY {
          get { return _Position; }
          set { _Position = value; }
        }

        private void _Bind(Binding binding) {
          // Setting the target here spares the binding a search for its element.
          binding._TargetElement = this;  // tell binding the target element (to avoid search)
          Panel? panel = this.Panel;
          if (panel != null) {
            Panel? bindpanel = panel.FindBindingPanel();
            // Once the panel that supplies data is frozen, its bindings are fixed, so adding
            // another one is reported as an error.
            if (bindpanel != null && bindpanel.IsBindingPanelFrozen()) {
              Trace.Error("Cannot add a Binding to a RowDefinition that is already frozen: " + binding + " on " + panel);
            }
          }
          if (_Binds == null) _Binds = new List<Binding>();
          _Binds.Add(binding);
        }

        private protected T Bind<T>(params Binding?[]? bindings) where T : RowDefinition {
          if (bindings != null) foreach (var bind in bindings) if (bind != null) _Bind(bind);
          return (T)this;
        }
        private protected T Bind<T>(IEnumerable<Binding?>? bindings) where T : RowDefinition {
          if (bindings != null) foreach (var bind in bindings) if (bind != null) _Bind(bind);
          return (T)this;
        }

        private protected T Bind<T>(string targetprop, string sourceprop, TargetConversion conv = null!, BackConversion backconv = null!) where T : RowDefinition {
          if (targetprop != null && sourceprop != null) {
            var bind = new Binding(targetprop, sourceprop, conv, backconv);
            _Bind(bind);
          }
          return (T)this;
        }
        private protected T Bind<T>(string targetprop, string sourceprop, TargetConversion conv = null!, SimpleConversion backconv = null!) where T : RowDefinition {
          if (targetprop != null && sourceprop != null) {
            var bind = new Binding(targetprop, sourceprop, conv, backconv);
            _Bind(bind);
          }
          return (T)this;
        }
        private protected T Bind<T>(string targetprop, string sourceprop, SimpleConversion conv = null!, BackConversion backconv = null!) where T : RowDefinition {
          if (targetprop != null && sourceprop != null) {
            var bind = new Binding(targetprop, sourceprop, conv, backconv);
            _Bind(bind);
          }
          return (T)this;
        }
        private protected T Bind<T>(string targetprop, string sourceprop, SimpleConversion conv = null!, SimpleConversion backconv = null!) where T : RowDefinition {
          if (targetprop != null && sourceprop != null) {
            var bind = new Binding(targetprop, sourceprop, conv, backconv);
            _Bind(bind);
          }
          return (T)this;
        }

        /// <summary>
        /// Add binding(s) to this row definition.
        /// </summary>
        /// <returns>
        /// Returns this row definition.
        /// </returns>
        public RowDefinition Bind(params Binding?[]? bindings) {
          return Bind<RowDefinition>(bindings);
        }
        /// <summary>
        /// Add binding(s) to this row definition.
        /// </summary>
        /// <returns>
        /// Returns this row definition.
        /// </returns>
        public RowDefinition Bind(IEnumerable<Binding?>? bindings) {
          return Bind<RowDefinition>(bindings);
        }
        /// <summary>
        /// Add a binding to this row definition.
        /// </summary>
        /// <returns>
        /// Returns this row definition.
        /// </returns>
        public RowDefinition Bind(string prop, TargetConversion conv = null!, BackConversion backconv = null!) {
          return Bind<RowDefinition>(prop, prop, conv, backconv);
        }
        /// <summary>
        /// Add a binding to this row definition.
        /// </summary>
        /// <returns>
        /// Returns this row definition.
        /// </returns>
        public RowDefinition Bind(string prop, TargetConversion conv, SimpleConversion backconv) {
          return Bind<RowDefinition>(prop, prop, conv, backconv);
        }
        /// <summary>
        /// Add a binding to this row definition.
        /// </summary>
        /// <returns>
        /// Returns this row definition.
        /// </returns>
        public RowDefinition Bind(string prop, SimpleConversion conv, BackConversion backconv = null!) {
          return Bind<RowDefinition>(prop, prop, conv, backconv);
        }
        /// <summary>
        /// Add a binding to this row definition.
        /// </summary>
        /// <returns>
        /// Returns this row definition.
        /// </returns>
        public RowDefinition Bind(string prop, SimpleConversion conv, SimpleConversion backconv) {
          return Bind<RowDefinition>(prop, prop, conv, backconv);
        }

        /// <summary>
        /// Add a binding to this row definition, using independent target and source properties.
        /// </summary>
        /// <returns>
        /// Returns this row definition.
        /// </returns>
        public RowDefinition Bind(string targetprop, string sourceprop, TargetConversion conv = null!, BackConversion backconv = null!) {
          return Bind<RowDefinition>(targetprop, sourceprop, conv, backconv);
        }
        /// <summary>
        /// Add a binding to this row definition, using independent target and source properties.
        /// </summary>
        /// <returns>
        /// Returns this row definition.
        /// </returns>
        public RowDefinition Bind(string targetprop, string sourceprop, TargetConversion conv, SimpleConversion backconv) {
          return Bind<RowDefinition>(targetprop, sourceprop, conv, backconv);
        }
        /// <summary>
        /// Add a binding to this row definition, using independent target and source properties.
        /// </summary>
        /// <returns>
        /// Returns this row definition.
        /// </returns>
        public RowDefinition Bind(string targetprop, string sourceprop, SimpleConversion conv, BackConversion backconv = null!) {
          return Bind<RowDefinition>(targetprop, sourceprop, conv, backconv);
        }
        /// <summary>
        /// Add a binding to this row definition, using independent target and source properties.
        /// </summary>
        /// <returns>
        /// Returns this row definition.
        /// </returns>
        public RowDefinition Bind(string targetprop, string sourceprop, SimpleConversion conv, SimpleConversion backconv) {
          return Bind<RowDefinition>(targetprop, sourceprop, conv, backconv);
        }

        /// <summary>
        /// Set some configurable property on this row definition, such as <see cref="Alignment" />.
        /// </summary>
        /// <returns>
        /// Returns this row definition.
        /// </returns>
        /// <see cref="Alignment" />
        /// <see cref="Stretch" />
        /// <see cref="Sizing" />
        /// <see cref="SeparatorPadding" />
        /// <see cref="SeparatorStroke" />
        /// <see cref="SeparatorStrokeWidth" />
        /// <see cref="SeparatorDashArray" />
        /// <see cref="Background" />
        /// <see cref="CoversSeparators" />
        /// <see cref="MinHeight" />
        /// <see cref="MaxHeight" />
        /// <see cref="Height" />
        public RowDefinition Set(String propertyname, object value) {
          // A null property name is ignored and this row is still returned.
          if (propertyname != null) ModelHelper.PropertySet(this, propertyname, value, false);
          return this;
        }
        /// <summary>
        /// Set some properties on this row definition from the defined properties of the given RowDefinition object.
        /// </summary>
        /// <remarks>
        /// This does not link with the argument, it just copies its property values.
        /// </remarks>
        /// <returns>
        /// Returns this row definition.
        /// </returns>
        public RowDefinition Set(RowDefinition obj) {
          if (obj != null) {
            RowDefinition? cached = _CachedInstance;
            // One shared default instance serves as the baseline; only properties whose values
            // differ from a new RowDefinition are copied, so a value equal to the default can
            // never be copied over a changed one.
            if (cached == null) cached = _CachedInstance = new RowDefinition();
            var c = obj.GetType();
            // Properties are read from the argument's runtime type, so a subclass passed in also
            // has its own public writable properties considered.
            var ps = c.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var p in ps) {
              if (p.CanWrite) {
                var val = p.GetValue(obj);
                var cval = p.GetValue(cached);  // default value for type
                // A null value is copied only when the default is not null; an equal non-null
                // value is skipped.
                if (val != null || cval != null) {  // not both nulls
                  if (val == null || !(val.Equals(cval))) {  // not the same non-null values
                    Models.ModelHelper.SafePropertySet(this, p, val);
                  }
                }
              }
            }
          }
          return this;
        }
        /// <summary>
        /// Set some properties on this row definition from the properties of the given anonymous object.
        /// </summary>
        /// <returns>
        /// Returns this row definition.
        /// </returns>
        public RowDefinition Set(object props) {
          if (props != null) {
            // Each property name of the anonymous object goes through Set by name, so an unknown
            // name is handled like any other call to Set with that name.
            var ps = props.GetType().GetProperties();
            foreach (var p in ps) {
              Set(p.Name, p.GetValue(props));
            }
          }
          return this;
        }

        /// <summary>
        /// This method takes an action as its argument, calls it, and returns a reference to this row definition.
        /// </summary>
        /// <returns>
        /// Returns this row definition.
        /// </returns>
        public RowDefinition Apply(Action<RowDefinition> func) {
          func(this);
          return this;
        }
    }
}
