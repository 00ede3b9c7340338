namespace Northwoods.Go
{
    public partial class Node : Part
    {
        #region links and ports

        private List<Link> _LinksConnected = new List<Link>();
        // spreading information for each port that has side-spot links
        private Dictionary<GraphObject, Knot> _Knots = null;
        // the bundles of several links between the same two ports that this node is an end of
        private List<LinkBundle> _LinkBundles = null;
        private PortSpreading _PortSpreading = PortSpreading.Evenly;
        private Link _LabeledLink = null;

        /// <summary>Gets the main port: the element whose PortId is "", or else the node itself.</summary>
        public GraphObject Port => FindInVisualTree(e => e != this && e.PortId == "") ?? this;

        /// <summary>Gets all the links that come into or go out of this node.</summary>
        public IEnumerable<Link> LinksConnected => _LinksConnected;

        /// <summary>Gets or sets how links that meet one side of a port with a side spot are spread along it.</summary>
        public PortSpreading PortSpreading
        {
            get { return _PortSpreading; }
            set
            {
                PortSpreading old = _PortSpreading;
                if (old != value)
                {
                    _PortSpreading = value;
                    RaiseChanged(nameof(PortSpreading), old, value);
                    InvalidateConnectedLinks();
                }
            }
        }

        /// <summary>Gets or sets the link that this node is a label of; it sits at the middle of that link's route.</summary>
        public Link LabeledLink
        {
            get { return _LabeledLink; }
            set
            {
                Link old = _LabeledLink;
                if (old != value)
                {
                    old?._LabelNodes.Remove(this);
                    _LabeledLink = value;
                    value?._LabelNodes.Add(this);
                    RaiseChanged(nameof(LabeledLink), old, value);
                    value?.InvalidateRoute();
                }
            }
        }

        /// <summary>Gets whether this node is a label of a link.</summary>
        public bool IsLinkLabel => _LabeledLink != null;

        /// <summary>Gets whether the tree below this node is expanded; there are no collapsible trees, so it always is.</summary>
        public bool IsTreeExpanded => true;

        // the element (or the node) whose PortId is pid, depth first, falling back to the main port
        internal GraphObject FindPort(string pid)
        {
            if (!string.IsNullOrEmpty(pid))
            {
                GraphObject port = FindInVisualTree(e => e.PortId == pid);
                if (port != null) return port;
            }
            return Port;
        }

        internal void AddLinkConnected(Link link)
        {
            if (!_LinksConnected.Contains(link)) _LinksConnected.Add(link);
        }

        internal void RemoveLinkConnected(Link link)
        {
            _LinksConnected.Remove(link);
        }

        // the spreading information of a port, made on first use
        internal Knot GetKnot(GraphObject port)
        {
            _Knots ??= new Dictionary<GraphObject, Knot>();
            if (!_Knots.TryGetValue(port, out Knot knot))
            {
                knot = new Knot { Node = this, Port = port };
                _Knots[port] = knot;
            }
            return knot;
        }

        // the bundle between the given ports, in either direction, or null
        internal LinkBundle FindBundle(string pid, Node other, string otherpid)
        {
            if (_LinkBundles == null) return null;
            foreach (LinkBundle b in _LinkBundles)
            {
                if ((b.Node1 == this && b.PortId1 == pid && b.Node2 == other && b.PortId2 == otherpid) ||
                    (b.Node2 == this && b.PortId2 == pid && b.Node1 == other && b.PortId1 == otherpid)) return b;
            }
            return null;
        }

        internal void AddBundle(LinkBundle bundle)
        {
            _LinkBundles ??= new List<LinkBundle>();
            if (!_LinkBundles.Contains(bundle)) _LinkBundles.Add(bundle);
        }

        internal void RemoveBundle(LinkBundle bundle)
        {
            _LinkBundles?.Remove(bundle);
        }

        /// <summary>Every connected link, except those in ignore, must be routed again.</summary>
        internal void InvalidateConnectedLinks(IEnumerable<Part>? ignore = null)
        {
            foreach (Link link in _LinksConnected.ToArray())
            {
                if (ignore == null || !ignore.Contains(link)) link.InvalidateRoute();
            }
        }

        /// <summary>The spreading of links along the sides of port is out of date: it and its links are computed again.</summary>
        internal void InvalidatePortInfo(GraphObject port)
        {
            if (port == null || _Knots == null || !_Knots.TryGetValue(port, out Knot knot)) return;
            if (knot.MySortedLinks.Count == 0) return;
            LinkInfo[] infos = knot.MySortedLinks.ToArray();
            knot.Invalidate();
            foreach (LinkInfo info in infos) info?.Link.InvalidateRoute();
        }

        // the node moved or changed size: its links follow
        private protected override void OnBoundsChanged(Rect oldb, Rect newb)
        {
            base.OnBoundsChanged(oldb, newb);
            InvalidateConnectedLinks();
        }

        /// <summary>A copy has no links, spreading or bundles, and labels no link.</summary>
        protected override void CloneProtected(GraphObject c)
        {
            base.CloneProtected(c);
            Node copy = (Node)c;
            copy._LinksConnected = new List<Link>();
            copy._Knots = null;
            copy._LinkBundles = null;
            copy._LabeledLink = null;
        }

        /// <summary>Gets the links connected to this node that leave its tree; with no collapsible trees, all of them.</summary>
        public IEnumerable<Link> FindExternalTreeLinksConnected() => _LinksConnected.ToArray();

        /// <summary>Gets the links connected at the port whose PortId is pid (all links when pid is null).</summary>
        public IEnumerable<Link> FindLinksConnected(string pid)
        {
            if (pid == null) return _LinksConnected.ToArray();
            return _LinksConnected.Where(l => (l.FromNode == this && l.FromPortId == pid) || (l.ToNode == this && l.ToPortId == pid)).ToArray();
        }

        /// <summary>Gets the node that stands for this one on screen: itself, or its outermost collapsed containing group.</summary>
        public Node FindVisibleNode()
        {
            Node result = this;
            for (Group g = ContainingGroup; g != null; g = g.ContainingGroup)
            {
                if (!g.IsSubGraphExpanded) result = g;
            }
            return result;
        }

        #endregion
    }
}
