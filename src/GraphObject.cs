namespace Northwoods.Go
{
    public partial class GraphObject
    {
        // ---- shared contract (see the helpers' notes) ----
        /// <summary>The name by which a panel finds this element.</summary>
        public string Name { get; set; }
        /// <summary>Whether the pointer can find this element.</summary>
        public bool Pickable { get; set; } = true;
        /// <summary>Draws this element (and its children) through the context, in document coordinates.</summary>
        internal virtual void Draw(IDrawingContext ctx, Diagram diagram) { throw new NotImplementedException(); }
        /// <summary>The deepest visible, pickable element at a document point that passes pred, or null.</summary>
        internal virtual GraphObject FindObjectAtPoint(Point docPoint, Func<GraphObject, bool> pred) { throw new NotImplementedException(); }
        /// <summary>Converts a document point into this element's local coordinates.</summary>
        public Point GetLocalPoint(Point docPoint) { throw new NotImplementedException(); }
        /// <summary>A deep copy of this element.</summary>
        public GraphObject Copy() { throw new NotImplementedException(); }
        internal Rect _NaturalBounds;
        internal Transform Transform { get; }
        internal bool InvalidArrange { get; set; }
        internal bool InvalidMeasure { get; set; }
        public Brush Background { get; set; }
        public Diagram Diagram { get; }
        public Func<GraphObject, ColumnDefinition, double, double> ColumnSpanAllocation { get; }
        public Func<GraphObject, RowDefinition, double, double> RowSpanAllocation { get; }
        public Margin Margin { get; }
        public Panel Panel { get; }
        public Part Part { get; }
        public Point Position { get; set; }
        public Rect ActualBounds { get; internal set; }
        public Rect MeasuredBounds { get; internal set; }
        public Size DesiredSize { get; set; }
        public Size MaxSize { get; }
        public Size MinSize { get; }
        public Spot Alignment { get; }
        public Spot AlignmentFocus { get; }
        public Stretch Stretch { get; }
        public bool Visible { get; }
        public double Angle { get; set; }
        public double Height { get; set; }
        public double Opacity { get; set; }
        public double Scale { get; set; }
        public double Width { get; set; }
        public int Column { get; set; }
        public int ColumnSpan { get; }
        public int Row { get; set; }
        public int RowSpan { get; }
        public virtual Rect NaturalBounds { get; }
        internal Stretch GetEffectiveStretch(bool ignoreTable = false) { throw new NotImplementedException(); }
        internal Stretch GetEffectiveTableStretch(RowDefinition row, ColumnDefinition col, bool ignoreTable) { throw new NotImplementedException(); }
        internal virtual void DrawProtected(IDrawingContext context, Diagram diagram) { throw new NotImplementedException(); }
        internal void CommonArrange(double fx, double fy, double fw, double fh) { throw new NotImplementedException(); }
        internal void InvalidateDraw() { throw new NotImplementedException(); }
        internal void InvalidateMeasure(bool notify) { throw new NotImplementedException(); }
        internal void InvalidateMeasureChildren() { throw new NotImplementedException(); }
        internal void RaiseChanged(string propertyname, object oldval, object newval) { throw new NotImplementedException(); }
        internal void SetPosInplace(double x, double y, bool useLocation = false) { throw new NotImplementedException(); }
        internal void _MeasureRect(double x, double y, double w, double h) { throw new NotImplementedException(); }
        private protected virtual bool ContainsProtected(Point p) { throw new NotImplementedException(); }
        private protected virtual void ArrangeProtected(double fx, double fy, double fw, double fh) { throw new NotImplementedException(); }
        private protected virtual void DisplaceProtected(GraphObject c) { throw new NotImplementedException(); }
        private protected virtual void MeasureProtected(double width, double height, double minw = 0, double minh = 0) { throw new NotImplementedException(); }
        protected virtual void CloneProtected(GraphObject c) { throw new NotImplementedException(); }
        public Point GetDocumentPoint(Spot s) { throw new NotImplementedException(); }
        public Rect GetDocumentBounds() { throw new NotImplementedException(); }
        public bool IsContainedBy(GraphObject panel) { throw new NotImplementedException(); }
        public double GetDocumentAngle() { throw new NotImplementedException(); }
        public double GetDocumentScale() { throw new NotImplementedException(); }
        public void Arrange(double x, double y, double width, double height, Rect? clipRect = null) { throw new NotImplementedException(); }
        public void Measure(double width, double height, double minw = 0, double minh = 0) { throw new NotImplementedException(); }
    }
}
