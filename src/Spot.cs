namespace Northwoods.Go
{
    public struct Spot
    {
        public static readonly Spot Bottom;
        public static readonly Spot BottomLeft;
        public static readonly Spot BottomRight;
        public static readonly Spot Center;
        public static readonly Spot Default;
        public static readonly Spot None;
        public static readonly Spot Top;
        public static readonly Spot TopLeft;
        public static readonly Spot TopRight;
        public double OffsetX { get; }
        public double OffsetY { get; }
        public double X { get; }
        public double Y { get; }
        public bool IsSide() { throw new NotImplementedException(); }
        public bool IsSpot() { throw new NotImplementedException(); }
        public static bool operator !=(Spot a, Spot b) { throw new NotImplementedException(); }
        public static bool operator ==(Spot a, Spot b) { throw new NotImplementedException(); }
    }
}
