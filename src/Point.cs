namespace Northwoods.Go
{
    /// <summary>
    /// A point with X and Y coordinates; NaN coordinates mean "no point".
    /// </summary>
    public struct Point : IEquatable<Point>
    {
        #region fields
        internal static readonly Point _Origin = new Point(0, 0);
        #endregion

        /// <summary>Creates a point at the given coordinates.</summary>
        public Point(double x, double y) { X = x; Y = y; }

        #region properties
        /// <summary>The horizontal coordinate.</summary>
        public double X { get; set; }
        /// <summary>The vertical coordinate.</summary>
        public double Y { get; set; }
        #endregion

        #region methods
        /// <summary>Returns this point moved by dx and dy.</summary>
        public Point Offset(double dx, double dy) { return new Point(X + dx, Y + dy); }

        /// <summary>True if both coordinates are within a small tolerance of the other point's.</summary>
        public bool EqualsApprox(Point p) { return Util.NearlyEqual(X, p.X) && Util.NearlyEqual(Y, p.Y); }

        /// <summary>True if both coordinates are finite numbers.</summary>
        public bool IsReal() { return Util.IsFinite(X) && Util.IsFinite(Y); }

        /// <summary>
        /// The angle in degrees (0 up to 360, clockwise because Y grows downward) of the direction from this point to p.
        /// </summary>
        public double Direction(Point p)
        {
            double dx = p.X - X;
            double dy = p.Y - Y;
            if (dx == 0 && dy == 0) return 0;
            double a = Math.Atan2(dy, dx) * 180 / Math.PI;
            if (a < 0) a += 360;
            return a;
        }

        /// <summary>The point at the given spot of the rectangle: fraction of its size plus the spot's offset.</summary>
        public static Point SetSpot(Rect r, Spot spot)
        {
            return new Point(r.X + spot.X * r.Width + spot.OffsetX, r.Y + spot.Y * r.Height + spot.OffsetY);
        }

        /// <summary>True if the coordinates are equal (NaN equals NaN).</summary>
        public bool Equals(Point p) { return X.Equals(p.X) && Y.Equals(p.Y); }
        /// <inheritdoc />
        public override bool Equals(object obj) { return obj is Point p && Equals(p); }
        /// <inheritdoc />
        public override int GetHashCode() { return X.GetHashCode() * 31 + Y.GetHashCode(); }
        /// <inheritdoc />
        public override string ToString() { return "Point(" + X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")"; }

        /// <summary>True if the points differ.</summary>
        public static bool operator !=(Point a, Point b) { return !a.Equals(b); }
        /// <summary>True if the points are equal.</summary>
        public static bool operator ==(Point a, Point b) { return a.Equals(b); }
        #endregion
    }
}
