namespace Northwoods.Go
{
    /// <summary>
    /// A width and a height; NaN means "not set", infinity means "unlimited".
    /// </summary>
    public struct Size : IEquatable<Size>
    {
        #region fields
        /// <summary>A size with infinite width and height.</summary>
        public static readonly Size InfiniteSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
        /// <summary>A size with zero width and height.</summary>
        public static readonly Size ZeroSize = new Size(0, 0);
        #endregion

        /// <summary>Creates a size.</summary>
        public Size(double width, double height) { Width = width; Height = height; }

        #region properties
        /// <summary>The width.</summary>
        public double Width { get; set; }
        /// <summary>The height.</summary>
        public double Height { get; set; }
        #endregion

        #region methods
        /// <summary>True if both the width and the height are finite numbers.</summary>
        public bool IsReal() { return Util.IsFinite(Width) && Util.IsFinite(Height); }

        /// <summary>True if the widths and heights are equal (NaN equals NaN).</summary>
        public bool Equals(Size s) { return Width.Equals(s.Width) && Height.Equals(s.Height); }
        /// <inheritdoc />
        public override bool Equals(object obj) { return obj is Size s && Equals(s); }
        /// <inheritdoc />
        public override int GetHashCode() { return Width.GetHashCode() * 31 + Height.GetHashCode(); }
        /// <inheritdoc />
        public override string ToString() { return "Size(" + Width.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Height.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")"; }

        /// <summary>True if the sizes differ.</summary>
        public static bool operator !=(Size a, Size b) { return !a.Equals(b); }
        /// <summary>True if the sizes are equal.</summary>
        public static bool operator ==(Size a, Size b) { return a.Equals(b); }
        #endregion
    }
}
