namespace Northwoods.Go
{
    /// <summary>
    /// A Link is a Part that joins a port of one node to a port of another by a route of points.
    /// Its panel type is the link panel: its first Shape without arrowheads draws the route, Shapes with
    /// ToArrow/FromArrow draw arrowheads, and every other element is a label placed along the route.
    /// </summary>
    public partial class Link : Part
    {
        #region fields

        internal LinkBundle _Bundle;
        internal List<Point> _SavedRoute;
        // how much longer each orthogonal end segment on a crowded side is than its neighbour's
        internal static double _EndSegmentStep = 8;
        // the distance between the middles of neighbouring links of a bundle
        internal static double _BundleSpacing = 16;
        // how many straight segments draw the curve of a bundled link
        internal const int _CurveSegments = 8;
        // the end segment length when neither the link nor its port gives one
        internal static double _DefaultEndSegmentLength = 10;

        private Node _FromNode = null;
        private Node _ToNode = null;
        private string _FromPortId = "";
        private string _ToPortId = "";
        internal List<Point> _Points = new List<Point>();
        private bool _ValidRoute = false;
        private bool _ComputingRoute = false;
        private bool _SuspendsRouting = false;
        private bool _Orthogonal = false;
        // removed from its diagram: no longer in its nodes' lists until it is routed again
        private bool _Detached = false;
        // sideways offset of the middle of this link's route within its bundle, relative to its own direction
        internal double _BundleOffset = 0;
        internal List<Node> _LabelNodes = new List<Node>();

        #endregion

        /// <summary>Makes a link; add a Shape for its path and optionally arrowhead Shapes and labels.</summary>
        public Link() : base(PanelLayoutLink.Instance) { }

        #region connection properties

        /// <summary>Gets or sets the node this link comes from.</summary>
        public Node FromNode
        {
            get { return _FromNode; }
            set
            {
                Node old = _FromNode;
                if (old != value)
                {
                    Disconnect();
                    _FromNode = value;
                    Connect();
                    RaiseChanged(nameof(FromNode), old, value);
                }
            }
        }

        /// <summary>Gets or sets the node this link goes to.</summary>
        public Node ToNode
        {
            get { return _ToNode; }
            set
            {
                Node old = _ToNode;
                if (old != value)
                {
                    Disconnect();
                    _ToNode = value;
                    Connect();
                    RaiseChanged(nameof(ToNode), old, value);
                }
            }
        }

        /// <summary>Gets or sets the PortId of the port of FromNode this link comes from; "" is the main port.</summary>
        public string FromPortId
        {
            get { return _FromPortId; }
            set
            {
                string old = _FromPortId;
                if (old != value)
                {
                    Disconnect();
                    _FromPortId = value ?? "";
                    Connect();
                    RaiseChanged(nameof(FromPortId), old, value);
                }
            }
        }

        /// <summary>Gets or sets the PortId of the port of ToNode this link goes to; "" is the main port.</summary>
        public string ToPortId
        {
            get { return _ToPortId; }
            set
            {
                string old = _ToPortId;
                if (old != value)
                {
                    Disconnect();
                    _ToPortId = value ?? "";
                    Connect();
                    RaiseChanged(nameof(ToPortId), old, value);
                }
            }
        }

        /// <summary>Gets the element of FromNode this link comes from.</summary>
        public GraphObject FromPort => _FromNode?.FindPort(_FromPortId);

        /// <summary>Gets the element of ToNode this link goes to.</summary>
        public GraphObject ToPort => _ToNode?.FindPort(_ToPortId);

        /// <summary>Gets the nodes that are labels of this link (see Node.LabeledLink).</summary>
        public IEnumerable<Node> LabelNodes => _LabelNodes;

        // leaves the current ends: their lists, spreading and bundle
        private void Disconnect()
        {
            InvalidateRoute();
            if (_Bundle != null)
            {
                LinkBundle bundle = _Bundle;
                _Bundle = null;
                bundle.Links.Remove(this);
                bundle.Invalidate();
            }
            _FromNode?.RemoveLinkConnected(this);
            _ToNode?.RemoveLinkConnected(this);
        }

