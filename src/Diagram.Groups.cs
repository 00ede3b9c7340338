namespace Northwoods.Go
{
    public partial class Diagram
    {
        internal void LayoutDiagram(bool initial) { throw new NotImplementedException(); }
        internal bool _AnyLayoutInvalid;
        internal bool _UseGroupExternalLinkCache;
        internal bool IsCollapsingExpanding { get; set; }
        internal bool IsUpdatingModel { get; set; }
        public Layout Layout { get; }
        internal void AddCollapsedNode(Node node, Node rootNode) { throw new NotImplementedException(); }
        internal void AddExpandedNode(Node node, Node rootNode) { throw new NotImplementedException(); }
    }
}
