using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Northwoods.Go.Models;

namespace Northwoods.Go {
  /// <summary>
  /// A ColumnDefinition supports both minimum and maximum widths, as well as a way to
  /// specify how to compute the width differently from how to arrange the particular object
  /// within that width.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Many of these properties have corresponding properties on <see cref="Panel" /> that function as defaults.
  /// For example, a ColumnDefinition with <see cref="ColumnDefinition.Stretch" /> set to null will use the
  /// <see cref="Panel.DefaultColumnStretch" /> value for its table instead.
  /// </para>
  /// </remarks>
  public class ColumnDefinition {

    /// <summary>
    /// Constructs a default ColumnDefinition.
    /// </summary>
    public ColumnDefinition() { }

    /// <summary>
    /// Copy this ColumnDefinition.
    /// </summary>
    /// <returns></returns>
    /// <exclude />
    [Undocumented]
    public ColumnDefinition Copy() {
      // Copies fields directly, so no validation, invalidation or change events run. The copy has
      // no Panel.
      ColumnDefinition cd = new ColumnDefinition();
      cd._Column = this._Column;
      cd._Width = this._Width;
      cd._MinWidth = this._MinWidth;
      cd._MaxWidth = this._MaxWidth;
      cd._Alignment = this._Alignment;
      cd._Actual = this._Actual;
      cd._Measured = this._Measured;
      cd._Position = this._Position;
      cd._Stretch = this._Stretch;
      cd._Sizing = this._Sizing;
      cd._SeparatorPadding = this._SeparatorPadding;
      cd._SeparatorStroke = this._SeparatorStroke;
      cd._SeparatorStrokeWidth = this._SeparatorStrokeWidth;
      // The dash array is copied into a new array, so later edits to the copy do not change this
      // instance. Bindings, by contrast, share the same list.
      cd._SeparatorDashArray = null;
      if (this._SeparatorDashArray != null) {
        cd._SeparatorDashArray = new float[this._SeparatorDashArray.Length];
        Array.Copy(this._SeparatorDashArray, cd._SeparatorDashArray, this._SeparatorDashArray.Length);
      }
      cd._Background = this._Background;
      cd._CoversSeparators = this._CoversSeparators;
      // The binding list is shared by reference, not cloned, so adding a binding through either
      // instance affects both.
      cd._Binds = this._Binds;
      return cd;
    }

    /// <summary>
    /// Copy all of the properties from another ColumnDefinition.
    /// </summary>
    /// <param name="cd"></param>
    /// <exclude />
    [Undocumented]
    public void CopyFrom(ColumnDefinition cd) {
      // Goes through the setters, so each differing value invalidates the panel and raises a
      // change event. MinWidth and MaxWidth are assigned before Width, so the final clamp of
      // ActualWidth sees all three.
      MinWidth = cd.MinWidth;
      MaxWidth = cd.MaxWidth;
      Width = cd.Width;
      Alignment = cd.Alignment;
      Stretch = cd.Stretch;
      Sizing = cd.Sizing;
      // Assigned to the field, bypassing the setter, so a padding change here raises no event and
      // causes no re-measure.
      _SeparatorPadding = cd.SeparatorPadding;
      SeparatorStroke = cd.SeparatorStroke;
      SeparatorStrokeWidth = cd.SeparatorStrokeWidth;
      // Assigned to the field, so the zero-sum-to-null rule in the setter is not applied.
      _SeparatorDashArray = null;
      if (cd.SeparatorDashArray != null) {
        _SeparatorDashArray = new float[cd.SeparatorDashArray.Length];
        cd.SeparatorDashArray.CopyTo(_SeparatorDashArray, 0);
      }
      Background = cd.Background;
      CoversSeparators = cd.CoversSeparators;
      // Shares the other instance's binding list.
      _Binds = cd._Binds;
    }

    /// <summary>
    /// Gives an abbreviated representation of this <see cref="ColumnDefinition" />.
    /// </summary>
    /// <exclude />
    [Undocumented]
    public override string ToString() {
      // The hash code distinguishes separate instances that share the same column index.
      return "ColumnDefinition(" + this._Column.ToString() + ") #" + this.GetHashCode().ToString();
    }

    private Panel _Panel = null;

    /// <summary>
    /// Gets the <see cref="Panel" /> that this column belongs to.
    /// </summary>
    public Panel Panel {
      get { return this._Panel; }
      internal set { this._Panel = value; }
    }

