namespace Northwoods.Go
{
    /// <summary>
    /// A relative point in a rectangle: X and Y fractions of its size plus an absolute offset.
    /// Spots whose X and Y are NaN are not real spots: <see cref="None"/>, <see cref="Default"/>
    /// (also the value of an unset Spot) and the side spots, whose OffsetX is 1 and whose OffsetY
    /// holds side flags (1 top, 2 left, 4 right, 8 bottom).
    /// </summary>
    public struct Spot : IEquatable<Spot>
    {
        #region fields
        // An unset struct (all zero) is Spot.Default, so the stored values are used only when _Set.
        private readonly bool _Set;
        private readonly double _X;
        private readonly double _Y;
        private readonly double _OffsetX;
        private readonly double _OffsetY;

        /// <summary>The top-left corner.</summary>
        public static readonly Spot TopLeft = new Spot(0, 0);
        /// <summary>The middle of the top side.</summary>
        public static readonly Spot Top = new Spot(0.5, 0);
        /// <summary>The top-right corner.</summary>
        public static readonly Spot TopRight = new Spot(1, 0);
        /// <summary>The middle of the left side.</summary>
        public static readonly Spot Left = new Spot(0, 0.5);
        /// <summary>The center.</summary>
        public static readonly Spot Center = new Spot(0.5, 0.5);
        /// <summary>The middle of the right side.</summary>
        public static readonly Spot Right = new Spot(1, 0.5);
        /// <summary>The bottom-left corner.</summary>
        public static readonly Spot BottomLeft = new Spot(0, 1);
        /// <summary>The middle of the bottom side.</summary>
        public static readonly Spot Bottom = new Spot(0.5, 1);
        /// <summary>The bottom-right corner.</summary>
        public static readonly Spot BottomRight = new Spot(1, 1);
        /// <summary>No particular spot.</summary>
        public static readonly Spot None = new Spot(double.NaN, double.NaN, 0, 0);
        /// <summary>Use the default spot; the value of an unset Spot.</summary>
        public static readonly Spot Default = default(Spot);
        /// <summary>Anywhere along the top side.</summary>
        public static readonly Spot TopSide = new Spot(double.NaN, double.NaN, 1, 1);
        /// <summary>Anywhere along the left side.</summary>
        public static readonly Spot LeftSide = new Spot(double.NaN, double.NaN, 1, 2);
        /// <summary>Anywhere along the right side.</summary>
        public static readonly Spot RightSide = new Spot(double.NaN, double.NaN, 1, 4);
        /// <summary>Anywhere along the bottom side.</summary>
        public static readonly Spot BottomSide = new Spot(double.NaN, double.NaN, 1, 8);
        /// <summary>Anywhere along any side.</summary>
        public static readonly Spot AllSides = new Spot(double.NaN, double.NaN, 1, 15);
        #endregion

        /// <summary>Creates a spot from fractions of the width and height and an optional offset.</summary>
        [JsonConstructor]
        public Spot(double x, double y, double offsetX = 0, double offsetY = 0)
        {
            _Set = true;
            _X = x;
            _Y = y;
            _OffsetX = offsetX;
            _OffsetY = offsetY;
        }

        #region properties
        /// <summary>The fraction of the width (NaN for a spot that is not real).</summary>
        public double X { get { return _Set ? _X : double.NaN; } }
        /// <summary>The fraction of the height (NaN for a spot that is not real).</summary>
        public double Y { get { return _Set ? _Y : double.NaN; } }
        /// <summary>The horizontal offset added after the fraction.</summary>
        public double OffsetX { get { return _Set ? _OffsetX : -1; } }
        /// <summary>The vertical offset added after the fraction (the side flags for a side spot).</summary>
        public double OffsetY { get { return _Set ? _OffsetY : 0; } }
        #endregion

        #region methods
        /// <summary>True if X and Y are finite, so the spot names a point.</summary>
        public bool IsSpot() { return Util.IsFinite(X) && Util.IsFinite(Y); }

        /// <summary>True for the side spots (TopSide, LeftSide, ... and their combinations).</summary>
        public bool IsSide() { return double.IsNaN(X) && double.IsNaN(Y) && OffsetX == 1 && OffsetY != 0; }

        /// <summary>True if the four values are equal (NaN equals NaN).</summary>
        public bool Equals(Spot s) { return X.Equals(s.X) && Y.Equals(s.Y) && OffsetX.Equals(s.OffsetX) && OffsetY.Equals(s.OffsetY); }
        /// <inheritdoc />
        public override bool Equals(object obj) { return obj is Spot s && Equals(s); }
        /// <inheritdoc />
        public override int GetHashCode() { return ((X.GetHashCode() * 31 + Y.GetHashCode()) * 31 + OffsetX.GetHashCode()) * 31 + OffsetY.GetHashCode(); }
        /// <inheritdoc />
        public override string ToString()
        {
            var ci = System.Globalization.CultureInfo.InvariantCulture;
            return "Spot(" + X.ToString(ci) + "," + Y.ToString(ci) + "," + OffsetX.ToString(ci) + "," + OffsetY.ToString(ci) + ")";
        }

        /// <summary>True if the spots differ.</summary>
        public static bool operator !=(Spot a, Spot b) { return !a.Equals(b); }
        /// <summary>True if the spots are equal.</summary>
        public static bool operator ==(Spot a, Spot b) { return a.Equals(b); }
        #endregion
    }
}
