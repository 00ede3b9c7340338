namespace Northwoods.Go
{
    /// <summary>
    /// The base class of every element of the visual tree: it is measured and arranged by its
    /// <see cref="Panel"/>, draws itself through an <see cref="IDrawingContext"/> and can be found at a point.
    /// </summary>
    /// <remarks>
    /// <see cref="ActualBounds"/> is in the coordinates of the containing panel (document coordinates for a
    /// <see cref="Part"/>); <see cref="Transform"/> maps this element's own (local) coordinates into them.
    /// </remarks>
    public partial class GraphObject
    {
        #region fields
        private Panel _Panel;
        private string _Name = "";
        private bool _Pickable = true;
        private bool _Visible = true;
        private bool _IsPanelMain;
        private double _Opacity = 1;
        private Brush _Background;
        private Margin _Margin = Margin.ZeroMargin;
        private Size _DesiredSize = new Size(double.NaN, double.NaN);
        private Size _MinSize = Size.ZeroSize;
        private Size _MaxSize = Size.InfiniteSize;
        private Stretch _Stretch = Stretch.Default;
        private Spot _Alignment = Spot.Default;
        private Spot _AlignmentFocus = Spot.Default;
        private double _Angle;
        private double _Scale = 1;
        private Point _Position = new Point(double.NaN, double.NaN);
        private int _Row;
        private int _Column;
        private int _RowSpan = 1;
        private int _ColumnSpan = 1;
        private Func<GraphObject, RowDefinition, double, double> _RowSpanAllocation;
        private Func<GraphObject, ColumnDefinition, double, double> _ColumnSpanAllocation;
        private Rect _MeasuredBounds;
        private Rect _ActualBounds = new Rect(double.NaN, double.NaN, double.NaN, double.NaN);
        // the rect that MeasureProtected gave to _MeasureRect, in local coordinates (before Angle and Scale)
        private Rect _LocalMeasured;
        // the cell rect that the panel wants this element clipped to, in the panel's coordinates
        private Rect? _ClipRect;
        private Transform _Transform;
        internal Rect _NaturalBounds;
        #endregion

        #region shared contract
        /// <summary>The name by which a panel finds this element.</summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                var old = _Name;
                if (old != value)
                {
                    _Name = value;
                    RaiseChanged("Name", old, value);
                }
            }
        }

        /// <summary>Whether the pointer can find this element.</summary>
        public bool Pickable
        {
            get { return _Pickable; }
            set
            {
                var old = _Pickable;
                if (old != value)
                {
                    _Pickable = value;
                    RaiseChanged("Pickable", old, value);
                }
            }
        }

        /// <summary>Draws this element (and its children) through the context, in document coordinates.</summary>
        /// <remarks>
        /// The context's transform on entry maps this element's panel coordinates to the view; it is the
        /// same on exit.
        /// </remarks>
        internal void Draw(IDrawingContext ctx, Diagram diagram)
        {
            if (!_Visible || _Opacity == 0 || !_ActualBounds.IsReal()) return;
            var t = ctx._CachedTransform;
            double m11 = t.M11, m12 = t.M12, m21 = t.M21, m22 = t.M22, dx = t.Dx, dy = t.Dy;
            double alpha = ctx.GlobalAlpha;
            bool clips = _ClipRect.HasValue;
            if (clips)
            {
                // the cell rect is in the panel's coordinates, the ones in force now
                ctx.CommitTransform();
                _SaveAndClip(ctx, _ClipRect.Value);
            }
            var lt = Transform;
            ctx.Transform(lt.M11, lt.M12, lt.M21, lt.M22, lt.Dx, lt.Dy);
            ctx.CommitTransform();
            if (_Opacity != 1) _SetAlpha(ctx, alpha * _Opacity);
            if (_Background != null) _FillRect(ctx, _Background, _LocalBounds);
            DrawProtected(ctx, diagram);
            if (ctx.GlobalAlpha != alpha) _SetAlpha(ctx, alpha);
            ctx.SetTransform(m11, m12, m21, m22, dx, dy);
            ctx.CommitTransform();
            if (clips) ctx.Restore();
        }

        /// <summary>The deepest visible, pickable element at a document point that passes pred, or null.</summary>
        internal GraphObject FindObjectAtPoint(Point docPoint, Func<GraphObject, bool> pred)
        {
            return _FindAt(_Panel == null ? docPoint : _Panel.GetLocalPoint(docPoint), pred, out _);
        }

        /// <summary>Converts a document point into this element's local coordinates.</summary>
        public Point GetLocalPoint(Point docPoint)
        {
            return _ToLocal(_Panel == null ? docPoint : _Panel.GetLocalPoint(docPoint));
        }

        // a point in the panel's coordinates, in this element's local coordinates
        private Point _ToLocal(Point pp)
        {
            var inv = new Transform();
            var t = Transform;
            inv.Set(t.M11, t.M12, t.M21, t.M22, t.Dx, t.Dy);
            inv.Invert();
            return inv.TransformPoint(pp);
        }

        /// <summary>A deep copy of this element.</summary>
        public GraphObject Copy()
        {
            // The memberwise copy shares every reference field; CloneProtected gives the copy what must
            // not be shared (a panel's elements, a path's points).
            var copy = (GraphObject)MemberwiseClone();
            CloneProtected(copy);
            return copy;
        }
        #endregion

        #region properties
        /// <summary>Gets the panel that holds this element, or null for a Part or a loose element.</summary>
        public Panel Panel
        {
            get { return _Panel; }
            internal set { _Panel = value; }
        }

        /// <summary>Gets the Part that this element belongs to, found by walking up the panels.</summary>
        public Part Part
        {
            get
            {
                GraphObject obj = this;
                while (obj._Panel != null) obj = obj._Panel;
                return obj as Part;
            }
        }

        /// <summary>Gets the Diagram that shows this element's Part, or null.</summary>
        public Diagram Diagram => Part?.Layer?.Diagram;

        /// <summary>Gets or sets whether this element is drawn, measured and found.</summary>
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                var old = _Visible;
                if (old != value)
                {
                    _Visible = value;
                    RaiseChanged("Visible", old, value);
                    // the panel loses or gains this element's room
                    if (_Panel != null) _Panel.InvalidateMeasure(false); else InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets whether a Spot panel takes this element as its main element.</summary>
        public bool IsPanelMain
        {
            get { return _IsPanelMain; }
            set
            {
                var old = _IsPanelMain;
                if (old != value)
                {
                    _IsPanelMain = value;
                    RaiseChanged("IsPanelMain", old, value);
                    _Panel?.InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the opacity (0 to 1) of this element and its children.</summary>
        public double Opacity
        {
            get { return _Opacity; }
            set
            {
                var old = _Opacity;
                if (old != value)
                {
                    if (value < 0 || value > 1) Trace.RangeError(value, "0 <= value <= 1", typeof(GraphObject), "Opacity");
                    _Opacity = value;
                    RaiseChanged("Opacity", old, value);
                    InvalidateDraw();
                }
            }
        }

        /// <summary>Gets or sets the brush that fills this element's bounds behind it, or null.</summary>
        public Brush Background
        {
            get { return _Background; }
            set
            {
                var old = _Background;
                if (old != value)
                {
                    _Background = value;
                    RaiseChanged("Background", old, value);
                    InvalidateDraw();
                }
            }
        }

        /// <summary>Gets or sets the space that the panel keeps around this element.</summary>
        public Margin Margin
        {
            get { return _Margin; }
            set
            {
                var old = _Margin;
                if (old != value)
                {
                    _Margin = value;
                    RaiseChanged("Margin", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the size this element wants; NaN in a dimension means its natural size.</summary>
        public Size DesiredSize
        {
            get { return _DesiredSize; }
            set
            {
                var old = _DesiredSize;
                if (old != value)
                {
                    _DesiredSize = value;
                    RaiseChanged("DesiredSize", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the width of <see cref="DesiredSize"/>.</summary>
        public double Width
        {
            get { return _DesiredSize.Width; }
            set { DesiredSize = new Size(value, _DesiredSize.Height); }
        }

        /// <summary>Gets or sets the height of <see cref="DesiredSize"/>.</summary>
        public double Height
        {
            get { return _DesiredSize.Height; }
            set { DesiredSize = new Size(_DesiredSize.Width, value); }
        }

        /// <summary>Gets or sets the smallest size this element takes.</summary>
        public Size MinSize
        {
            get { return _MinSize; }
            set
            {
                var old = _MinSize;
                if (old != value)
                {
                    _MinSize = value;
                    RaiseChanged("MinSize", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the largest size this element takes.</summary>
        public Size MaxSize
        {
            get { return _MaxSize; }
            set
            {
                var old = _MaxSize;
                if (old != value)
                {
                    _MaxSize = value;
                    RaiseChanged("MaxSize", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets how this element fills the room its panel offers.</summary>
        public Stretch Stretch
        {
            get { return _Stretch; }
            set
            {
                var old = _Stretch;
                if (old != value)
                {
                    _Stretch = value;
                    RaiseChanged("Stretch", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets where a Spot or Table panel puts this element.</summary>
        public Spot Alignment
        {
            get { return _Alignment; }
            set
            {
                var old = _Alignment;
                if (old != value)
                {
                    _Alignment = value;
                    RaiseChanged("Alignment", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the spot of this element that a Spot panel puts at its Alignment.</summary>
        public Spot AlignmentFocus
        {
            get { return _AlignmentFocus; }
            set
            {
                var old = _AlignmentFocus;
                if (old != value)
                {
                    _AlignmentFocus = value;
                    RaiseChanged("AlignmentFocus", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the clockwise rotation in degrees, normalized to 0..360.</summary>
        public double Angle
        {
            get { return _Angle; }
            set
            {
                var old = _Angle;
                if (old != value)
                {
                    if (!Util.IsFinite(value)) Trace.RangeError(value, "finite", typeof(GraphObject), "Angle");
                    value %= 360;
                    if (value < 0) value += 360;
                    if (old == value) return;
                    _Angle = value;
                    RaiseChanged("Angle", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the scale of this element within its panel.</summary>
        public double Scale
        {
            get { return _Scale; }
            set
            {
                var old = _Scale;
                if (old != value)
                {
                    if (!(value > 0) || !Util.IsFinite(value)) Trace.RangeError(value, "> 0", typeof(GraphObject), "Scale");
                    _Scale = value;
                    RaiseChanged("Scale", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the top-left point of this element in a Position panel, or in the document for a Part.</summary>
        public Point Position
        {
            get { return _Position; }
            set
            {
                var old = _Position;
                if (old != value)
                {
                    _Position = value;
                    RaiseChanged("Position", old, value);
                    if (_Panel == null)
                    {
                        // a part keeps its size: it is only arranged again at its new place
                        InvalidArrange = true;
                        Diagram?.RequestUpdate();
                    }
                    else
                    {
                        InvalidateMeasure(false);
                    }
                }
            }
        }

        /// <summary>Gets or sets the row of a Table panel that holds this element.</summary>
        public int Row
        {
            get { return _Row; }
            set
            {
                var old = _Row;
                if (old != value)
                {
                    if (value < 0) Trace.RangeError(value, ">= 0", typeof(GraphObject), "Row");
                    _Row = value;
                    RaiseChanged("Row", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the column of a Table panel that holds this element.</summary>
        public int Column
        {
            get { return _Column; }
            set
            {
                var old = _Column;
                if (old != value)
                {
                    if (value < 0) Trace.RangeError(value, ">= 0", typeof(GraphObject), "Column");
                    _Column = value;
                    RaiseChanged("Column", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets how many rows of a Table panel this element covers.</summary>
        public int RowSpan
        {
            get { return _RowSpan; }
            set
            {
                var old = _RowSpan;
                if (old != value)
                {
                    if (value < 1) Trace.RangeError(value, ">= 1", typeof(GraphObject), "RowSpan");
                    _RowSpan = value;
                    RaiseChanged("RowSpan", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets how many columns of a Table panel this element covers.</summary>
        public int ColumnSpan
        {
            get { return _ColumnSpan; }
            set
            {
                var old = _ColumnSpan;
                if (old != value)
                {
                    if (value < 1) Trace.RangeError(value, ">= 1", typeof(GraphObject), "ColumnSpan");
                    _ColumnSpan = value;
                    RaiseChanged("ColumnSpan", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets how the extra height of a row-spanning element is shared among its rows.</summary>
        public Func<GraphObject, RowDefinition, double, double> RowSpanAllocation
        {
            get { return _RowSpanAllocation; }
            set
            {
                var old = _RowSpanAllocation;
                if (old != value)
                {
                    _RowSpanAllocation = value;
                    RaiseChanged("RowSpanAllocation", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets how the extra width of a column-spanning element is shared among its columns.</summary>
        public Func<GraphObject, ColumnDefinition, double, double> ColumnSpanAllocation
        {
            get { return _ColumnSpanAllocation; }
            set
            {
                var old = _ColumnSpanAllocation;
                if (old != value)
                {
                    _ColumnSpanAllocation = value;
                    RaiseChanged("ColumnSpanAllocation", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets the bounds found by the last measure (size after Angle and Scale).</summary>
        public Rect MeasuredBounds
        {
            get { return _MeasuredBounds; }
            internal set { _MeasuredBounds = value; _LocalMeasured = value; }
        }

        /// <summary>Gets the bounds given by the last arrange, in the panel's coordinates.</summary>
        public Rect ActualBounds
        {
            get { return _ActualBounds; }
            internal set { _ActualBounds = value; _Transform = null; }
        }

        /// <summary>Gets the bounds of this element's drawing in its own coordinates, without Margin, Angle or Scale.</summary>
        public virtual Rect NaturalBounds => _NaturalBounds;

        /// <summary>Maps this element's local coordinates into its panel's coordinates (the document's for a Part).</summary>
        internal Transform Transform
        {
            get
            {
                if (_Transform == null) _Transform = _ComputeTransform();
                return _Transform;
            }
        }

        internal bool InvalidMeasure { get; set; } = true;
        internal bool InvalidArrange { get; set; } = true;

        // the arranged rect in local coordinates: a stretched element gets the arranged size, a turned
        // one (not by a right angle) keeps its measured size
        internal Rect _LocalBounds
        {
            get
            {
                var ab = _ActualBounds;
                if (this is Panel p && p.IsTableRowCol()) return ab;
                return _LocalRectFor(ab.Width, ab.Height);
            }
        }
        #endregion

        #region measure and arrange
        /// <summary>Measures this element in the room offered (in the panel's coordinates), setting <see cref="MeasuredBounds"/>.</summary>
        public void Measure(double width, double height, double minw = 0, double minh = 0)
        {
            // the room is offered in the panel's coordinates: undo Scale, and swap for a quarter turn
            double s = _Scale;
            double a = _Angle;
            if (s != 1)
            {
                width /= s; height /= s; minw /= s; minh /= s;
            }
            if (a == 90 || a == 270)
            {
                (width, height) = (height, width);
                (minw, minh) = (minh, minw);
            }
            else if (a != 0 && a != 180)
            {
                width = double.PositiveInfinity;
                height = double.PositiveInfinity;
                minw = 0;
                minh = 0;
            }
            MeasureProtected(Math.Max(width, 0), Math.Max(height, 0), minw, minh);
            InvalidMeasure = false;
            InvalidArrange = true;
        }

        /// <summary>Places this element at (x, y) in its panel with the given size (after Angle and Scale), clipped to clipRect if given.</summary>
        public void Arrange(double x, double y, double width, double height, Rect? clipRect = null)
        {
            _ClipRect = clipRect;
            ArrangeProtected(x, y, Math.Max(width, 0), Math.Max(height, 0));
            InvalidArrange = false;
            // a part's elements move only with it, so one request for the part will do
            if (_Panel == null) InvalidateDraw();
        }

        /// <summary>Sets <see cref="MeasuredBounds"/> from a rect in local coordinates, turned and scaled into the panel's.</summary>
        internal void _MeasureRect(double x, double y, double w, double h)
        {
            var r = new Rect(x, y, Math.Max(w, 0), Math.Max(h, 0));
            _LocalMeasured = r;
            _MeasuredBounds = _Angle != 0 || _Scale != 1 ? _RotateScale().TransformRect(r) : r;
        }

        /// <summary>Sets <see cref="ActualBounds"/>; the natural size grows or shrinks with the arranged size.</summary>
        internal void CommonArrange(double fx, double fy, double fw, double fh)
        {
            ActualBounds = new Rect(fx, fy, fw, fh);
            var lr = _LocalRectFor(fw, fh);
            var lm = _LocalMeasured;
            var nb = _NaturalBounds;
            _NaturalBounds = new Rect(nb.X, nb.Y, Math.Max(lr.Width - (lm.Width - nb.Width), 0), Math.Max(lr.Height - (lm.Height - nb.Height), 0));
        }

        /// <summary>Computes the natural size and calls _MeasureRect; the default takes DesiredSize (or stretches), within MinSize and MaxSize.</summary>
        private protected virtual void MeasureProtected(double width, double height, double minw = 0, double minh = 0)
        {
            var sz = _ComputeSize(width, height, minw, minh, 0, 0);
            _NaturalBounds = new Rect(0, 0, sz.Width, sz.Height);
            _MeasureRect(0, 0, sz.Width, sz.Height);
        }

        /// <summary>Sets the arranged bounds; a Panel also arranges its elements.</summary>
        private protected virtual void ArrangeProtected(double fx, double fy, double fw, double fh)
        {
            CommonArrange(fx, fy, fw, fh);
        }

        // The size that a leaf takes: DesiredSize where given, else the offered room where it stretches
        // (and the room is finite), else its natural size; then MinSize and MaxSize.
        internal Size _ComputeSize(double width, double height, double minw, double minh, double natw, double nath)
        {
            var ds = _DesiredSize;
            var stretch = GetEffectiveStretch(false);
            double w = natw;
            double h = nath;
            if (Util.IsFinite(ds.Width)) { w = ds.Width; minw = 0; }
            else if ((stretch == Stretch.Fill || stretch == Stretch.Horizontal) && Util.IsFinite(width)) w = width;
            if (Util.IsFinite(ds.Height)) { h = ds.Height; minh = 0; }
            else if ((stretch == Stretch.Fill || stretch == Stretch.Vertical) && Util.IsFinite(height)) h = height;
            w = Math.Max(Math.Max(minw, _MinSize.Width), Math.Min(_MaxSize.Width, w));
            h = Math.Max(Math.Max(minh, _MinSize.Height), Math.Min(_MaxSize.Height, h));
            return new Size(w, h);
        }

        private Rect _LocalRectFor(double fw, double fh)
        {
            var lm = _LocalMeasured;
            double a = _Angle;
            double s = _Scale;
            if (a == 0 || a == 180) return new Rect(lm.X, lm.Y, fw / s, fh / s);
            if (a == 90 || a == 270) return new Rect(lm.X, lm.Y, fh / s, fw / s);
            return lm;
        }

        private Transform _ComputeTransform()
        {
            var t = new Transform();
            var ab = _ActualBounds;
            if (!ab.IsReal()) return t;
            if (this is Panel p && p.IsTableRowCol()) return t;  // their elements are placed in the table's coordinates
            var rs = _RotateScale();
            var b = rs.TransformRect(_LocalBounds);
            // the turned and scaled local rect is centred in the arranged bounds
            t.Translate(ab.X + (ab.Width - b.Width) / 2 - b.X, ab.Y + (ab.Height - b.Height) / 2 - b.Y);
            t.Multiply(rs);
            return t;
        }

        // the turn and scale of this element within its panel
        private Transform _RotateScale()
        {
            var rs = new Transform();
            rs.Rotate(_Angle);
            rs.Scale(_Scale, _Scale);
            return rs;
        }

        /// <summary>Gets the stretch in force: Stretch, or else what the containing table's row and column give, or else None.</summary>
        internal Stretch GetEffectiveStretch(bool ignoreTable = false)
        {
            if (_Stretch != Stretch.Default) return _Stretch;
            if (!ignoreTable)
            {
                var tbl = _Panel;
                if (tbl != null && tbl.IsTableRowCol()) tbl = tbl.Panel;
                if (tbl != null && tbl.Type == PanelLayoutTable.Instance)
                {
                    return GetEffectiveTableStretch(tbl.GetRowDefinition(_Row), tbl.GetColumnDefinition(_Column), false);
                }
            }
            return Stretch.None;
        }

        /// <summary>Gets the stretch in a table cell: Stretch, or else the column's horizontal and the row's vertical stretch.</summary>
        internal Stretch GetEffectiveTableStretch(RowDefinition row, ColumnDefinition col, bool ignoreTable)
        {
            if (_Stretch != Stretch.Default) return _Stretch;
            if (ignoreTable) return Stretch.None;
            var rs = row != null ? row.Stretch : Stretch.Default;
            var cs = col != null ? col.Stretch : Stretch.Default;
            bool horiz = cs == Stretch.Fill || cs == Stretch.Horizontal || (cs == Stretch.Default && (rs == Stretch.Fill || rs == Stretch.Horizontal));
            bool vert = rs == Stretch.Fill || rs == Stretch.Vertical || (rs == Stretch.Default && (cs == Stretch.Fill || cs == Stretch.Vertical));
            if (horiz && vert) return Stretch.Fill;
            if (horiz) return Stretch.Horizontal;
            if (vert) return Stretch.Vertical;
            return Stretch.None;
        }
        #endregion

        #region invalidation
        /// <summary>This element and the panels above it must be measured again; the Part asks its Diagram for an update.</summary>
        /// <param name="notify">true to ask for the update even when the part was already invalid</param>
        internal void InvalidateMeasure(bool notify)
        {
            bool changed = false;
            for (GraphObject obj = this; obj != null; obj = obj._Panel)
            {
                if (!obj.InvalidMeasure || !obj.InvalidArrange) changed = true;
                obj.InvalidMeasure = true;
                obj.InvalidArrange = true;
                obj._Transform = null;
            }
            if (changed || notify) Diagram?.RequestUpdate();
        }

        /// <summary>This element and everything inside it must be measured again (nothing above it is told).</summary>
        internal void InvalidateMeasureChildren()
        {
            InvalidMeasure = true;
            InvalidArrange = true;
            if (this is Panel p)
            {
                foreach (var e in p._Elements) e.InvalidateMeasureChildren();
            }
        }

        /// <summary>Asks the diagram to draw again (nothing moves).</summary>
        internal void InvalidateDraw()
        {
            var diagram = Diagram;
            if (diagram != null && _Visible) diagram.InvalidateDraw();
        }

        /// <summary>Reports a property change to the Part (for the model and undo) and to the bindings and triggers.</summary>
        internal void RaiseChanged(string propertyname, object oldval, object newval)
        {
            Part?.RaisePartChangedEvent(ChangeType.Property, propertyname, this, oldval, newval);
            NotifyBindingsAndTriggers(propertyname, oldval, newval);
        }
        #endregion

        #region coordinates
        /// <summary>Gets the document point at a spot of this element's bounds.</summary>
        public Point GetDocumentPoint(Spot s)
        {
            return _LocalToDocument(Point.SetSpot(_LocalBounds, s.IsSpot() ? s : Spot.Center));
        }

        /// <summary>Gets the bounds of this element in document coordinates.</summary>
        public Rect GetDocumentBounds()
        {
            var lb = _LocalBounds;
            var p = _LocalToDocument(new Point(lb.X, lb.Y));
            var r = new Rect(p.X, p.Y, 0, 0);
            r = r.Union(_LocalToDocument(new Point(lb.Right, lb.Y)));
            r = r.Union(_LocalToDocument(new Point(lb.X, lb.Bottom)));
            return r.Union(_LocalToDocument(new Point(lb.Right, lb.Bottom)));
        }

        /// <summary>Gets the total rotation of this element in the document, in degrees.</summary>
        public double GetDocumentAngle()
        {
            double a = 0;
            for (GraphObject obj = this; obj != null; obj = obj._Panel) a += obj._Angle;
            a %= 360;
            return a < 0 ? a + 360 : a;
        }

        /// <summary>Gets the total scale of this element in the document.</summary>
        public double GetDocumentScale()
        {
            double s = 1;
            for (GraphObject obj = this; obj != null; obj = obj._Panel) s *= obj._Scale;
            return s;
        }

        /// <summary>Whether this element is inside the given panel, at any depth.</summary>
        public bool IsContainedBy(GraphObject panel)
        {
            for (var p = _Panel; p != null; p = p._Panel)
            {
                if (p == panel) return true;
            }
            return false;
        }

        internal Point _LocalToDocument(Point p)
        {
            for (GraphObject obj = this; obj != null; obj = obj._Panel) p = obj.Transform.TransformPoint(p);
            return p;
        }

        /// <summary>Moves this element without a change notice (an animation frame); for a Part with useLocation, (x, y) is its Location.</summary>
        internal void SetPosInplace(double x, double y, bool useLocation = false)
        {
            if (useLocation && this is Part part)
            {
                var loc = part.Location;
                var pos = _Position;
                if (loc.IsReal() && pos.IsReal())
                {
                    x += pos.X - loc.X;
                    y += pos.Y - loc.Y;
                }
            }
            _Position = new Point(x, y);
            if (_Panel == null && _ActualBounds.IsReal())
            {
                ActualBounds = new Rect(x, y, _ActualBounds.Width, _ActualBounds.Height);
                InvalidateDraw();
            }
            else
            {
                InvalidateMeasure(false);
            }
        }
        #endregion

        #region drawing and hit testing
        /// <summary>Draws this element's own content in its local coordinates (the context's transform is already set).</summary>
        internal virtual void DrawProtected(IDrawingContext context, Diagram diagram) { }

        /// <summary>Whether a point in local coordinates is on this element; the default is its local bounds.</summary>
        private protected virtual bool ContainsProtected(Point p)
        {
            var lb = _LocalBounds;
            return Rect.Contains(lb.X, lb.Y, lb.Width, lb.Height, p.X, p.Y);
        }

        // pp is in the panel's coordinates; hit tells whether the point is on this element, even where
        // pred refused it (so that the panel is found instead)
        internal GraphObject _FindAt(Point pp, Func<GraphObject, bool> pred, out bool hit)
        {
            hit = false;
            if (!_Visible || !_Pickable || !_ActualBounds.IsReal()) return null;
            if (_ClipRect.HasValue && !_ClipRect.Value.Contains(pp)) return null;
            var lp = _ToLocal(pp);
            if (this is Panel panel)
            {
                var elts = panel._Elements;
                for (int i = elts.Count - 1; i >= 0; i--)
                {
                    var found = elts[i]._FindAt(lp, pred, out bool h);
                    if (found != null) return found;
                    if (h) hit = true;
                }
            }
            if (!hit) hit = ContainsProtected(lp);
            if (hit && (pred == null || pred(this))) return this;
            return null;
        }

        internal static void _SetAlpha(IDrawingContext ctx, double alpha)
        {
            ctx.GlobalAlpha = alpha;
            // styles keep the alpha they were made with, so they are made again
            ctx.ClearContextCache(false);
        }

        /// <summary>Makes a brush the context's fill (or stroke) style; a gradient spans the rect r.</summary>
        internal static void _SetBrush(IDrawingContext ctx, Brush brush, Rect r, bool fill)
        {
            var paint = brush.Paint;
            if (paint is SolidPaint sp)
            {
                if (fill) ctx.FillStyle = sp.Color; else ctx.StrokeStyle = sp.Color;
                return;
            }
            if (!(paint is GradientPaint gp)) return;
            GradientRef grad;
            var s = gp.Start.IsSpot() ? gp.Start : (gp is RadialGradientPaint ? Spot.Center : Spot.Top);
            var e = gp.End.IsSpot() ? gp.End : (gp is RadialGradientPaint ? Spot.Center : Spot.Bottom);
            var p0 = Point.SetSpot(r, s);
            var p1 = Point.SetSpot(r, e);
            if (gp is RadialGradientPaint rp)
            {
                double r0 = Util.IsFinite(rp.StartRadius) ? rp.StartRadius : 0;
                double r1 = Util.IsFinite(rp.EndRadius) ? rp.EndRadius : Math.Max(r.Width, r.Height) / 2;
                grad = ctx.CreateRadialGradient(brush, r.Width, r.Height, p0.X, p0.Y, r0, p1.X, p1.Y, r1);
            }
            else
            {
                grad = ctx.CreateLinearGradient(brush, r.Width, r.Height, p0.X, p0.Y, p1.X, p1.Y);
            }
            ctx.AddColorStops(grad, gp.ColorStops);
            if (fill) ctx.SetGradientFill(grad); else ctx.SetGradientStroke(grad);
        }

        /// <summary>Fills the rect r with a brush.</summary>
        internal static void _FillRect(IDrawingContext ctx, Brush brush, Rect r)
        {
            _SetBrush(ctx, brush, r, true);
            ctx.BeginPath();
            ctx.Rect(r.X, r.Y, r.Width, r.Height);
            ctx.Fill();
        }

        /// <summary>Strokes the context's current path with a brush (a gradient spans r), a width and a dash pattern (null for solid).</summary>
        internal static void _StrokePath(IDrawingContext ctx, Brush brush, Rect r, double width, float[] dash, float dashOffset)
        {
            _SetBrush(ctx, brush, r, false);
            ctx.LineWidth = width;
            if (dash != null)
            {
                ctx.DisableDash();
                ctx.EnableDash(dash, dashOffset, (float)width);
            }
            ctx.Stroke();
            if (dash != null) ctx.DisableDash();
        }

        /// <summary>Saves the context's state, then clips to the rect r (Restore undoes both).</summary>
        internal static void _SaveAndClip(IDrawingContext ctx, Rect r)
        {
            ctx.Save();
            ctx.BeginPath();
            ctx.Rect(r.X, r.Y, r.Width, r.Height);
            ctx.Clip();
        }
        #endregion

        #region copying
        /// <summary>Gives a memberwise copy what it must not share with this element.</summary>
        protected virtual void CloneProtected(GraphObject c)
        {
            c._Panel = null;
            c._Transform = null;
            CopyBindingsTo(c);
            CloneEventHandlers(c);
        }

        /// <summary>Called when c takes the place of this element: c must be measured again.</summary>
        private protected virtual void DisplaceProtected(GraphObject c)
        {
            c.InvalidateMeasure(false);
        }
        #endregion
    }
}
