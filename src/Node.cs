namespace Northwoods.Go
{
    public partial class Node : Part
    {
        public Node() { }
        public Node(PanelLayout type) : base(type) { }
        public Node(string type) : base(type) { }
        internal NodeFlags _NodeFlags;
    }
}
