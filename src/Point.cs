namespace Northwoods.Go
{
    public struct Point
    {
        public Point(double x, double y) { }
        internal static readonly Point _Origin;
        public double X { get; set; }
        public double Y { get; set; }
        public Point Offset(double dx, double dy) { throw new NotImplementedException(); }
        public bool EqualsApprox(Point p) { throw new NotImplementedException(); }
        public bool IsReal() { throw new NotImplementedException(); }
        public double Direction(Point p) { throw new NotImplementedException(); }
        public static Point SetSpot(Rect r, Spot spot) { throw new NotImplementedException(); }
        public static bool operator !=(Point a, Point b) { throw new NotImplementedException(); }
        public static bool operator ==(Point a, Point b) { throw new NotImplementedException(); }
    }
}
