namespace Northwoods.Go
{
    public partial class Diagram
    {
        #region layouts

        private Layout? _Layout = null;
        internal bool _AnyLayoutInvalid;
        internal bool _UseGroupExternalLinkCache;

        /// <summary>
        /// Gets or sets the <see cref="Layout"/> that positions the top-level parts of this diagram.
        /// </summary>
        public Layout Layout
        {
            get
            {
                if (_Layout == null)
                {
                    _Layout = new Layout();
                    _Layout.Diagram = this;
                }
                return _Layout;
            }
            set
            {
                Layout? old = _Layout;
                if (ReferenceEquals(old, value)) return;
                if (value == null)
                {
                    Trace.Error("Diagram.Layout must not be null");
                    return;
                }
                if (value.Group != null)
                {
                    Trace.Error($"A layout cannot be both the Diagram.Layout and a Group.Layout: {value}");
                }
                if (old != null) old.Diagram = null;
                _Layout = value;
                value.Diagram = this;
                value.InvalidateLayout();
            }
        }

        // Performs the invalid layouts: the groups' layouts, deepest groups first, then the diagram's.
        // The first call with initial true performs them all and completes the initial layout.
        internal void LayoutDiagram(bool initial)
        {
            bool first = initial && !IsInitialLayoutCompleted;
            if (!first && !_AnyLayoutInvalid) return;
            _AnyLayoutInvalid = false;
            bool any = false;

            List<Part> tops = new List<Part>();
            List<Group> groups = new List<Group>();
            foreach (Part part in Parts)
            {
                if (part.Layer.IsTemporary || part is Adornment) continue;
                if (part is Group g && g.Layout != null) groups.Add(g);
                if (part.ContainingGroup == null) tops.Add(part);
            }
            groups.Sort((a, b) => Depth(b).CompareTo(Depth(a)));
            BeginAnimatedMoves(first ? "Model" : "Layout");
            foreach (Group g in groups)
            {
                if (first || !g.Layout.IsValidLayout)
                {
                    g.Layout.DoLayout(g.MemberParts);
                    any = true;
                }
            }
            Layout layout = Layout;
            if (first || !layout.IsValidLayout)
            {
                layout.DoLayout(tops);
                any = true;
            }
            if (any) ValidateParts();
            EndAnimatedMoves();

            if (first)
            {
                IsInitialLayoutCompleted = true;
                RaiseDiagramEvent(DiagramEventName.InitialLayoutCompleted);
            }
            if (any) RaiseDiagramEvent(DiagramEventName.LayoutCompleted);
        }

        // how many groups contain the part
        internal static int Depth(Part p)
        {
            int d = 0;
            for (Group? g = p.ContainingGroup; g != null; g = g.ContainingGroup) d++;
            return d;
        }

        #endregion

        #region collapsing and expanding groups

        private bool _IsCollapsingExpanding;
        private HashSet<Group>? _CollapsedRoots = null;
        private HashSet<Group>? _ExpandedRoots = null;

        // True while a group hides or shows its subgraph; when it ends, SubGraphCollapsed and
        // SubGraphExpanded are raised for the groups that did so.
        internal bool IsCollapsingExpanding
        {
            get { return _IsCollapsingExpanding; }
            set
            {
                _IsCollapsingExpanding = value;
                if (value) return;
                HashSet<Group>? collapsed = _CollapsedRoots;
                HashSet<Group>? expanded = _ExpandedRoots;
                _CollapsedRoots = null;
                _ExpandedRoots = null;
                if (collapsed != null) RaiseDiagramEvent(DiagramEventName.SubGraphCollapsed, collapsed);
                if (expanded != null) RaiseDiagramEvent(DiagramEventName.SubGraphExpanded, expanded);
            }
        }

        internal bool IsUpdatingModel { get; set; }

        // A member node of rootNode's subgraph was hidden.
        internal void AddCollapsedNode(Node node, Node rootNode)
        {
            node.InvalidateContainingGroup();
            if (rootNode is Group g) (_CollapsedRoots ??= new HashSet<Group>()).Add(g);
            AnimateCollapseExpand(node, rootNode, true);
        }

        // A member node of rootNode's subgraph was shown.
        internal void AddExpandedNode(Node node, Node rootNode)
        {
            node.InvalidateContainingGroup();
            if (rootNode is Group g) (_ExpandedRoots ??= new HashSet<Group>()).Add(g);
            AnimateCollapseExpand(node, rootNode, false);
        }

        #endregion
    }
}