    /// <summary>
    /// Records the property change on the panel, then pushes the new value back to the bound data
    /// through every two-way binding. Without a panel, neither happens.
    /// </summary>
    private protected void _RaiseChanged(string pname, object oldval, object newval, object oldparam = null, object newparam = null) {
      Panel panel = this._Panel;
      if (panel == null) return;
      panel.RaiseChangedEvent(Northwoods.Go.Models.ChangeType.Property, pname, this, oldval, newval, oldparam, newparam);
      if (this._Binds != null) {
        Diagram diagram = panel.Diagram;
        // Source updates are skipped while the diagram suppresses writes back to model data;
        // otherwise a change caused by a binding would be written straight back to its source.
        if (diagram != null && !diagram.SkipsModelSourceBindings) {
          Panel bindpanel = panel.FindBindingPanel();
          if (bindpanel != null) {
            object data = bindpanel.Data;
            // Bindings can only update a source once a binding panel with non-null Data exists.
            if (data != null) {
              foreach (Northwoods.Go.Models.Binding binding in this._Binds) {
                binding.UpdateSource(this, data, pname, bindpanel);
              }
            }
          }
        }
      }
    }

    private protected int _Column = 0;
    /// <summary>
    /// Gets or sets the column number that is understood by <see cref="Panel" />s as the index
    /// for this particular <see cref="ColumnDefinition" /> object.
    /// </summary>
    /// <remarks>
    /// Typically you do not need to worry about setting or inspecting this property; the relevant methods
    /// of <see cref="Panel"/> do.
    /// 
    /// <para>
    /// If you have your own subclass of Panel, your constructor may want to set this property on new GridColumns it creates.
    /// This property is meant to be initialized only once and in the constructor, since panels typically create new copies of
    /// <see cref="ColumnDefinition"/>s during layout.
    /// </para>
    /// </remarks>
    public int Column {
      get { return this._Column; }
      // Init-only, so the column index is fixed once the object is constructed.
      init { this._Column = value; }
    }

    private protected double _MinWidth = 0;
    /// <summary>
    /// Gets or sets the minimum width of this <see cref="ColumnDefinition" />.
    /// </summary>
    /// <value>Default value is 0.0.</value>
    public double MinWidth {
      get { return this._MinWidth; }
      set {
        double old = _MinWidth;
        if (old != value) {
          // Negative values and non-finite values, including infinity and NaN, are reported as
          // range errors.
          if (value < 0 || !Util.IsFinite(value)) Trace.RangeError(value, ">= 0", typeof(ColumnDefinition), "MinWidth");
          this._MinWidth = value;
          // Reassigning the current actual width re-runs the clamp so ActualWidth respects the new
          // limit immediately, before the next layout pass.
          ActualWidth = _Actual;  // overwrite with new computed value
          if (this.Panel != null) this.Panel.InvalidateMeasure(false);
          _RaiseChanged("MinWidth", old, value);
        }
      }
    }

    private protected double _MaxWidth = double.PositiveInfinity;
    /// <summary>
    /// Gets or sets the maximum width of this <see cref="ColumnDefinition" />.
    /// </summary>
    /// <value>Default value is positive infinity.</value>
    public double MaxWidth {
      get { return this._MaxWidth; }
      set {
        double old = this._MaxWidth;
        if (old != value) {
          // Only negative values are checked here, so infinity, the default, is accepted.
          if (value < 0) Trace.RangeError(value, ">= 0", typeof(ColumnDefinition), "MaxWidth");
          this._MaxWidth = value;
          // Re-clamps the stored actual width against the new maximum; an infinite MaxWidth leaves
          // it unchanged.
          ActualWidth = _Actual;  // overwrite with new computed value
          if (this.Panel != null) this.Panel.InvalidateMeasure(false);
          this._RaiseChanged("MaxWidth", old, value);
        }
      }
    }

    private protected double _Width = double.NaN;
    /// <summary>
    /// Gets or sets the eager width of this <see cref="ColumnDefinition" />.
    /// </summary>
    /// <value>Default value is Not a Number (NaN).</value>
    /// <remarks>
    /// If the <see cref="ColumnDefinition" /> has a specific width it will be used when arranging items, instead of using the column's actual width which may be larger.
    /// </remarks>
    public double Width {
      get { return this._Width; }
      set {
        double old = this._Width;
        // A NaN Width never compares equal to itself, so assigning NaN while it is already NaN
        // still re-clamps, invalidates and raises a change.
        if (old != value) {
          if (value < 0) Trace.RangeError(value, ">= 0", typeof(ColumnDefinition), "Width");
          this._Width = value;
          // Re-clamps so that ActualWidth becomes the new Width within the limits; setting NaN
          // returns to clamping the last actual value.
          ActualWidth = _Actual;  // overwrite with new computed value
          if (this.Panel != null) this.Panel.InvalidateMeasure(false);
          this._RaiseChanged("Width", old, value);
        }
      }
    }



