namespace Northwoods.Go
{
    /// <summary>
    /// Space on the four sides of a rectangle.
    /// </summary>
    public struct Margin : IEquatable<Margin>
    {
        #region fields
        /// <summary>A margin of zero on every side.</summary>
        public static readonly Margin ZeroMargin = new Margin(0);
        #endregion

        /// <summary>Creates a margin of m on every side.</summary>
        public Margin(double m) : this(m, m, m, m) { }
        /// <summary>Creates a margin of tb on the top and bottom and rl on the right and left.</summary>
        public Margin(double tb, double rl) : this(tb, rl, tb, rl) { }
        /// <summary>Creates a margin from the four sides, clockwise from the top.</summary>
        public Margin(double top, double right, double bottom, double left) { Top = top; Right = right; Bottom = bottom; Left = left; }

        #region properties
        /// <summary>The space above.</summary>
        public double Top { get; }
        /// <summary>The space on the right.</summary>
        public double Right { get; }
        /// <summary>The space below.</summary>
        public double Bottom { get; }
        /// <summary>The space on the left.</summary>
        public double Left { get; }
        #endregion

        #region methods
        /// <summary>True if the four sides are equal.</summary>
        public bool Equals(Margin m) { return Top.Equals(m.Top) && Right.Equals(m.Right) && Bottom.Equals(m.Bottom) && Left.Equals(m.Left); }
        /// <inheritdoc />
        public override bool Equals(object obj) { return obj is Margin m && Equals(m); }
        /// <inheritdoc />
        public override int GetHashCode() { return ((Top.GetHashCode() * 31 + Right.GetHashCode()) * 31 + Bottom.GetHashCode()) * 31 + Left.GetHashCode(); }
        /// <inheritdoc />
        public override string ToString()
        {
            var ci = System.Globalization.CultureInfo.InvariantCulture;
            return "Margin(" + Top.ToString(ci) + "," + Right.ToString(ci) + "," + Bottom.ToString(ci) + "," + Left.ToString(ci) + ")";
        }

        /// <summary>True if the margins differ.</summary>
        public static bool operator !=(Margin a, Margin b) { return !a.Equals(b); }
        /// <summary>True if the margins are equal.</summary>
        public static bool operator ==(Margin a, Margin b) { return a.Equals(b); }
        #endregion
    }
}