        // joins the new ends: their lists, and a bundle when another link joins the same two ports
        private void Connect()
        {
            _Detached = false;
            _FromNode?.AddLinkConnected(this);
            _ToNode?.AddLinkConnected(this);
            _BundleOffset = 0;
            InvalidateRoute();
            if (_FromNode == null || _ToNode == null || _FromNode == _ToNode) return;
            LinkBundle bundle = _FromNode.FindBundle(_FromPortId, _ToNode, _ToPortId);
            if (bundle == null)
            {
                Link other = _FromNode.LinksConnected.FirstOrDefault(l => l != this && l._Bundle == null &&
                    ((l._FromNode == _FromNode && l._FromPortId == _FromPortId && l._ToNode == _ToNode && l._ToPortId == _ToPortId) ||
                     (l._FromNode == _ToNode && l._FromPortId == _ToPortId && l._ToNode == _FromNode && l._ToPortId == _FromPortId)));
                if (other == null) return;
                bundle = new LinkBundle(_FromNode, _FromPortId, _ToNode, _ToPortId);
                bundle.Links.Add(other);
                other._Bundle = bundle;
                _FromNode.AddBundle(bundle);
                _ToNode.AddBundle(bundle);
            }
            bundle.Links.Add(this);
            _Bundle = bundle;
            bundle.Invalidate();
        }

        // leaving the diagram: the nodes and bundle forget this link, which still names its nodes
        internal override void DeleteCascade()
        {
            base.DeleteCascade();
            Disconnect();
            _Detached = true;
        }

        /// <summary>Moves the link with its route and label nodes, without routing it again.</summary>
        public override void Move(Point newpos, bool useLocation = false)
        {
            Point oldpos = useLocation ? Location : Position;
            if (oldpos.IsReal() && newpos.IsReal())
            {
                double dx = newpos.X - oldpos.X, dy = newpos.Y - oldpos.Y;
                if (dx == 0 && dy == 0) return;
                for (int i = 0; i < _Points.Count; i++) _Points[i] = _Points[i].Offset(dx, dy);
                foreach (Node label in _LabelNodes)
                {
                    if (label.Position.IsReal()) label.Move(label.Position.Offset(dx, dy));
                }
            }
            base.Move(newpos, useLocation);
        }

        /// <summary>A copy is connected to no node; it keeps a copy of the route.</summary>
        protected override void CloneProtected(GraphObject c)
        {
            base.CloneProtected(c);
            Link copy = (Link)c;
            copy._FromNode = null;
            copy._ToNode = null;
            copy._Bundle = null;
            copy._SavedRoute = null;
            copy._Points = new List<Point>(_Points);
            copy._LabelNodes = new List<Node>();
            copy._Detached = false;
        }

        #endregion

        #region routing properties

        /// <summary>Gets or sets whether the route has only horizontal and vertical segments.</summary>
        public bool Orthogonal
        {
            get { return _Orthogonal; }
            set
            {
                bool old = _Orthogonal;
                if (old != value)
                {
                    _Orthogonal = value;
                    RaiseChanged(nameof(Orthogonal), old, value);
                    InvalidateRoute();
                }
            }
        }

        /// <summary>Gets whether the route is orthogonal (see Orthogonal).</summary>
        public bool IsOrthogonal => _Orthogonal;

        /// <summary>Gets or sets whether InvalidateRoute is ignored, so the route stays as it is.</summary>
        public bool SuspendsRouting
        {
            get { return _SuspendsRouting; }
            set
            {
                bool old = _SuspendsRouting;
                if (old != value)
                {
                    _SuspendsRouting = value;
                    RaiseChanged(nameof(SuspendsRouting), old, value);
                }
            }
        }

        /// <summary>Gets whether the route (Points) is up to date with the link's ports.</summary>
        public bool ValidRoute => _ValidRoute;

        /// <summary>Gets the route in document coordinates, from the FromPort to the ToPort.</summary>
        public IEnumerable<Point> Points => _Points;

        #endregion

        #region routing

        /// <summary>Marks the route as out of date, so the next diagram update computes it again.</summary>
        public void InvalidateRoute()
        {
            if (_SuspendsRouting || _ComputingRoute) return;
            _ValidRoute = false;
            // the links sharing a side of either port with this one are spread again
            Node fn = _FromNode?.FindVisibleNode();
            fn?.InvalidatePortInfo(fn == _FromNode ? FromPort : fn.Port);
            Node tn = _ToNode?.FindVisibleNode();
            tn?.InvalidatePortInfo(tn == _ToNode ? ToPort : tn.Port);
            InvalidateMeasure(true);
        }

