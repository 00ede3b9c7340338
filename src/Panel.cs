namespace Northwoods.Go
{
    /// <summary>
    /// A GraphObject that holds other elements and lays them out through its <see cref="Type"/>, a
    /// <see cref="PanelLayout"/>: "Position" (the default), "Spot", "Table", "TableRow", "TableColumn" or "Link".
    /// </summary>
    public partial class Panel : GraphObject
    {
        #region fields
        private PanelLayout _Type;
        private Margin _Padding = Margin.ZeroMargin;
        private bool _IsClipping;
        private Spot _DefaultAlignment = Spot.Default;
        private Brush _DefaultRowSeparatorStroke;
        private Brush _DefaultColumnSeparatorStroke;
        private double _DefaultRowSeparatorStrokeWidth = 1;
        private double _DefaultColumnSeparatorStrokeWidth = 1;
        private Margin _DefaultSeparatorPadding = Margin.ZeroMargin;
        private Sizing _RowSizing = Sizing.ProportionalExtra;
        private Sizing _ColumnSizing = Sizing.ProportionalExtra;
        private int _TopIndex;
        private int _LeftIndex;
        private SortedDictionary<int, RowDefinition> _RowDefs = new SortedDictionary<int, RowDefinition>();
        private SortedDictionary<int, ColumnDefinition> _ColDefs = new SortedDictionary<int, ColumnDefinition>();
        // the union of the elements found by the last measure (without Padding)
        private Rect _Union;
        internal List<GraphObject> _Elements = new List<GraphObject>();
        internal string _AlignmentFocusName = "";
        #endregion

        #region constructors
        /// <summary>Creates a "Position" panel.</summary>
        public Panel() : this(PanelLayoutPosition.Instance) { }

        /// <summary>Creates a panel whose layout is named: "Position", "Spot", "Table", "TableRow", "TableColumn" or "Link".</summary>
        public Panel(string type) : this(_LayoutNamed(type)) { }

        /// <summary>Creates a panel with the given layout.</summary>
        public Panel(PanelLayout type)
        {
            _Type = type ?? PanelLayoutPosition.Instance;
        }

        private static PanelLayout _LayoutNamed(string name)
        {
            switch (name)
            {
                case null:
                case "":
                case "Position": return PanelLayoutPosition.Instance;
                case "Spot": return PanelLayoutSpot.Instance;
                case "Table": return PanelLayoutTable.Instance;
                case "TableRow": return PanelLayoutTableRow.Instance;
                case "TableColumn": return PanelLayoutTableColumn.Instance;
                case "Link": return PanelLayoutLink.Instance;
            }
            Trace.Error("Unknown Panel type: " + name);
            return PanelLayoutPosition.Instance;
        }
        #endregion

        #region properties
        /// <summary>The panel's elements in order.</summary>
        public IEnumerable<GraphObject> Elements => _Elements;

        /// <summary>Gets or sets the layout that measures and arranges the elements.</summary>
        public PanelLayout Type
        {
            get { return _Type; }
            set
            {
                var old = _Type;
                if (old != value)
                {
                    if (value == null) Trace.Error("Panel.Type must not be null");
                    _Type = value;
                    RaiseChanged("Type", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the space inside the panel's edge around its elements.</summary>
        public Margin Padding
        {
            get { return _Padding; }
            set
            {
                var old = _Padding;
                if (old != value)
                {
                    _Padding = value;
                    RaiseChanged("Padding", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets whether a Spot panel's main element clips the other elements (and is not drawn itself if a Shape).</summary>
        public bool IsClipping
        {
            get { return _IsClipping; }
            set
            {
                var old = _IsClipping;
                if (old != value)
                {
                    _IsClipping = value;
                    RaiseChanged("IsClipping", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the alignment of elements that have none of their own.</summary>
        public Spot DefaultAlignment
        {
            get { return _DefaultAlignment; }
            set
            {
                var old = _DefaultAlignment;
                if (old != value)
                {
                    _DefaultAlignment = value;
                    RaiseChanged("DefaultAlignment", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the separator brush above rows that have none of their own, or null for no separators.</summary>
        public Brush DefaultRowSeparatorStroke
        {
            get { return _DefaultRowSeparatorStroke; }
            set
            {
                var old = _DefaultRowSeparatorStroke;
                if (old != value)
                {
                    _DefaultRowSeparatorStroke = value;
                    RaiseChanged("DefaultRowSeparatorStroke", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the separator brush left of columns that have none of their own, or null for no separators.</summary>
        public Brush DefaultColumnSeparatorStroke
        {
            get { return _DefaultColumnSeparatorStroke; }
            set
            {
                var old = _DefaultColumnSeparatorStroke;
                if (old != value)
                {
                    _DefaultColumnSeparatorStroke = value;
                    RaiseChanged("DefaultColumnSeparatorStroke", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the width of row separators that have none of their own (1 by default).</summary>
        public double DefaultRowSeparatorStrokeWidth
        {
            get { return _DefaultRowSeparatorStrokeWidth; }
            set
            {
                var old = _DefaultRowSeparatorStrokeWidth;
                if (old != value)
                {
                    if (value < 0 || !Util.IsFinite(value)) Trace.RangeError(value, ">= 0", typeof(Panel), "DefaultRowSeparatorStrokeWidth");
                    _DefaultRowSeparatorStrokeWidth = value;
                    RaiseChanged("DefaultRowSeparatorStrokeWidth", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the width of column separators that have none of their own (1 by default).</summary>
        public double DefaultColumnSeparatorStrokeWidth
        {
            get { return _DefaultColumnSeparatorStrokeWidth; }
            set
            {
                var old = _DefaultColumnSeparatorStrokeWidth;
                if (old != value)
                {
                    if (value < 0 || !Util.IsFinite(value)) Trace.RangeError(value, ">= 0", typeof(Panel), "DefaultColumnSeparatorStrokeWidth");
                    _DefaultColumnSeparatorStrokeWidth = value;
                    RaiseChanged("DefaultColumnSeparatorStrokeWidth", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the padding around separators of rows and columns that have none of their own.</summary>
        public Margin DefaultSeparatorPadding
        {
            get { return _DefaultSeparatorPadding; }
            set
            {
                var old = _DefaultSeparatorPadding;
                if (old != value)
                {
                    _DefaultSeparatorPadding = value;
                    RaiseChanged("DefaultSeparatorPadding", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets how rows whose Sizing is Default share the panel's space.</summary>
        public Sizing RowSizing
        {
            get { return _RowSizing; }
            set
            {
                var old = _RowSizing;
                if (old != value)
                {
                    if (value == Sizing.Default) Trace.RangeError(value, "not Default", typeof(Panel), "RowSizing");
                    _RowSizing = value;
                    RaiseChanged("RowSizing", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets how columns whose Sizing is Default share the panel's space.</summary>
        public Sizing ColumnSizing
        {
            get { return _ColumnSizing; }
            set
            {
                var old = _ColumnSizing;
                if (old != value)
                {
                    if (value == Sizing.Default) Trace.RangeError(value, "not Default", typeof(Panel), "ColumnSizing");
                    _ColumnSizing = value;
                    RaiseChanged("ColumnSizing", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the first row that a Table panel shows.</summary>
        public int TopIndex
        {
            get { return _TopIndex; }
            set
            {
                var old = _TopIndex;
                if (old != value)
                {
                    if (value < 0) Trace.RangeError(value, ">= 0", typeof(Panel), "TopIndex");
                    _TopIndex = value;
                    RaiseChanged("TopIndex", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the first column that a Table panel shows.</summary>
        public int LeftIndex
        {
            get { return _LeftIndex; }
            set
            {
                var old = _LeftIndex;
                if (old != value)
                {
                    if (value < 0) Trace.RangeError(value, ">= 0", typeof(Panel), "LeftIndex");
                    _LeftIndex = value;
                    RaiseChanged("LeftIndex", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets the number of rows (one more than the highest defined row index).</summary>
        public int RowCount => _RowDefs.Count == 0 ? 0 : _RowDefs.Keys.Last() + 1;

        /// <summary>Gets the number of columns (one more than the highest defined column index).</summary>
        public int ColumnCount => _ColDefs.Count == 0 ? 0 : _ColDefs.Keys.Last() + 1;

        internal SortedDictionary<int, RowDefinition> RowDefs => _RowDefs;
        internal SortedDictionary<int, ColumnDefinition> ColDefs => _ColDefs;
        // the cells of the last table measure, for its arrange
        internal List<GraphObject>[,] InRowsCols { get; set; }
        #endregion

        #region elements
        /// <summary>Adds elements at the end; returns this panel.</summary>
        public Panel Add(params GraphObject[] elements) => Add<Panel>(elements);

        /// <summary>Adds elements at the end; returns this panel.</summary>
        public Panel Add(IEnumerable<GraphObject> elements) => Add<Panel>(elements);

        /// <summary>Adds (or replaces) row definitions of a Table panel; returns this panel.</summary>
        public Panel Add(params RowDefinition[] rows) => Add<Panel>(rows);

        /// <summary>Adds (or replaces) column definitions of a Table panel; returns this panel.</summary>
        public Panel Add(params ColumnDefinition[] cols) => Add<Panel>(cols);

        private protected T Add<T>(params GraphObject[] elements) where T : Panel
        {
            return Add<T>((IEnumerable<GraphObject>)elements);
        }

        private protected T Add<T>(IEnumerable<GraphObject> elements) where T : Panel
        {
            if (elements != null)
            {
                foreach (var e in elements) _AddElement(e);
            }
            return (T)this;
        }

        private protected T Add<T>(params RowDefinition[] rows) where T : Panel
        {
            if (rows != null)
            {
                foreach (var rd in rows)
                {
                    if (rd == null) continue;
                    if (rd.Panel != null && rd.Panel != this) Trace.Error("RowDefinition already belongs to another Panel: " + rd);
                    rd.Panel = this;
                    _RowDefs[rd.Row] = rd;
                }
                InvalidateMeasure(false);
            }
            return (T)this;
        }

        private protected T Add<T>(params ColumnDefinition[] cols) where T : Panel
        {
            if (cols != null)
            {
                foreach (var cd in cols)
                {
                    if (cd == null) continue;
                    if (cd.Panel != null && cd.Panel != this) Trace.Error("ColumnDefinition already belongs to another Panel: " + cd);
                    cd.Panel = this;
                    _ColDefs[cd.Column] = cd;
                }
                InvalidateMeasure(false);
            }
            return (T)this;
        }

        private void _AddElement(GraphObject e)
        {
            if (e == null) return;
            if (e is Part) { Trace.Error("A Part cannot be an element of a Panel: " + e); return; }
            if (e.Panel != null) { Trace.Error("The element already belongs to a Panel: " + e); return; }
            if (e == this || (this.IsContainedBy(e))) { Trace.Error("A Panel cannot contain itself: " + e); return; }
            _Elements.Add(e);
            e.Panel = this;
            InvalidateMeasure(false);
            RaiseChangedEvent(ChangeType.Insert, "Elements", this, null, e, null, _Elements.Count - 1);
        }

        /// <summary>Finds the element with the given Name at any depth, or null.</summary>
        public GraphObject FindElement(string name)
        {
            return FindInVisualTree(e => e != this && e.Name == name);
        }

        /// <summary>Finds this panel or the first element at any depth that pred accepts, or null.</summary>
        public GraphObject FindInVisualTree(Func<GraphObject, bool> pred)
        {
            if (pred(this)) return this;
            foreach (var e in _Elements)
            {
                if (e is Panel p)
                {
                    var found = p.FindInVisualTree(pred);
                    if (found != null) return found;
                }
                else if (pred(e))
                {
                    return e;
                }
            }
            return null;
        }

        /// <summary>Gets the main element: the one marked IsPanelMain, or else the first element.</summary>
        public GraphObject FindMainElement()
        {
            foreach (var e in _Elements)
            {
                if (e.IsPanelMain) return e;
            }
            return _Elements.Count > 0 ? _Elements[0] : null;
        }

        /// <summary>The element whose spot a Part's location names (a Part's _LocationElement), or null.</summary>
        internal GraphObject GetLocationElement()
        {
            return (this as Part)?._LocationElement;
        }
        #endregion

        #region table
        /// <summary>Gets the definition of a row, made when first asked for.</summary>
        public RowDefinition GetRowDefinition(int idx)
        {
            if (idx < 0) Trace.RangeError(idx, ">= 0", typeof(Panel), "GetRowDefinition:idx");
            if (!_RowDefs.TryGetValue(idx, out var rd))
            {
                rd = new RowDefinition { Row = idx };
                rd.Panel = this;
                _RowDefs[idx] = rd;
            }
            return rd;
        }

        /// <summary>Gets the definition of a column, made when first asked for.</summary>
        public ColumnDefinition GetColumnDefinition(int idx)
        {
            if (idx < 0) Trace.RangeError(idx, ">= 0", typeof(Panel), "GetColumnDefinition:idx");
            if (!_ColDefs.TryGetValue(idx, out var cd))
            {
                cd = new ColumnDefinition { Column = idx };
                cd.Panel = this;
                _ColDefs[idx] = cd;
            }
            return cd;
        }

        /// <summary>Whether this is a TableRow or TableColumn panel.</summary>
        internal bool IsTableRowCol()
        {
            return _Type == PanelLayoutTableRow.Instance || _Type == PanelLayoutTableColumn.Instance;
        }

        /// <summary>The transform must be computed again (the table set ActualBounds directly).</summary>
        internal void _InvalidateTransform()
        {
            ActualBounds = ActualBounds;
        }

        /// <summary>This panel moved within part: links connected to ports inside it are routed again.</summary>
        internal void _NotifyPorts(Part part)
        {
            if (part is Node node && FindInVisualTree(e => e.PortId != null) != null) node.InvalidateConnectedLinks();
        }
        #endregion

        #region measure, arrange, draw
        private protected override void MeasureProtected(double width, double height, double minw = 0, double minh = 0)
        {
            var pad = _Padding;
            double padw = pad.Left + pad.Right;
            double padh = pad.Top + pad.Bottom;
            var ds = DesiredSize;
            var max = MaxSize;
            double w = Util.IsFinite(ds.Width) ? ds.Width : Math.Min(width, max.Width);
            double h = Util.IsFinite(ds.Height) ? ds.Height : Math.Min(height, max.Height);
            var union = new Rect(0, 0, 0, 0);
            _Type.Measure(this, Math.Max(w - padw, 0), Math.Max(h - padh, 0), _Elements, ref union,
                          Math.Max(minw - padw, 0), Math.Max(minh - padh, 0));
            _Union = union;
            var sz = _ComputeSize(width, height, minw, minh, union.Width + padw, union.Height + padh);
            _NaturalBounds = new Rect(0, 0, sz.Width, sz.Height);
            _MeasureRect(0, 0, sz.Width, sz.Height);
        }

        private protected override void ArrangeProtected(double fx, double fy, double fw, double fh)
        {
            CommonArrange(fx, fy, fw, fh);
            var lb = _LocalBounds;
            // the layout gets the measured union's origin and the room now inside the panel
            _Type.Arrange(this, _Elements, new Rect(_Union.X, _Union.Y, lb.Width, lb.Height));
        }

        private protected override bool ContainsProtected(Point p)
        {
            // only a background makes the space between elements part of the panel
            return Background != null && base.ContainsProtected(p);
        }

        internal override void DrawProtected(IDrawingContext context, Diagram diagram)
        {
            if (_Type == PanelLayoutTable.Instance) _DrawTableLines(context);
            GraphObject main = null;
            bool clips = _IsClipping && _Type == PanelLayoutSpot.Instance;
            if (clips)
            {
                main = FindMainElement();
                _SaveAndClip(context, main.ActualBounds);
            }
            foreach (var e in _Elements)
            {
                if (clips && e == main && e is Shape) continue;
                e.Draw(context, diagram);
            }
            if (clips) context.Restore();
        }

        // Row and column backgrounds, then the separators, as the definitions describe them.
        private void _DrawTableLines(IDrawingContext ctx)
        {
            var lb = _LocalBounds;
            var pad = _Padding;
            double left = pad.Left;
            double top = pad.Top;
            double w = Math.Max(lb.Width - pad.Left - pad.Right, 0);
            double h = Math.Max(lb.Height - pad.Top - pad.Bottom, 0);
            int firstRow = -1;
            foreach (var rd in _RowDefs.Values) if (rd.ActualHeight != 0) { firstRow = rd.Row; break; }
            int firstCol = -1;
            foreach (var cd in _ColDefs.Values) if (cd.ActualWidth != 0) { firstCol = cd.Column; break; }
            foreach (var rd in _RowDefs.Values)
            {
                if (rd.Background == null || rd.ActualHeight == 0) continue;
                double sep = rd.Row == firstRow || rd.CoversSeparators ? 0 : _RowSeparatorWidth(rd);
                var r = new Rect(left, top + rd.ActualY + sep, w, rd.TotalHeight - sep);
                _FillRect(ctx, rd.Background, r);
            }
            foreach (var cd in _ColDefs.Values)
            {
                if (cd.Background == null || cd.ActualWidth == 0) continue;
                double sep = cd.Column == firstCol || cd.CoversSeparators ? 0 : _ColumnSeparatorWidth(cd);
                var r = new Rect(left + cd.ActualX + sep, top, cd.TotalWidth - sep, h);
                _FillRect(ctx, cd.Background, r);
            }
            foreach (var rd in _RowDefs.Values)
            {
                if (rd.Row == firstRow || rd.ActualHeight == 0) continue;
                double sw = _RowSeparatorWidth(rd);
                if (sw <= 0) continue;
                double y = top + rd.ActualY + sw / 2;
                _StrokeLine(ctx, rd.SeparatorStroke ?? _DefaultRowSeparatorStroke, sw, rd.SeparatorDashArray, left, y, left + w, y);
            }
            foreach (var cd in _ColDefs.Values)
            {
                if (cd.Column == firstCol || cd.ActualWidth == 0) continue;
                double sw = _ColumnSeparatorWidth(cd);
                if (sw <= 0) continue;
                double x = left + cd.ActualX + sw / 2;
                _StrokeLine(ctx, cd.SeparatorStroke ?? _DefaultColumnSeparatorStroke, sw, cd.SeparatorDashArray, x, top, x, top + h);
            }
        }

        private double _RowSeparatorWidth(RowDefinition rd)
        {
            if ((rd.SeparatorStroke ?? _DefaultRowSeparatorStroke) == null) return 0;
            return double.IsNaN(rd.SeparatorStrokeWidth) ? _DefaultRowSeparatorStrokeWidth : rd.SeparatorStrokeWidth;
        }

        private double _ColumnSeparatorWidth(ColumnDefinition cd)
        {
            if ((cd.SeparatorStroke ?? _DefaultColumnSeparatorStroke) == null) return 0;
            return double.IsNaN(cd.SeparatorStrokeWidth) ? _DefaultColumnSeparatorStrokeWidth : cd.SeparatorStrokeWidth;
        }

        private static void _StrokeLine(IDrawingContext ctx, Brush brush, double sw, float[] dash, double x0, double y0, double x1, double y1)
        {
            ctx.BeginPath();
            ctx.MoveTo(x0, y0);
            ctx.LineTo(x1, y1);
            _StrokePath(ctx, brush, new Rect(Math.Min(x0, x1), Math.Min(y0, y1), Math.Abs(x1 - x0), Math.Abs(y1 - y0)), sw, dash, 0);
        }
        #endregion

        #region copying
        protected override void CloneProtected(GraphObject c)
        {
            var copy = (Panel)c;
            copy._Elements = new List<GraphObject>();
            foreach (var e in _Elements)
            {
                var ec = e.Copy();
                ec.Panel = copy;
                copy._Elements.Add(ec);
            }
            copy._RowDefs = new SortedDictionary<int, RowDefinition>();
            foreach (var kvp in _RowDefs)
            {
                var rd = kvp.Value.Copy();
                rd.Panel = copy;
                copy._RowDefs[kvp.Key] = rd;
            }
            copy._ColDefs = new SortedDictionary<int, ColumnDefinition>();
            foreach (var kvp in _ColDefs)
            {
                var cd = kvp.Value.Copy();
                cd.Panel = copy;
                copy._ColDefs[kvp.Key] = cd;
            }
            copy.InRowsCols = null;
            // the elements are the copy's own before the base gives it a copy of the data
            base.CloneProtected(c);
        }
        #endregion
    }
}