    private protected double _Actual = 0;
    private protected double _Measured = 0;
    private protected double _Position = 0;

    private Spot _Alignment = Spot.Default;
    /// <summary>
    /// Gets or sets the alignment of this <see cref="ColumnDefinition" />.
    /// </summary>
    /// <value>
    /// This can be set to <c>null</c>, which indicates that this
    /// column's alignment should be determined by <see cref="Panel.DefaultColumnAlignment" />.
    /// </value>
    /// <remarks>
    /// If the <see cref="Sizing" /> has a value of <see cref="Sizing.None" />, this alignment
    /// value is irrelevant.  When using a table, the size of a row depends on the heights of each
    /// item in each column, but each item also has its own alignment.
    /// </remarks>
    public Spot Alignment {
      get { return this._Alignment; }
      set {
        Spot old = this._Alignment;
        if (old != value) {
          this._Alignment = value;
          if (this.Panel != null) this.Panel.InvalidateMeasure(false);
          this._RaiseChanged("Alignment", old, value);
        }
      }
    }

    private Stretch _Stretch;
    /// <summary>
    /// Gets or sets the way to make the item fit the width of this column.
    /// </summary>
    /// <remarks>
    /// If the value of this property is <c>Stretch.None</c>, the item's alignment will determine
    /// where it is positioned within this column.
    /// Otherwise the items in this column will have their sizes adjusted/stretched.
    /// </remarks>
    /// <value>
    /// This can be set to <c>null</c>, which indicates that this
    /// column's stretch should be determined by <see cref="Panel.DefaultColumnStretch" />.
    /// </value>
    public Stretch Stretch {
      get { return this._Stretch; }
      set {
        Stretch old = this._Stretch;
        if (old != value) {
          this._Stretch = value;
          if (this.Panel != null) this.Panel.InvalidateMeasure(false);
          this._RaiseChanged("Stretch", old, value);
        }
      }
    }

    private System.Nullable<Margin> _SeparatorPadding = null;

    /// <summary>
    /// Gets or sets the padding to use on the left side of each column separator stroke.
    /// </summary>
    /// <value>
    /// A null value indicates that <see cref="Panel.DefaultSeparatorPadding" /> should be consulted.
    /// The default value for this property is <c>null</c>.
    /// </value>
    /// <remarks>
    /// The padding must be zero or positive.
    /// </remarks>
    public System.Nullable<Margin> SeparatorPadding {
      get { return this._SeparatorPadding; }
      set {
        System.Nullable<Margin> old = this._SeparatorPadding;
        // Proceeds unless both values are non-null and equal, so a change from null to null also
        // re-invalidates and raises an event.
        if (!(value is not null && old is not null) || !(old == value)) {
          this._SeparatorPadding = value;
          if (this.Panel != null) this.Panel.InvalidateMeasure(false);
          this._RaiseChanged("SeparatorPadding", old, value);
        }
      }
    }

    private Brush _SeparatorStroke = null;
    private double _SeparatorStrokeWidth = double.NaN;
    private float[] _SeparatorDashArray = null;

