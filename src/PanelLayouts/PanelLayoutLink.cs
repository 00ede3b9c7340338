namespace Northwoods.Go.PanelLayouts
{
    /// <summary>
    /// The layout of a <see cref="Link"/>: it routes the link, gives the path Shape the route and each
    /// arrowhead Shape its triangle (points in document coordinates, which become the Shapes' own
    /// coordinates), and centers every other element on its point along the route. The panel covers them
    /// all, and the link's Position is set to the top-left of that cover, so nothing is drawn out of place.
    /// </summary>
    public sealed partial class PanelLayoutLink : PanelLayout
    {
        /// <summary>The one instance of the link panel layout.</summary>
        public static readonly PanelLayoutLink Instance = new PanelLayoutLink();

        // the size of the "Standard" arrowhead: its length along the end segment and its width across it
        private const double _ArrowLength = 8;
        private const double _ArrowWidth = 6;

        private PanelLayoutLink() { }

        /// <summary>Routes the link, measures its elements, and writes their cover, in document coordinates, into union.</summary>
        public override void Measure(Panel panel, double width, double height, IList<GraphObject> children, ref Rect union, double minw, double minh)
        {
            if (!(panel is Link link))
            {
                base.Measure(panel, width, height, children, ref union, minw, minh);
                return;
            }
            link.UpdateRoute();
            List<Point> pts = link._Points;
            Shape path = link.FindPath();
            Rect cover = Rect.NoRect;
            foreach (GraphObject elt in children)
            {
                if (!elt.Visible) continue;
                if (elt is Shape shape && IsRouteShape(shape, path))
                {
                    shape._Path = shape == path ? ShortenRoute(pts, link.ComputeShortLength(true), link.ComputeShortLength(false)) : MakeArrowhead(pts, shape.ToArrow != "None");
                    shape._PathClosed = shape != path;
                    // an arrowhead without a fill of its own is filled with its stroke
                    if (shape != path && shape.Fill == null) shape.Fill = shape.Stroke;
                    elt.Measure(double.PositiveInfinity, double.PositiveInfinity);
                    if (shape._Path.Count > 0) cover = cover.Union(elt.MeasuredBounds);
                }
                else
                {
                    elt.Measure(double.PositiveInfinity, double.PositiveInfinity);
                    cover = cover.Union(LabelRect(link, elt));
                }
            }
            if (!cover.IsReal()) cover = new Rect(0, 0, 0, 0);
            union = cover;
            if (pts.Count > 0 && link.Position != cover.Position) link.Position = cover.Position;
        }

        /// <summary>Places the path and arrowheads where their points are, and each label at its point along the route.</summary>
        public override void Arrange(Panel panel, IList<GraphObject> children, Rect union)
        {
            if (!(panel is Link link))
            {
                base.Arrange(panel, children, union);
                return;
            }
            Shape path = link.FindPath();
            foreach (GraphObject elt in children)
            {
                if (!elt.Visible) continue;
                Rect r = elt is Shape shape && IsRouteShape(shape, path) ? elt.MeasuredBounds : LabelRect(link, elt);
                elt.Arrange(r.X - union.X, r.Y - union.Y, r.Width, r.Height);
            }
        }

        private static bool IsRouteShape(Shape shape, Shape path) => shape == path || shape.ToArrow != "None" || shape.FromArrow != "None";

        // the document rect of a label: its measured size centered on its point along the route
        private static Rect LabelRect(Link link, GraphObject elt)
        {
            Point p = link.GetLabelPoint(elt);
            Rect mb = elt.MeasuredBounds;
            return new Rect(p.X - mb.Width / 2, p.Y - mb.Height / 2, mb.Width, mb.Height);
        }

        // the route with its first and last segments cut short by the short lengths
        private static List<Point> ShortenRoute(List<Point> pts, double fromshort, double toshort)
        {
            var list = new List<Point>(pts);
            int n = list.Count;
            if (n < 2) return list;
            if (fromshort > 0) list[0] = MoveToward(list[0], list[1], fromshort);
            if (toshort > 0) list[n - 1] = MoveToward(list[n - 1], list[n - 2], toshort);
            return list;
        }

        // a moved toward b by d, but not past b
        private static Point MoveToward(Point a, Point b, double d)
        {
            double len = Link.Distance(a, b);
            if (len == 0) return a;
            return Link.Lerp(a, b, Math.Min(d / len, 1));
        }

        // the closed triangle of an arrowhead whose tip is at the end (or at the start) of the route,
        // pointing along the last (or first) segment of non-zero length
        private static List<Point> MakeArrowhead(List<Point> pts, bool atend)
        {
            int n = pts.Count;
            var tri = new List<Point>();
            if (n < 2) return tri;
            Point tip = atend ? pts[n - 1] : pts[0];
            Point prev = tip;
            for (int i = 1; i < n && prev.EqualsApprox(tip); i++) prev = atend ? pts[n - 1 - i] : pts[i];
            double dx = tip.X - prev.X, dy = tip.Y - prev.Y;
            double len = Link.Distance(prev, tip);
            if (len == 0) return tri;
            dx /= len;
            dy /= len;
            double bx = tip.X - dx * _ArrowLength, by = tip.Y - dy * _ArrowLength;
            double hw = _ArrowWidth / 2;
            tri.Add(tip);
            tri.Add(new Point(bx - dy * hw, by + dx * hw));
            tri.Add(new Point(bx + dy * hw, by - dx * hw));
            return tri;
        }
    }
}
