namespace Northwoods.Go
{
    public partial class Node : Part
    {
        public GraphObject Port { get; }
        public IEnumerable<Link> LinksConnected { get; }
        public PortSpreading PortSpreading { get; }
        public bool IsLinkLabel { get; }
        public bool IsTreeExpanded { get; }
        internal void InvalidateConnectedLinks(IEnumerable<Part>? ignore = null) { throw new NotImplementedException(); }
        internal void InvalidatePortInfo(GraphObject port) { throw new NotImplementedException(); }
        internal void RemoveBundle(LinkBundle bundle) { throw new NotImplementedException(); }
        public IEnumerable<Link> FindExternalTreeLinksConnected() { throw new NotImplementedException(); }
        public IEnumerable<Link> FindLinksConnected(string pid) { throw new NotImplementedException(); }
        public Node FindVisibleNode() { throw new NotImplementedException(); }
    }
}