    /// <summary>
    /// Gets or sets the brush used to paint the line after this column.
    /// </summary>
    /// <value>
    /// A null value indicates that <see cref="Panel.DefaultColumnSeparatorStroke" /> should be consulted.
    /// The default value for this property is <c>null</c>.
    /// </value>
    /// <returns></returns>
    public Brush SeparatorStroke {
      get { return this._SeparatorStroke; }
      set {
        Brush old = this._SeparatorStroke;
        if (old != value) {
          this._SeparatorStroke = value;
          if (this.Panel != null) this.Panel.InvalidateMeasure(false);
          this._RaiseChanged("SeparatorStroke", old, value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the width of the line after this column.
    /// </summary>
    /// <value>
    /// A NaN value indicates that <see cref="Panel.DefaultColumnSeparatorStrokeWidth" /> should be consulted.
    /// The default value for this property is NaN.
    /// </value>
    /// <returns></returns>
    public double SeparatorStrokeWidth {
      get { return this._SeparatorStrokeWidth; }
      set {
        double old = this._SeparatorStrokeWidth;
        if (old != value) {
          this._SeparatorStrokeWidth = value;
          if (this.Panel != null) this.Panel.InvalidateMeasure(false);
          this._RaiseChanged("SeparatorStrokeWidth", old, value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the dashes of the line after this column.
    /// </summary>
    /// <value>
    /// A null value indicates that <see cref="Panel.DefaultColumnSeparatorDashArray" /> should be consulted.
    /// The default value for this property is <c>null</c>.
    /// </value>
    public float[] SeparatorDashArray {
      get { return this._SeparatorDashArray; }
      set {
        float[] old = this._SeparatorDashArray;
        if (old != value) {
          if (value != null) {
            int len = value.Length;
            double sum = 0;
            for (int i = 0; i < len; i++) {
              float span = value[i];
              sum += span;
            }
            // A pattern whose spans add up to zero draws no dashes, so it is stored as null,
            // meaning the panel default applies. If the field is already null, nothing changes and
            // no event is raised.
            if (sum == 0) {
              if (old is null) return;
              value = null;
            }
          }
          this._SeparatorDashArray = value;
          // Dashes affect only drawing, not sizing, so a redraw is enough; the same holds for
          // Background and CoversSeparators.
          if (this.Panel != null) this.Panel.InvalidateDraw();
          this._RaiseChanged("SeparatorDashArray", old, value);
        }
      }
    }

    private Brush _Background = null;
    /// <summary>
    /// Gets or sets the background of the column.
    /// </summary>
    /// <value>The default is null, indicating that there's no background.</value>
    /// <remarks>
    /// <para>
    /// If the value of this property is null, <see cref="Panel.DefaultColumnBackground" /> will be consulted instead.
    /// It is undefined what will happen if the sizings and column sizes add up to less than the actual size of the <see cref="Panel" />.
    /// However the height or width of the column's background will fit exactly what was allocated for this column in the containing panel.
    /// </para>
    /// </remarks>
    public Brush Background {
      get { return this._Background; }
      set {
        Brush old = this._Background;
        if (old != value) {
          this._Background = value;
          if (this.Panel != null) this.Panel.InvalidateDraw();
          this._RaiseChanged("Background", old, value);
        }
      }
    }

    private bool _CoversSeparators = false;
    /// <summary>
    /// Gets or sets whether the Background area of the column should extend to cover the separators.
    /// </summary>
    /// <value>
    /// The default value of this property is false, indicating that the background only covers what lies under,
    /// but not underneath, along the separators.
    /// </value>
    public bool CoversSeparators {
      get { return this._CoversSeparators; }
      set {
        bool old = this._CoversSeparators;
        if (old != value) {
          this._CoversSeparators = value;
          if (this.Panel != null) this.Panel.InvalidateDraw();
          this._RaiseChanged("CoversSeparators", old, value);
        }
      }
    }

    private Sizing _Sizing = Sizing.Default;
    /// <summary>
    /// Gets or sets the way to measure how much space each item in this column will use up.
    /// </summary>
    /// <value>
    /// This can be set to <c>null</c>, which indicates that this
    /// column's sizing should be determined by <see cref="Panel.DefaultColumnSizing" />.
    /// </value>
    /// <remarks>
    /// If the value of this property is <c>Sizing.None</c>, the item's alignment will determine
    /// where it is positioned within this column.
    /// Otherwise the items in this column will have their sizes adjusted.
    /// </remarks>
    public Sizing Sizing {
      get { return this._Sizing; }
      set {
        Sizing old = this._Sizing;
        if (old != value) {
          this._Sizing = value;
          if (this.Panel != null) this.Panel.InvalidateMeasure(false);
          this._RaiseChanged("Sizing", old, value);
        }
      }
    }

    /// <summary>
    /// Requires Panel to be set when Sizing is Default; otherwise this dereferences null.
    /// </summary>
    internal Sizing GetEffectiveSizing() {
      if (this.Sizing == Sizing.Default)
        return this.Panel.ColumnSizing;
      else
        return this.Sizing;
    }

    /// <summary>
    /// Gets or sets the computed width of this column after layout.
    /// </summary>
    /// <value>
    /// <para>
    /// The default value is 0 as long as there are no items in this column.
    /// </para>
    /// <para>
    /// 
    /// This value is an output of <see cref="Layout"/>.
    /// When assigning to this property, <c>ActualWidth</c> will return <see cref="Width"/> (if it is set) or
    /// constrain the assigned value between <see cref="MinWidth"/> and <see cref="MaxWidth"/>.
    /// </para>
    /// </value>
    public double ActualWidth {
      get { return this._Actual; }
      set {
        // A set Width overrides the assigned value entirely; Width is still clamped so MinWidth
        // wins over MaxWidth when they conflict. Example: Width 50, MaxWidth 40, MinWidth 45 gives
        // 45.
        if (!double.IsNaN(this._Width)) {
          this._Actual = Math.Max(Math.Min(this._MaxWidth, this._Width), this._MinWidth);
        } else {
          // With Width unset (NaN) the assigned value is clamped to MinWidth..MaxWidth, MinWidth
          // winning when MinWidth > MaxWidth. Example: value 300, MaxWidth 200, MinWidth 10 gives
          // 200.
          this._Actual = Math.Max(Math.Min(this._MaxWidth, value), this._MinWidth);
        }
      }
    }

    /// <summary>
    /// Gets or sets the computed width of this column, not incorporating <see cref="MaxWidth" />,
    /// before layout.
    /// </summary>
    /// <value>
    /// <para>
    /// The default value is 0 as long as there are no items in this column.
    /// </para>
    /// <para>
    /// 
    /// This value is an output of <see cref="Layout"/>.
    /// </para>
    /// 
    /// </value>
    /// <exclude />
    [Undocumented]
    public double MeasuredWidth {
      get { return this._Measured; }
      set { this._Measured = value; }
    }

    /// <summary>
    /// Gets the computed width of the column, <see cref="ActualWidth" />, plus any <see cref="SeparatorStroke" />, after layout.
    /// </summary>
    /// <value>This value is an output of <see cref="Layout" />.</value>
    public double TotalWidth {
      // Both padding sides and the separator are counted; see ComputeEffectiveSpacing.
      get { return this._Actual + ComputeEffectiveSpacing(); }
    }

    /// <summary>
    /// Gets or sets the X offset of this column within its panel.
    /// </summary>
    public double ActualX {
      get { return this._Position; }
      set { this._Position = value; }
    }


    /// <summary>
    /// Spacing placed before this column: the separator stroke width, unless this is the given
    /// first column, plus only the left padding. The other overload adds both sides.
    /// </summary>
    [Undocumented]
    public double ComputeEffectiveSpacing(int first) {
      double sep = 0;
      Panel pnl = this._Panel;
      // The first visible column has no separator in front of it, so only padding counts.
      if (this._Column != first) {
        Brush stroke = this.SeparatorStroke;
        if (stroke == null && pnl != null) stroke = pnl.DefaultColumnSeparatorStroke;
        if (stroke != null) {
          sep = this.SeparatorStrokeWidth;
          // A NaN stroke width falls back to the panel default. Without a panel the width is 0,
          // even though a stroke is set.
          if (double.IsNaN(sep))
            if (pnl != null) sep = pnl.DefaultColumnSeparatorStrokeWidth;
            else sep = 0;
        }
      }
      System.Nullable<Margin> padding = this._SeparatorPadding;
      if (padding == null) {
        if (pnl != null) {
          padding = pnl.DefaultSeparatorPadding;
        } else {
          // With no padding here and no panel to supply a default, the result is the stroke width
          // alone.
          return sep;
        }
      }
      // Example: stroke width 1 and padding Left 2 give 3.
      return sep + padding.Value.Left;
    }

    /// <summary>
    /// Like the overload above, but it finds the first column itself and counts both left and right
    /// padding. Example: stroke width 1 and padding Left 2, Right 2 give 5.
    /// </summary>
    [Undocumented]
    public double ComputeEffectiveSpacing() {
      double sep = 0;
      Panel pnl = this._Panel;
      int first = 0;
      // Only table panels are scanned. The first column with a nonzero ActualWidth is treated as
      // the leading one, so collapsed columns before it do not make this column draw a separator.
      // If every column is 0 wide, or the panel is not a table, column 0 is treated as first.
      if (pnl != null && pnl.Type == PanelLayouts.PanelLayoutTable.Instance) {
        foreach (KeyValuePair<int, ColumnDefinition> kvp in pnl.ColDefs) {
          ColumnDefinition cd = kvp.Value;
          // The scan depends on the iteration order of ColDefs to find the lowest-indexed visible
          // column.
          if (cd.ActualWidth != 0) { first = cd._Column; break; }
        }
      }
      if (this._Column != first) {
        Brush stroke = this.SeparatorStroke;
        if (stroke == null && pnl != null) stroke = pnl.DefaultColumnSeparatorStroke;
        if (stroke != null) {
          sep = this.SeparatorStrokeWidth;
          if (double.IsNaN(sep))
            if (pnl != null) sep = pnl.DefaultColumnSeparatorStrokeWidth;
            else sep = 0;
        }
      }
      System.Nullable<Margin> padding = this._SeparatorPadding;
      if (padding == null) {
        if (pnl != null) {
          padding = pnl.DefaultSeparatorPadding;
        } else {
          return sep;
        }
      }
      return sep + padding.Value.Left + padding.Value.Right;
    }


    private void _Bind(Northwoods.Go.Models.Binding binding) {
      // Each binding records this column as its target before it is stored.
      binding._TargetElement = this;
      Panel panel = this.Panel;  // may be null
      if (panel != null) {
        Panel bindpanel = panel.FindBindingPanel();
        // Bindings must be added before the binding panel is frozen; after that this reports an
        // error.
        if (bindpanel != null && bindpanel.IsBindingPanelFrozen()) Northwoods.Go.Trace.Error("Cannot add a Binding to a ColumnDefinition that is already frozen: " + binding + " on " + panel);
      }
      // The list is created lazily, so columns with no bindings keep null, and _RaiseChanged skips
      // the source-update work for them.
      if (this._Binds is null) {
        this._Binds = new System.Collections.Generic.List<Northwoods.Go.Models.Binding>();
      }
      this._Binds.Add(binding);
    }
    private protected T Bind<T>(params Northwoods.Go.Models.Binding[] bindings) where T : ColumnDefinition {
      if (bindings != null) {
        foreach (Northwoods.Go.Models.Binding binding in bindings) {
          // Null entries are ignored rather than rejected.
          if (binding != null) {
            _Bind(binding);
          }
        }
      }
      return (T)this;
    }
    private protected T Bind<T>(System.Collections.Generic.IEnumerable<Northwoods.Go.Models.Binding> bindings) where T : ColumnDefinition {
      if (bindings != null) {
        foreach (Northwoods.Go.Models.Binding binding in bindings) {
          if (binding != null) {
            _Bind(binding);
          }
        }
      }
      return (T)this;
    }
    private protected T Bind<T>(string targetprop, string sourceprop, Northwoods.Go.Models.TargetConversion? conv=null, Northwoods.Go.Models.BackConversion? backconv=null) where T : ColumnDefinition {
      // If either property name is null, no binding is created and the call still returns this for
      // chaining.
      if (targetprop != null && sourceprop != null) {
        Northwoods.Go.Models.Binding bind = new Northwoods.Go.Models.Binding(targetprop, sourceprop, conv, backconv);
        _Bind(bind);
      }
      return (T)this;
    }
    private protected T Bind<T>(string targetprop, string sourceprop, Northwoods.Go.Models.TargetConversion? conv=null, Northwoods.Go.Models.SimpleConversion? backconv=null) where T : ColumnDefinition {
      if (targetprop != null && sourceprop != null) {
        Northwoods.Go.Models.Binding bind = new Northwoods.Go.Models.Binding(targetprop, sourceprop, conv, backconv);
        _Bind(bind);
      }
      return (T)this;
    }
    private protected T Bind<T>(string targetprop, string sourceprop, Northwoods.Go.Models.SimpleConversion? conv=null, Northwoods.Go.Models.BackConversion? backconv=null) where T : ColumnDefinition {
      if (targetprop != null && sourceprop != null) {
        Northwoods.Go.Models.Binding bind = new Northwoods.Go.Models.Binding(targetprop, sourceprop, conv, backconv);
        _Bind(bind);
      }
      return (T)this;
    }
    private protected T Bind<T>(string targetprop, string sourceprop, Northwoods.Go.Models.SimpleConversion? conv=null, Northwoods.Go.Models.SimpleConversion? backconv=null) where T : ColumnDefinition {
      if (targetprop != null && sourceprop != null) {
        Northwoods.Go.Models.Binding bind = new Northwoods.Go.Models.Binding(targetprop, sourceprop, conv, backconv);
        _Bind(bind);
      }
      return (T)this;
    }

    internal System.Collections.Generic.List<Northwoods.Go.Models.Binding> _Binds = null;



    /// <summary>
    /// Establish a two-way <see cref="Northwoods.Go.Models.Binding" /> that copies a property value
    /// (identified by the given property name) from the data that is bound to the <see cref="Panel" />
    /// and updates that property (on that data) when the user modifies this ColumnDefinition.
    /// </summary>
    /// <param name="bindings"></param>
    /// <returns></returns>
    public ColumnDefinition Bind(params Northwoods.Go.Models.Binding[] bindings) {
      return this.Bind<ColumnDefinition>(bindings);
    }

    /// <summary>
    /// Establish a two-way <see cref="Northwoods.Go.Models.Binding" /> that copies a property value
    /// (identified by the given property name) from the data that is bound to the <see cref="Panel" />
    /// and updates that property (on that data) when the user modifies this ColumnDefinition.
    /// </summary>
    /// <param name="bindings"></param>
    /// <returns></returns>
    public ColumnDefinition Bind(System.Collections.Generic.IEnumerable<Northwoods.Go.Models.Binding> bindings) {
      return this.Bind<ColumnDefinition>(bindings);
    }

    /// <summary>
    /// Establish a two-way <see cref="Northwoods.Go.Models.Binding" /> that copies a property value
    /// (identified by the given property name) from the data that is bound to the <see cref="Panel" />
    /// and updates that property (on that data) when the user modifies this ColumnDefinition.
    /// </summary>
    /// <param name="prop"></param>
    /// <param name="conv"></param>
    /// <param name="backconv"></param>
    /// <returns></returns>
    public ColumnDefinition Bind(string prop, Northwoods.Go.Models.TargetConversion? conv=null, Northwoods.Go.Models.BackConversion? backconv=null) {
      return this.Bind<ColumnDefinition>(prop, prop, conv, backconv);
    }

    /// <summary>
    /// Establish a two-way <see cref="Northwoods.Go.Models.Binding" /> that copies a property value
    /// (identified by the given property name) from the data that is bound to the <see cref="Panel" />
    /// and updates that property (on that data) when the user modifies this ColumnDefinition.
    /// </summary>
    /// <param name="prop"></param>
    /// <param name="conv"></param>
    /// <param name="backconv"></param>
    /// <returns></returns>
    public ColumnDefinition Bind(string prop, Northwoods.Go.Models.TargetConversion? conv, Northwoods.Go.Models.SimpleConversion? backconv) {
      return this.Bind<ColumnDefinition>(prop, prop, conv, backconv);
    }

    /// <summary>
    /// Establish a two-way <see cref="Northwoods.Go.Models.Binding" /> that copies a property value
    /// (identified by the given property name) from the data that is bound to the <see cref="Panel" />
    /// and updates that property (on that data) when the user modifies this ColumnDefinition.
    /// </summary>
    /// <param name="prop"></param>
    /// <param name="conv"></param>
    /// <param name="backconv"></param>
    /// <returns></returns>
    public ColumnDefinition Bind(string prop, Northwoods.Go.Models.SimpleConversion? conv, Northwoods.Go.Models.BackConversion? backconv=null) {
      return this.Bind<ColumnDefinition>(prop, prop, conv, backconv);
    }

    /// <summary>
    /// Establish a two-way <see cref="Northwoods.Go.Models.Binding" /> that copies a property value
    /// (identified by the given property name) from the data that is bound to the <see cref="Panel" />
    /// and updates that property (on that data) when the user modifies this ColumnDefinition.
    /// </summary>
    /// <param name="prop"></param>
    /// <param name="conv"></param>
    /// <param name="backconv"></param>
    /// <returns></returns>
    public ColumnDefinition Bind(string prop, Northwoods.Go.Models.SimpleConversion? conv, Northwoods.Go.Models.SimpleConversion? backconv) {
      return this.Bind<ColumnDefinition>(prop, prop, conv, backconv);
    }

    /// <summary>
    /// Establish a two-way <see cref="Northwoods.Go.Models.Binding" /> that copies a property value
    /// (identified by the given property name) from the data that is bound to the <see cref="Panel" />
    /// and updates that property (on that data) when the user modifies this ColumnDefinition.
    /// </summary>
    /// <param name="targetprop"></param>
    /// <param name="sourceprop"></param>
    /// <param name="conv"></param>
    /// <param name="backconv"></param>
    /// <returns></returns>
    public ColumnDefinition Bind(string targetprop, string sourceprop, Northwoods.Go.Models.TargetConversion? conv=null, Northwoods.Go.Models.BackConversion? backconv=null) {
      return this.Bind<ColumnDefinition>(targetprop, sourceprop, conv, backconv);
    }

    /// <summary>
    /// Establish a two-way <see cref="Northwoods.Go.Models.Binding" /> that copies a property value
    /// (identified by the given property name) from the data that is bound to the <see cref="Panel" />
    /// and updates that property (on that data) when the user modifies this ColumnDefinition.
    /// </summary>
    /// <param name="targetprop"></param>
    /// <param name="sourceprop"></param>
    /// <param name="conv"></param>
    /// <param name="backconv"></param>
    /// <returns></returns>
    public ColumnDefinition Bind(string targetprop, string sourceprop, Northwoods.Go.Models.TargetConversion? conv, Northwoods.Go.Models.SimpleConversion? backconv) {
      return this.Bind<ColumnDefinition>(targetprop, sourceprop, conv, backconv);
    }

    /// <summary>
    /// Establish a two-way <see cref="Northwoods.Go.Models.Binding" /> that copies a property value
    /// (identified by the given property name) from the data that is bound to the <see cref="Panel" />
    /// and updates that property (on that data) when the user modifies this ColumnDefinition.
    /// </summary>
    /// <param name="targetprop"></param>
    /// <param name="sourceprop"></param>
    /// <param name="conv"></param>
    /// <param name="backconv"></param>
    /// <returns></returns>
    public ColumnDefinition Bind(string targetprop, string sourceprop, Northwoods.Go.Models.SimpleConversion? conv, Northwoods.Go.Models.BackConversion? backconv=null) {
      return this.Bind<ColumnDefinition>(targetprop, sourceprop, conv, backconv);
    }

    /// <summary>
    /// Establish a two-way <see cref="Northwoods.Go.Models.Binding" /> that copies a property value
    /// (identified by the given property name) from the data that is bound to the <see cref="Panel" />
    /// and updates that property (on that data) when the user modifies this ColumnDefinition.
    /// </summary>
    /// <param name="targetprop"></param>
    /// <param name="sourceprop"></param>
    /// <param name="conv"></param>
    /// <param name="backconv"></param>
    /// <returns></returns>
    public ColumnDefinition Bind(string targetprop, string sourceprop, Northwoods.Go.Models.SimpleConversion? conv, Northwoods.Go.Models.SimpleConversion? backconv) {
      return this.Bind<ColumnDefinition>(targetprop, sourceprop, conv, backconv);
    }


    /// <summary>
    /// Set a property on this instance by name.
    /// </summary>
    /// <param name="propertyname"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public ColumnDefinition Set(string propertyname, object value) {
      // A null name is ignored, and this is returned for chaining.
      if (propertyname != null) Northwoods.Go.Models.ModelHelper.PropertySet(this, propertyname, value, false);
      return this;
    }

    /// <summary>
    /// A single shared instance with default values, used as the baseline for deciding which
    /// properties count as non-default.
    /// </summary>
    private static ColumnDefinition _CachedInstance = null;

    /// <summary>
    /// Copy all non-default property values onto this instance.
    /// </summary>
    /// <param name="obj"></param>
    public ColumnDefinition Set(ColumnDefinition obj) {
      if (obj != null) {
        // Reflects over the runtime type of obj. For a subclass, the properties are compared
        // against a plain ColumnDefinition holding defaults.
        PropertyInfo[] props = obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
        ColumnDefinition cache = _CachedInstance;
        if (cache == null) cache = _CachedInstance = new ColumnDefinition();
        for (int i = 0; i < props.Length; i++) {
          PropertyInfo prop = props[i];
          if (prop.CanWrite) {
            object pval = prop.GetValue(obj);
            object cval = prop.GetValue(cache);
            // A property is copied only when it differs from the default. A value explicitly set
            // back to its default on obj is therefore not copied, and the current value here is
            // kept.
            if (pval is null && cval is null) continue;
            if (pval is null || !pval.Equals(cval)) Northwoods.Go.Models.ModelHelper.SafePropertySet(this, prop, pval);
          }
        }
      }
      return this;
    }

    /// <summary>
    /// Set all non-null properties of the given parameter object onto this instance.
    /// </summary>
    /// <param name="props"></param>
    /// <returns></returns>
    public ColumnDefinition Set(object props) {
      if (props != null) {
        // Every public property of the given object is applied by name, including properties whose
        // value is null.
        PropertyInfo[] propinfos = props.GetType().GetProperties();
        for (int i = 0; i < propinfos.Length; i++) {
          PropertyInfo prop = propinfos[i];
          Set(prop.Name, prop.GetValue(props));
        }
      }
      return this;
    }

    public ColumnDefinition Apply(System.Action<ColumnDefinition> func) {
      // Runs func on this instance and returns it for chaining; func must not be null.
      func(this);
      return this;
    }

  }
}
