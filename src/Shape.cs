namespace Northwoods.Go
{
    /// <summary>
    /// A GraphObject that draws an outline named by <see cref="Figure"/>, filled with <see cref="Fill"/> and
    /// outlined with <see cref="Stroke"/>; or, for links, a polyline or polygon of points.
    /// </summary>
    public partial class Shape : GraphObject
    {
        #region fields
        private string _Figure = "Rectangle";
        private Brush _Fill;
        private Brush _Stroke = new Brush("black");
        private double _StrokeWidth = 1;
        private float[] _StrokeDashArray;
        private float _StrokeDashOffset;
        // Points in local coordinates; when set the shape is this open polyline (or closed polygon) instead of its figure.
        internal List<Point> _Path;
        internal bool _PathClosed;
        // how far the corners of a RoundedRectangle are rounded
        private const double _CornerRadius = 5;
        // the distance of Bezier control points that makes a quarter circle
        private const double _Kappa = 0.5522847498;
        #endregion

        /// <summary>Creates a rectangle Shape.</summary>
        public Shape() { }

        /// <summary>Creates a Shape with the named figure.</summary>
        public Shape(string figure) { _Figure = figure; }

        #region properties
        /// <summary>The name of the outline: "Rectangle" (the default), "RoundedRectangle" or "Ellipse".</summary>
        public string Figure
        {
            get { return _Figure; }
            set
            {
                var old = _Figure;
                if (old != value)
                {
                    if (value != "Rectangle" && value != "RoundedRectangle" && value != "Ellipse") Trace.Error("Unknown Shape figure: " + value);
                    _Figure = value;
                    RaiseChanged("Figure", old, value);
                    InvalidateDraw();
                }
            }
        }

        /// <summary>Gets or sets the brush that fills the outline, or null for none (the default).</summary>
        public Brush Fill
        {
            get { return _Fill; }
            set
            {
                var old = _Fill;
                if (old != value)
                {
                    _Fill = value;
                    RaiseChanged("Fill", old, value);
                    InvalidateDraw();
                }
            }
        }

        /// <summary>Gets or sets the brush of the outline, or null for none; black by default.</summary>
        public Brush Stroke
        {
            get { return _Stroke; }
            set
            {
                var old = _Stroke;
                if (old != value)
                {
                    _Stroke = value;
                    RaiseChanged("Stroke", old, value);
                    // the stroke's width counts in the measured bounds only while there is a stroke
                    if ((old == null) != (value == null)) InvalidateMeasure(false); else InvalidateDraw();
                }
            }
        }

        /// <summary>Gets or sets the width of the outline (1 by default).</summary>
        public double StrokeWidth
        {
            get { return _StrokeWidth; }
            set
            {
                var old = _StrokeWidth;
                if (old != value)
                {
                    if (value < 0 || !Util.IsFinite(value)) Trace.RangeError(value, ">= 0", typeof(Shape), "StrokeWidth");
                    _StrokeWidth = value;
                    RaiseChanged("StrokeWidth", old, value);
                    InvalidateMeasure(false);
                }
            }
        }

        /// <summary>Gets or sets the lengths of dashes and gaps of the outline, or null for a solid line.</summary>
        public float[] StrokeDashArray
        {
            get { return _StrokeDashArray; }
            set
            {
                var old = _StrokeDashArray;
                if (old != value)
                {
                    // a pattern that sums to zero draws nothing: it is a solid line
                    if (value != null && value.Sum() == 0) value = null;
                    _StrokeDashArray = value;
                    RaiseChanged("StrokeDashArray", old, value);
                    InvalidateDraw();
                }
            }
        }

        /// <summary>Gets or sets how far into the dash pattern the outline starts.</summary>
        public float StrokeDashOffset
        {
            get { return _StrokeDashOffset; }
            set
            {
                var old = _StrokeDashOffset;
                if (old != value)
                {
                    _StrokeDashOffset = value;
                    RaiseChanged("StrokeDashOffset", old, value);
                    InvalidateDraw();
                }
            }
        }
        #endregion

        #region measure, draw, contains
        // half the stroke reaches outside the outline
        private double _StrokeOutset => _Stroke != null ? _StrokeWidth / 2 : 0;

        private protected override void MeasureProtected(double width, double height, double minw = 0, double minh = 0)
        {
            double sw2 = _StrokeOutset;
            if (_Path != null && _Path.Count > 0)
            {
                var p0 = _Path[0];
                var b = new Rect(p0.X, p0.Y, 0, 0);
                foreach (var p in _Path) b = b.Union(p);
                _NaturalBounds = b;
                _MeasureRect(b.X - sw2, b.Y - sw2, b.Width + 2 * sw2, b.Height + 2 * sw2);
                return;
            }
            // a figure with no size of its own is 100 by 100; stretching fills the room less the stroke
            var sz = _ComputeSize(width - 2 * sw2, height - 2 * sw2, Math.Max(minw - 2 * sw2, 0), Math.Max(minh - 2 * sw2, 0), 100, 100);
            _NaturalBounds = new Rect(0, 0, sz.Width, sz.Height);
            _MeasureRect(-sw2, -sw2, sz.Width + 2 * sw2, sz.Height + 2 * sw2);
        }

        internal override void DrawProtected(IDrawingContext context, Diagram diagram)
        {
            var nb = NaturalBounds;
            bool closed = _MakePath(context, nb);
            if (_Fill != null && closed)
            {
                _SetBrush(context, _Fill, nb, true);
                context.Fill();
            }
            if (_Stroke != null && _StrokeWidth > 0) _StrokePath(context, _Stroke, nb, _StrokeWidth, _StrokeDashArray, _StrokeDashOffset);
        }

        // Builds the outline as the context's current path; returns whether it is closed.
        private bool _MakePath(IDrawingContext ctx, Rect b)
        {
            ctx.BeginPath();
            if (_Path != null)
            {
                if (_Path.Count == 0) return false;
                ctx.MoveTo(_Path[0].X, _Path[0].Y);
                for (int i = 1; i < _Path.Count; i++) ctx.LineTo(_Path[i].X, _Path[i].Y);
                if (_PathClosed) ctx.ClosePath();
                return _PathClosed;
            }
            double x = b.X, y = b.Y, w = b.Width, h = b.Height;
            switch (_Figure)
            {
                case "Ellipse":
                {
                    double rx = w / 2, ry = h / 2, cx = x + rx, cy = y + ry;
                    double kx = rx * _Kappa, ky = ry * _Kappa;
                    ctx.MoveTo(cx + rx, cy);
                    ctx.BezierCurveTo(cx + rx, cy + ky, cx + kx, cy + ry, cx, cy + ry);
                    ctx.BezierCurveTo(cx - kx, cy + ry, cx - rx, cy + ky, cx - rx, cy);
                    ctx.BezierCurveTo(cx - rx, cy - ky, cx - kx, cy - ry, cx, cy - ry);
                    ctx.BezierCurveTo(cx + kx, cy - ry, cx + rx, cy - ky, cx + rx, cy);
                    break;
                }
                case "RoundedRectangle":
                {
                    double r = Math.Min(_CornerRadius, Math.Min(w, h) / 2);
                    double k = r * (1 - _Kappa);
                    ctx.MoveTo(x + r, y);
                    ctx.LineTo(x + w - r, y);
                    ctx.BezierCurveTo(x + w - k, y, x + w, y + k, x + w, y + r);
                    ctx.LineTo(x + w, y + h - r);
                    ctx.BezierCurveTo(x + w, y + h - k, x + w - k, y + h, x + w - r, y + h);
                    ctx.LineTo(x + r, y + h);
                    ctx.BezierCurveTo(x + k, y + h, x, y + h - k, x, y + h - r);
                    ctx.LineTo(x, y + r);
                    ctx.BezierCurveTo(x, y + k, x + k, y, x + r, y);
                    break;
                }
                default:
                    ctx.MoveTo(x, y);
                    ctx.LineTo(x + w, y);
                    ctx.LineTo(x + w, y + h);
                    ctx.LineTo(x, y + h);
                    break;
            }
            ctx.ClosePath();
            return true;
        }

        private protected override bool ContainsProtected(Point p)
        {
            double sw2 = _StrokeOutset;
            if (_Path != null)
            {
                // within half the stroke (and a pixel) of a segment, or inside a closed polygon
                double tol = sw2 + 1;
                int n = _Path.Count;
                int segs = _PathClosed ? n : n - 1;
                for (int i = 0; i < segs; i++)
                {
                    if (_DistanceToSegment(p, _Path[i], _Path[(i + 1) % n]) <= tol) return true;
                }
                return _PathClosed && _Fill != null && _InsidePolygon(p);
            }
            var nb = NaturalBounds;
            if (_Figure == "Ellipse")
            {
                double rx = nb.Width / 2 + sw2, ry = nb.Height / 2 + sw2;
                if (rx <= 0 || ry <= 0) return false;
                double dx = (p.X - (nb.X + nb.Width / 2)) / rx, dy = (p.Y - (nb.Y + nb.Height / 2)) / ry;
                return dx * dx + dy * dy <= 1;
            }
            return Rect.Contains(nb.X - sw2, nb.Y - sw2, nb.Width + 2 * sw2, nb.Height + 2 * sw2, p.X, p.Y);
        }

        private static double _DistanceToSegment(Point p, Point a, Point b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double len2 = dx * dx + dy * dy;
            double t = len2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len2));
            double qx = a.X + t * dx - p.X, qy = a.Y + t * dy - p.Y;
            return Math.Sqrt(qx * qx + qy * qy);
        }

        private bool _InsidePolygon(Point p)
        {
            bool inside = false;
            int n = _Path.Count;
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                var a = _Path[i];
                var b = _Path[j];
                if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X) inside = !inside;
            }
            return inside;
        }
        #endregion

        protected override void CloneProtected(GraphObject c)
        {
            base.CloneProtected(c);
            var copy = (Shape)c;
            if (_Path != null) copy._Path = new List<Point>(_Path);
        }
    }
}
