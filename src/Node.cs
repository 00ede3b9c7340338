namespace Northwoods.Go
{
    /// <summary>
    /// A Node is a part that links can connect.
    /// </summary>
    public partial class Node : Part
    {
        /// <summary>Creates a node with the default panel layout.</summary>
        public Node() { }
        /// <summary>Creates a node with the given panel layout.</summary>
        public Node(PanelLayout type) : base(type) { }
        /// <summary>Creates a node with the panel layout of the given name.</summary>
        public Node(string type) : base(type) { }
        internal NodeFlags _NodeFlags;
    }
}