        // computes Points if the route is invalid
        internal void UpdateRoute()
        {
            if (_ValidRoute) return;
            if (_Detached) Connect();
            _ComputingRoute = true;
            try
            {
                _Bundle?.Validate();
                List<Point> pts = ComputePoints();
                if (pts != null)
                {
                    _Points = pts;
                    _ValidRoute = true;
                }
            }
            finally
            {
                _ComputingRoute = false;
            }
            if (_ValidRoute && _Points.Count > 1)
            {
                Point mid = GetMidPoint(out _);
                foreach (Node label in _LabelNodes) label.Location = mid;
            }
        }

        private struct End
        {
            public bool Known;
            public Point P;
            public double Dir;  // the direction, in degrees, of the end segment away from the port (NaN: toward the other end)
            public double Len;  // the end segment length
        }

        // the route, or null when an end has no real bounds yet
        private List<Point> ComputePoints()
        {
            Node fromnode = _FromNode?.FindVisibleNode();
            Node tonode = _ToNode?.FindVisibleNode();
            if (fromnode == null || tonode == null) return new List<Point>();
            GraphObject fromport = fromnode == _FromNode ? FromPort : fromnode.Port;
            GraphObject toport = tonode == _ToNode ? ToPort : tonode.Port;
            Rect fr = fromport.GetDocumentBounds();
            Rect tr = toport.GetDocumentBounds();
            if (!fr.IsReal() || !tr.IsReal()) return null;
            if (fromport == toport) return ComputeLoop(fr);

            bool ortho = IsOrthogonal;
            End f = ComputeKnownEnd(true, fromnode, fromport, ComputeSpot(true, fromport), fr, ortho);
            End t = ComputeKnownEnd(false, tonode, toport, ComputeSpot(false, toport), tr, ortho);
            Point fromother = t.Known ? t.P : tr.Center;
            Point toother = f.Known ? f.P : fr.Center;

            // a bundled link curves sideways through a point beside the middle
            Point mid = default(Point);
            bool bent = !ortho && _BundleOffset != 0;
            if (bent)
            {
                Point a = toother, b = fromother;
                double len = Distance(a, b);
                if (len > 0)
                {
                    mid = new Point((a.X + b.X) / 2 - (b.Y - a.Y) / len * _BundleOffset, (a.Y + b.Y) / 2 + (b.X - a.X) / len * _BundleOffset);
                    fromother = mid;
                    toother = mid;
                }
                else bent = false;
            }
            if (!f.Known) f = ComputeDefaultEnd(true, fromnode, fromport, fr, fromother, ortho, tr.Center);
            if (!t.Known) t = ComputeDefaultEnd(false, tonode, toport, tr, toother, ortho, fr.Center);
            if (double.IsNaN(f.Dir)) f.Dir = SnapDirection(f.P.Direction(t.P), ortho);
            if (double.IsNaN(t.Dir)) t.Dir = SnapDirection(t.P.Direction(f.P), ortho);

            Point fa = Along(f.P, f.Dir, f.Len);
            Point tb = Along(t.P, t.Dir, t.Len);
            var pts = new List<Point> { f.P, fa };
            if (!ortho)
            {
                // a bundled link curves through mid: a quadratic Bezier from fa to tb, in short segments
                if (bent)
                {
                    Point q = new Point(2 * mid.X - (fa.X + tb.X) / 2, 2 * mid.Y - (fa.Y + tb.Y) / 2);
                    for (int i = 1; i < _CurveSegments; i++)
                    {
                        double u = (double)i / _CurveSegments, v = 1 - u;
                        pts.Add(new Point(v * v * fa.X + 2 * u * v * q.X + u * u * tb.X, v * v * fa.Y + 2 * u * v * q.Y + u * u * tb.Y));
                    }
                }
            }
            else
            {
                bool fh = IsHorizontal(f.Dir);
                bool th = IsHorizontal(t.Dir);
                if (fh && th)
                {
                    double mx = (fa.X + tb.X) / 2;
                    pts.Add(new Point(mx, fa.Y));
                    pts.Add(new Point(mx, tb.Y));
                }
                else if (!fh && !th)
                {
                    double my = (fa.Y + tb.Y) / 2;
                    pts.Add(new Point(fa.X, my));
                    pts.Add(new Point(tb.X, my));
                }
                else if (fh) pts.Add(new Point(tb.X, fa.Y));
                else pts.Add(new Point(fa.X, tb.Y));
            }
            pts.Add(tb);
            pts.Add(t.P);
            // drop repeated points, keeping both ends
            var route = new List<Point> { pts[0] };
            for (int i = 1; i < pts.Count - 1; i++)
            {
                if (!pts[i].EqualsApprox(route[route.Count - 1]) && !pts[i].EqualsApprox(t.P)) route.Add(pts[i]);
            }
            route.Add(t.P);
            return route;
        }

