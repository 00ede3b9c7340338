namespace Northwoods.Go
{
    public partial class Diagram
    {
        #region links

        // bundles whose links have to be spread apart again at the next update
        internal HashSet<LinkBundle> _InvalidLinkBundles = new HashSet<LinkBundle>();

        // links whose routes were given rather than computed; an animation forgets them when it ends
        internal HashSet<Link> LoadedRouteLinks { get; } = new HashSet<Link>();

        /// <summary>Spreads the links of each invalidated bundle apart; the update calls it before validating parts.</summary>
        internal void ValidateLinkBundles()
        {
            if (_InvalidLinkBundles.Count == 0) return;
            LinkBundle[] bundles = _InvalidLinkBundles.ToArray();
            _InvalidLinkBundles.Clear();
            foreach (LinkBundle bundle in bundles) bundle.Validate();
        }

        #endregion
    }
}
