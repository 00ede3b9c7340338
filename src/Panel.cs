namespace Northwoods.Go
{
    public partial class Panel : GraphObject
    {
        public Panel() { }
        public Panel(string type) { }
        public Panel(PanelLayout type) { }
        /// <summary>The panel's elements in order.</summary>
        public IEnumerable<GraphObject> Elements => _Elements;
        internal List<GraphObject> _Elements;
        internal string _AlignmentFocusName;
        internal List<GraphObject>[,] InRowsCols { get; set; }
        internal SortedDictionary<int, ColumnDefinition> ColDefs { get; }
        internal SortedDictionary<int, RowDefinition> RowDefs { get; }
        public Brush DefaultColumnSeparatorStroke { get; }
        public Brush DefaultRowSeparatorStroke { get; }
        public Margin DefaultSeparatorPadding { get; }
        public Margin Padding { get; }
        public PanelLayout Type { get; }
        public Sizing ColumnSizing { get; }
        public Sizing RowSizing { get; }
        public Spot DefaultAlignment { get; }
        public bool IsClipping { get; }
        public double DefaultColumnSeparatorStrokeWidth { get; }
        public double DefaultRowSeparatorStrokeWidth { get; }
        public int ColumnCount { get; }
        public int LeftIndex { get; }
        public int RowCount { get; }
        public int TopIndex { get; }
        internal GraphObject GetLocationElement() { throw new NotImplementedException(); }
        internal bool IsTableRowCol() { throw new NotImplementedException(); }
        internal void _InvalidateTransform() { throw new NotImplementedException(); }
        internal void _NotifyPorts(Part part) { throw new NotImplementedException(); }
        private protected T Add<T>(IEnumerable<GraphObject> elements) where T : Panel { throw new NotImplementedException(); }
        private protected T Add<T>(params ColumnDefinition[] cols) where T : Panel { throw new NotImplementedException(); }
        private protected T Add<T>(params GraphObject[] elements) where T : Panel { throw new NotImplementedException(); }
        private protected T Add<T>(params RowDefinition[] rows) where T : Panel { throw new NotImplementedException(); }
        public ColumnDefinition GetColumnDefinition(int idx) { throw new NotImplementedException(); }
        public GraphObject FindElement(string name) { throw new NotImplementedException(); }
        public GraphObject FindInVisualTree(Func<GraphObject, bool> pred) { throw new NotImplementedException(); }
        public GraphObject FindMainElement() { throw new NotImplementedException(); }
        public Panel Add(IEnumerable<GraphObject> elements) { throw new NotImplementedException(); }
        public Panel Add(params ColumnDefinition[] cols) { throw new NotImplementedException(); }
        public Panel Add(params GraphObject[] elements) { throw new NotImplementedException(); }
        public Panel Add(params RowDefinition[] rows) { throw new NotImplementedException(); }
        public RowDefinition GetRowDefinition(int idx) { throw new NotImplementedException(); }
    }
}