        // a link from a port to itself loops out over its top-right corner
        private List<Point> ComputeLoop(Rect r)
        {
            double len = ComputeEndSegmentLength(null, null, Spot.None, true);
            Point c = r.Center;
            return new List<Point>
            {
                new Point(c.X, r.Top), new Point(c.X, r.Top - len), new Point(r.Right + len, r.Top - len),
                new Point(r.Right + len, c.Y), new Point(r.Right, c.Y)
            };
        }

        // the end at a side spot or a fixed spot; not Known for a default spot
        private End ComputeKnownEnd(bool from, Node node, GraphObject port, Spot spot, Rect r, bool ortho)
        {
            End e = default(End);
            if (spot.IsSide())
            {
                LinkInfo info = node.GetKnot(port).FindLinkInfo(this);
                if (info != null)
                {
                    e.Known = true;
                    e.P = info.LinkPoint;
                    e.Dir = info.Side == 1 ? 270 : info.Side == 2 ? 180 : info.Side == 8 ? 90 : 0;
                    e.Len = info.EndSegmentLength;
                }
            }
            else if (spot.IsSpot())
            {
                e.Known = true;
                e.P = port.GetDocumentPoint(spot);
                double dx = spot.X - 0.5, dy = spot.Y - 0.5;
                if (dx == 0 && dy == 0)
                {
                    e.Dir = double.NaN;  // from the center: toward the other end, with no end segment unless orthogonal
                    e.Len = ortho ? ComputeEndSegmentLength(node, port, spot, from) : 0;
                }
                else
                {
                    e.Dir = SnapDirection(Math.Atan2(dy * r.Height, dx * r.Width) * 180 / Math.PI, ortho);
                    e.Len = ComputeEndSegmentLength(node, port, spot, from);
                }
            }
            return e;
        }

        // the end at a default spot: where the line toward other leaves the port's bounds,
        // or for an orthogonal link, the middle of the side facing the other end
        private End ComputeDefaultEnd(bool from, Node node, GraphObject port, Rect r, Point other, bool ortho, Point othercenter)
        {
            End e = default(End);
            Point c = r.Center;
            if (!ortho)
            {
                e.P = IntersectRectFromCenter(r, other);
                e.Dir = 0;
                e.Len = 0;
                return e;
            }
            double dx = other.X - c.X, dy = other.Y - c.Y;
            // a bundled orthogonal link is shifted along its side instead of bending
            double ox = 0, oy = 0;
            if (_BundleOffset != 0)
            {
                double bx = othercenter.X - c.X, by = othercenter.Y - c.Y;
                double blen = Distance(c, othercenter);
                if (blen > 0)
                {
                    double sign = from ? 1 : -1;
                    ox = -by / blen * _BundleOffset * sign;
                    oy = bx / blen * _BundleOffset * sign;
                }
            }
            if (Math.Abs(dx) * r.Height >= Math.Abs(dy) * r.Width)
            {
                e.P = new Point(dx >= 0 ? r.Right : r.Left, c.Y + Clamp(oy, r.Height / 2));
                e.Dir = dx >= 0 ? 0 : 180;
            }
            else
            {
                e.P = new Point(c.X + Clamp(ox, r.Width / 2), dy >= 0 ? r.Bottom : r.Top);
                e.Dir = dy >= 0 ? 90 : 270;
            }
            e.Len = ComputeEndSegmentLength(node, port, Spot.None, from);
            return e;
        }

        private static double Clamp(double v, double limit) => Math.Max(-limit, Math.Min(limit, v));

        private static bool IsHorizontal(double dir) => Math.Abs(Math.Cos(dir * Math.PI / 180)) > 0.5;

