namespace Northwoods.Go
{
    public partial class Diagram
    {
        #region animation

        private static Diagram _LastDiagram;
        private AnimationManager _AnimationManager;
        // the parts' positions before a change that the default animation shows (a layout, the first load)
        private Dictionary<Part, Point> _AnimationStartPositions;
        internal readonly Dictionary<string, object> _RenderingHints = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Gets the manager of this diagram's default animation and of its other running animations.</summary>
        public AnimationManager AnimationManager => _AnimationManager;

        /// <summary>
        /// Makes this diagram's AnimationManager; called once by the constructor, since the manager binds to the
        /// diagram created last.
        /// </summary>
        internal void InitAnimationManager()
        {
            _LastDiagram = this;
            _AnimationManager = new AnimationManager();
        }

        /// <summary>Gets the diagram that was created last.</summary>
        internal static Diagram GetLastDiagram()
        {
            return _LastDiagram;
        }

        /// <summary>Gets a rendering hint by name (such as "temporaryPixelRatio"), or null when it is not set.</summary>
        internal object GetRenderingHint(string name)
        {
            return _RenderingHints.TryGetValue(name, out object val) ? val : null;
        }

        internal void RaiseAnimationStarting(object sender, EventArgs e)
        {
            RaiseDiagramEvent(DiagramEventName.AnimationStarting, sender, e);
        }

        internal void RaiseAnimationFinished(object sender, EventArgs e)
        {
            RaiseDiagramEvent(DiagramEventName.AnimationFinished, sender, e);
        }

        internal void RaiseInitialAnimationStarting(object sender, EventArgs e)
        {
            RaiseDiagramEvent(DiagramEventName.InitialAnimationStarting, sender, e);
        }

        /// <summary>
        /// Before a change that moves parts (reason "Model" for the first layout after parts are loaded, "Layout"
        /// for later ones): prepares the default animation and remembers where the parts are.
        /// </summary>
        internal void BeginAnimatedMoves(string reason)
        {
            _AnimationStartPositions = null;
            if (!_AnimationManager.PrepareAutomaticAnimation(reason)) return;
            var positions = new Dictionary<Part, Point>();
            foreach (Part part in Parts)
            {
                if (part.IsNodeLike() && !part.Layer.IsTemporary) positions[part] = part.Position;
            }
            _AnimationStartPositions = positions;
        }

        /// <summary>
        /// After the change: adds each moved part to the default animation, from its old position to its new one.
        /// The diagram's update then begins the animation.
        /// </summary>
        internal void EndAnimatedMoves()
        {
            var positions = _AnimationStartPositions;
            _AnimationStartPositions = null;
            if (positions == null) return;
            foreach (var kvp in positions)
            {
                Part part = kvp.Key;
                if (part.Diagram == this && !kvp.Value.Equals(part.Position)) _AnimationManager.AddToAnimation(part, kvp.Value, part.Position, false);
            }
        }

        /// <summary>
        /// A member node of rootNode's subgraph is hidden (collapse) or shown (expand): prepares the default
        /// animation for "Collapse SubGraph" or "Expand SubGraph" and adds the node to it.
        /// </summary>
        internal void AnimateCollapseExpand(Node node, Node rootNode, bool collapse)
        {
            var am = _AnimationManager;
            string reason = collapse ? "Collapse SubGraph" : "Expand SubGraph";
            if ((!am._PendingAnimation || !am._AnimationReasons.Contains(reason)) && !am.PrepareAutomaticAnimation(reason)) return;
            if (collapse) am.AddCollapsedNode(node, rootNode);
            else am.AddExpandedNode(node, rootNode);
            RequestUpdate();
        }

        #endregion
    }
}
