namespace Northwoods.Go
{
    /// <summary>
    /// A rectangle with a top-left corner and a size; NaN coordinates mean "no rectangle".
    /// </summary>
    public struct Rect : IEquatable<Rect>
    {
        #region fields
        /// <summary>A rectangle that is not real: NaN position and zero size.</summary>
        public static readonly Rect NoRect = new Rect(double.NaN, double.NaN, 0, 0);
        #endregion

        /// <summary>Creates a rectangle.</summary>
        public Rect(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }

        #region properties
        /// <summary>The left coordinate.</summary>
        public double X { get; set; }
        /// <summary>The top coordinate.</summary>
        public double Y { get; set; }
        /// <summary>The width.</summary>
        public double Width { get; set; }
        /// <summary>The height.</summary>
        public double Height { get; set; }
        /// <summary>Same as X.</summary>
        public double Left { get { return X; } }
        /// <summary>Same as Y.</summary>
        public double Top { get { return Y; } }
        /// <summary>X plus Width.</summary>
        public double Right { get { return X + Width; } }
        /// <summary>Y plus Height.</summary>
        public double Bottom { get { return Y + Height; } }
        /// <summary>The top-left point.</summary>
        public Point Position { get { return new Point(X, Y); } }
        /// <summary>The width and height.</summary>
        public Size Size { get { return new Size(Width, Height); } }
        /// <summary>The center point.</summary>
        public Point Center { get { return new Point(X + Width / 2, Y + Height / 2); } }
        #endregion

        #region methods
        /// <summary>True if the position and size are all finite numbers.</summary>
        public bool IsReal() { return Util.IsFinite(X) && Util.IsFinite(Y) && Util.IsFinite(Width) && Util.IsFinite(Height); }

        /// <summary>Returns this rectangle grown by w on the left and right and by h on the top and bottom (negative values shrink it, not below zero size).</summary>
        public Rect Inflate(double w, double h)
        {
            double nw = Width + 2 * w;
            double nh = Height + 2 * h;
            double nx = X - w;
            double ny = Y - h;
            if (nw < 0) { nx = X + Width / 2; nw = 0; }
            if (nh < 0) { ny = Y + Height / 2; nh = 0; }
            return new Rect(nx, ny, nw, nh);
        }

        /// <summary>Returns the overlap of this rectangle with the given one; a zero size when they do not overlap.</summary>
        public Rect Intersect(double x, double y, double w, double h)
        {
            double x0 = Math.Max(X, x);
            double y0 = Math.Max(Y, y);
            double x1 = Math.Min(X + Width, x + w);
            double y1 = Math.Min(Y + Height, y + h);
            return new Rect(x0, y0, Math.Max(0, x1 - x0), Math.Max(0, y1 - y0));
        }

        /// <summary>True if this rectangle and r overlap or touch.</summary>
        public bool Intersects(Rect r)
        {
            return X <= r.X + r.Width && r.X <= X + Width && Y <= r.Y + r.Height && r.Y <= Y + Height;
        }

        /// <summary>Returns the smallest rectangle holding this rectangle and p; a rectangle that is not real becomes a zero-size one at p.</summary>
        public Rect Union(Point p)
        {
            if (!IsReal()) return new Rect(p.X, p.Y, 0, 0);
            return UnionNoCheck(p.X, p.Y, 0, 0);
        }

        /// <summary>Returns the smallest rectangle holding this rectangle and r, ignoring either one when it is not real.</summary>
        public Rect Union(Rect r)
        {
            if (!r.IsReal()) return this;
            if (!IsReal()) return r;
            return UnionNoCheck(r.X, r.Y, r.Width, r.Height);
        }

        /// <summary>Returns the smallest rectangle holding this rectangle and the given one, without checking for NaN.</summary>
        public Rect UnionNoCheck(double x, double y, double w, double h)
        {
            double x0 = Math.Min(X, x);
            double y0 = Math.Min(Y, y);
            double x1 = Math.Max(X + Width, x + w);
            double y1 = Math.Max(Y + Height, y + h);
            return new Rect(x0, y0, x1 - x0, y1 - y0);
        }

        /// <summary>True if p lies inside or on the edge of this rectangle.</summary>
        public bool Contains(Point p) { return Contains(X, Y, Width, Height, p.X, p.Y); }

        /// <summary>True if the point (px, py) lies inside or on the edge of the rectangle.</summary>
        public static bool Contains(double rx, double ry, double rw, double rh, double px, double py)
        {
            return px >= rx && px <= rx + rw && py >= ry && py <= ry + rh;
        }

        /// <summary>True if the second rectangle lies wholly inside (or on the edges of) the first.</summary>
        public static bool Contains(double rx, double ry, double rw, double rh, double x, double y, double w, double h)
        {
            return x >= rx && y >= ry && x + w <= rx + rw && y + h <= ry + rh;
        }

        /// <summary>True if all four values are within a loose tolerance (0.01) of r's.</summary>
        public bool EqualsApproxClose(Rect r)
        {
            return Util.NearlyEqual(X, r.X, 0.01) && Util.NearlyEqual(Y, r.Y, 0.01) &&
                   Util.NearlyEqual(Width, r.Width, 0.01) && Util.NearlyEqual(Height, r.Height, 0.01);
        }

        /// <summary>True if the position and size are equal (NaN equals NaN).</summary>
        public bool Equals(Rect r) { return X.Equals(r.X) && Y.Equals(r.Y) && Width.Equals(r.Width) && Height.Equals(r.Height); }
        /// <inheritdoc />
        public override bool Equals(object obj) { return obj is Rect r && Equals(r); }
        /// <inheritdoc />
        public override int GetHashCode() { return ((X.GetHashCode() * 31 + Y.GetHashCode()) * 31 + Width.GetHashCode()) * 31 + Height.GetHashCode(); }
        /// <inheritdoc />
        public override string ToString()
        {
            var ci = System.Globalization.CultureInfo.InvariantCulture;
            return "Rect(" + X.ToString(ci) + "," + Y.ToString(ci) + "," + Width.ToString(ci) + "," + Height.ToString(ci) + ")";
        }

        /// <summary>True if the rectangles differ.</summary>
        public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }
        /// <summary>True if the rectangles are equal.</summary>
        public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
        #endregion
    }
}