        // for an orthogonal link, the nearest of 0, 90, 180 and 270 degrees
        private static double SnapDirection(double dir, bool ortho)
        {
            if (!ortho) return dir;
            double a = Math.Round(dir / 90) * 90;
            return a >= 360 ? a - 360 : (a < 0 ? a + 360 : a);
        }

        private static Point Along(Point p, double dir, double len)
        {
            if (len == 0) return p;
            double rad = dir * Math.PI / 180;
            double x = p.X + Math.Cos(rad) * len, y = p.Y + Math.Sin(rad) * len;
            // keep exact right angles
            if (Math.Abs(Math.Cos(rad)) < 1e-9) x = p.X;
            if (Math.Abs(Math.Sin(rad)) < 1e-9) y = p.Y;
            return new Point(x, y);
        }

        // the point where the line from the center of r toward p crosses the edge of r
        private static Point IntersectRectFromCenter(Rect r, Point p)
        {
            Point c = r.Center;
            double dx = p.X - c.X, dy = p.Y - c.Y;
            if (dx == 0 && dy == 0) return c;
            double tx = dx != 0 ? (r.Width / 2) / Math.Abs(dx) : double.PositiveInfinity;
            double ty = dy != 0 ? (r.Height / 2) / Math.Abs(dy) : double.PositiveInfinity;
            double t = Math.Min(tx, ty);
            return new Point(c.X + dx * t, c.Y + dy * t);
        }

        /// <summary>Gets the spot at which this link meets port: the link's own FromSpot/ToSpot, else the port's.</summary>
        public Spot ComputeSpot(bool from, GraphObject port)
        {
            Spot spot = from ? FromSpot : ToSpot;
            if (spot == Spot.Default && port != null) spot = from ? port.FromSpot : port.ToSpot;
            return spot;
        }

        /// <summary>Gets the point at the other end toward which this link heads: a fixed spot's point on otherport, else its center.</summary>
        public Point ComputeOtherPoint(Node othernode, GraphObject otherport)
        {
            bool from = otherport == FromPort || (othernode != null && othernode == _FromNode?.FindVisibleNode());
            Spot spot = ComputeSpot(from, otherport);
            if (spot.IsSpot()) return otherport.GetDocumentPoint(spot);
            return otherport.GetDocumentBounds().Center;
        }

        /// <summary>Gets the length of the end segment at port: the link's own setting, else the port's, else a default.</summary>
        public double ComputeEndSegmentLength(Node node, GraphObject port, Spot spot, bool from)
        {
            double len = from ? FromEndSegmentLength : ToEndSegmentLength;
            if (double.IsNaN(len) && port != null) len = from ? port.FromEndSegmentLength : port.ToEndSegmentLength;
            if (double.IsNaN(len)) len = _DefaultEndSegmentLength;
            return len;
        }

        // how far the drawn path stops short of an end: the link's own setting, else the port's, else 0
        internal double ComputeShortLength(bool from)
        {
            double len = from ? FromShortLength : ToShortLength;
            if (double.IsNaN(len))
            {
                GraphObject port = from ? FromPort : ToPort;
                if (port != null) len = from ? port.FromShortLength : port.ToShortLength;
            }
            return double.IsNaN(len) ? 0 : len;
        }

        /// <summary>Gets the width of the link's path stroke.</summary>
        public double ComputeThickness()
        {
            Shape path = FindPath();
            return path != null ? Math.Max(path.StrokeWidth, 0) : 1;
        }

        // the Shape drawing the route: the first Shape without an arrowhead
        internal Shape FindPath()
        {
            foreach (GraphObject elt in _Elements)
            {
                if (elt is Shape s && s.ToArrow == "None" && s.FromArrow == "None") return s;
            }
            return null;
        }

        // the point halfway along the route, and the direction of its segment
        internal Point GetMidPoint(out double angle)
        {
            double total = 0;
            for (int i = 0; i + 1 < _Points.Count; i++) total += Distance(_Points[i], _Points[i + 1]);
            return GetPointAlong(total / 2, out angle);
        }

