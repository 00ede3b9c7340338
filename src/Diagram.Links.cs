namespace Northwoods.Go
{
    public partial class Diagram
    {
        internal HashSet<LinkBundle> _InvalidLinkBundles;
        internal HashSet<Link> LoadedRouteLinks { get; }
    }
}
