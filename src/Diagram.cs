namespace Northwoods.Go
{
    public partial class Diagram
    {
        /// <summary>Every part in every layer.</summary>
        public IEnumerable<Part> Parts => throw new NotImplementedException();
        /// <summary>Every node in every layer.</summary>
        public IEnumerable<Node> Nodes => throw new NotImplementedException();
        /// <summary>The layers, back to front.</summary>
        public IEnumerable<Layer> Layers => throw new NotImplementedException();
        /// <summary>The selected parts.</summary>
        public IReadOnlyCollection<Part> Selection => throw new NotImplementedException();
        /// <summary>Makes the part the only selected part.</summary>
        public void Select(Part part) { throw new NotImplementedException(); }
        /// <summary>Deselects every part.</summary>
        public void ClearSelection() { throw new NotImplementedException(); }
        /// <summary>The frontmost element at a document point, as navig maps it and pred accepts.</summary>
        public GraphObject FindObjectAt(Point p, Func<GraphObject, GraphObject> navig = null, Func<GraphObject, bool> pred = null) { throw new NotImplementedException(); }
        /// <summary>The frontmost part at a document point.</summary>
        public Part FindPartAt(Point p, bool selectable = false) { throw new NotImplementedException(); }
        /// <summary>The visible area in document coordinates.</summary>
        public Rect ViewportBounds => throw new NotImplementedException();
        /// <summary>Whether the user may move, delete or edit parts.</summary>
        public bool IsReadOnly { get; set; }
        public Diagram() { }
        internal IDrawingContext _Ctx;
        internal Point _Position;
        internal Point _SavedPosition;
        internal ScrollMode _ScrollMode;
        internal bool _HasHScroll;
        internal bool _HasVScroll;
        internal bool _InvalidScrollBars;
        internal bool _IsRTL;
        internal bool _UpdateQueued;
        internal double _PixelRatio;
        internal double _ScrollLeft;
        internal double _ScrollTop;
        internal int _Uid;
        internal object _Canvas;
        internal static Dictionary<int, Diagram> _AllDiagrams;
        internal Control Control { get; }
        public AutoScale AutoScale { get; }
        public IEnumerable<Link> Links { get; }
        public Point Position { get; set; }
        public Rect DocumentBounds { get; }
        public ScrollMode ScrollMode { get; set; }
        public UndoManager UndoManager { get; }
        public bool AllowHorizontalScroll { get; }
        public bool AllowUngroup { get; }
        public bool AllowVerticalScroll { get; }
        public bool HasHorizontalScrollbar { get; }
        public bool HasVerticalScrollbar { get; }
        public bool IsEnabled { get; }
        public bool IsInitialLayoutCompleted { get; internal set; }
        public bool SkipsModelSourceBindings { get; set; }
        public bool SkipsUndoManager { get; set; }
        public double Opacity { get; set; }
        public double Scale { get; set; }
        public static ResourceManager ResourceManager { get; }
        public static bool Debug { get; }
        internal Point TransformMousePoint(Point p) { throw new NotImplementedException(); }
        internal void Cleanup() { throw new NotImplementedException(); }
        internal void DisableTempPixelRatio(bool b) { throw new NotImplementedException(); }
        internal void DoFocus() { throw new NotImplementedException(); }
        internal void DoUpdate(bool b) { throw new NotImplementedException(); }
        internal void EnableTempPixelRatio() { throw new NotImplementedException(); }
        internal void HandleScroll(object sender, ScrollEventArgs e) { throw new NotImplementedException(); }
        internal void Immediate() { throw new NotImplementedException(); }
        internal void ImmediateResize() { throw new NotImplementedException(); }
        internal void InvalidateDraw() { throw new NotImplementedException(); }
        internal void MaybeResize() { throw new NotImplementedException(); }
        internal void RequestFrame(Action action) { throw new NotImplementedException(); }
        internal void ResizeLater() { throw new NotImplementedException(); }
        internal void SetContext(IDrawingContext context) { throw new NotImplementedException(); }
        internal void ValidateParts() { throw new NotImplementedException(); }
        internal void WinFormsSetup(Control control) { throw new NotImplementedException(); }
        public Point TransformDocToView(Point p) { throw new NotImplementedException(); }
        public void Add(Part part) { throw new NotImplementedException(); }
        public void Focus() { throw new NotImplementedException(); }
        public void InvalidateDocumentBounds() { throw new NotImplementedException(); }
        public void Redraw() { throw new NotImplementedException(); }
        public void Remove(Part part) { throw new NotImplementedException(); }
        public void RequestUpdate(bool alwaysQueueUpdate = false) { throw new NotImplementedException(); }
    }
}