        // the point at distance d along the route, and the direction of its segment
        private Point GetPointAlong(double d, out double angle)
        {
            angle = 0;
            if (_Points.Count == 0) return Point._Origin;
            for (int i = 0; i + 1 < _Points.Count; i++)
            {
                double len = Distance(_Points[i], _Points[i + 1]);
                if (len == 0) continue;
                angle = _Points[i].Direction(_Points[i + 1]);
                if (d <= len || i + 2 == _Points.Count) return Lerp(_Points[i], _Points[i + 1], Math.Min(d / len, 1));
                d -= len;
            }
            return _Points[0];
        }

        // the document point of a label element: at SegmentIndex/SegmentFraction (or the middle), plus SegmentOffset turned with the segment
        internal Point GetLabelPoint(GraphObject elt)
        {
            int n = _Points.Count;
            if (n == 0) return Point._Origin;
            double angle;
            Point p;
            double idx = elt.SegmentIndex;
            if (double.IsNegativeInfinity(idx) || n == 1)
            {
                p = GetMidPoint(out angle);
            }
            else
            {
                int i = (int)Math.Floor(idx);
                if (i < 0) i += n - 1;
                i = Math.Max(0, Math.Min(n - 2, i));
                Point a = _Points[i], b = _Points[i + 1];
                angle = a.Direction(b);
                p = Lerp(a, b, elt.SegmentFraction);
            }
            Point off = elt.SegmentOffset;
            if (off.X != 0 || off.Y != 0)
            {
                double rad = angle * Math.PI / 180;
                p = p.Offset(off.X * Math.Cos(rad) - off.Y * Math.Sin(rad), off.X * Math.Sin(rad) + off.Y * Math.Cos(rad));
            }
            return p;
        }

        internal static double Distance(Point a, Point b) => Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));

        internal static Point Lerp(Point a, Point b, double f) => new Point(a.X + (b.X - a.X) * f, a.Y + (b.Y - a.Y) * f);

        /// <summary>
        /// Spreads the middles of a bundle's links apart: each gets a sideways offset, the bundle centered
        /// on the straight route; links running the other way get the opposite sign, so all lie side by side.
        /// </summary>
        internal void ArrangeBundledLinks(List<Link> links, bool smooth)
        {
            int n = links.Count;
            for (int i = 0; i < n; i++)
            {
                Link link = links[i];
                double offset = (i - (n - 1) / 2.0) * _BundleSpacing;
                if (link._FromNode != links[0]._FromNode) offset = -offset;
                if (link._BundleOffset != offset)
                {
                    link._BundleOffset = offset;
                    link.InvalidateRoute();
                }
            }
        }

        // whether some segment of the route crosses a visible node other than the link's ends and their groups
        internal bool CrossesOverNode()
        {
            Diagram diagram = Diagram;
            if (diagram == null || _Points.Count < 2) return false;
            foreach (Node node in diagram.Nodes)
            {
                if (node == _FromNode || node == _ToNode || node.IsLinkLabel || !node.IsVisible()) continue;
                if (node is Group g && ((_FromNode != null && _FromNode.IsMemberOf(g)) || (_ToNode != null && _ToNode.IsMemberOf(g)))) continue;
                Rect r = node.ActualBounds;
                if (!r.IsReal()) continue;
                for (int i = 0; i + 1 < _Points.Count; i++)
                {
                    if (SegmentCrossesRect(_Points[i], _Points[i + 1], r)) return true;
                }
            }
            return false;
        }

        // clips the segment a-b to r (Liang-Barsky)
        private static bool SegmentCrossesRect(Point a, Point b, Rect r)
        {
            double t0 = 0, t1 = 1;
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double[] p = { -dx, dx, -dy, dy };
            double[] q = { a.X - r.Left, r.Right - a.X, a.Y - r.Top, r.Bottom - a.Y };
            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0)
                {
                    if (q[i] < 0) return false;
                }
                else
                {
                    double t = q[i] / p[i];
                    if (p[i] < 0) { if (t > t1) return false; if (t > t0) t0 = t; }
                    else { if (t < t0) return false; if (t < t1) t1 = t; }
                }
            }
            return t0 <= t1;
        }

        // puts back the route saved before an animation
        internal void RestoreSavedRoute()
        {
            List<Point> saved = _SavedRoute;
            if (saved == null) return;
            _SavedRoute = null;
            _Points = new List<Point>(saved);
            _ValidRoute = true;
            InvalidateMeasure(true);
        }

        #endregion
    }
}
