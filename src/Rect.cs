namespace Northwoods.Go
{
    public struct Rect
    {
        public Rect(double x, double y, double width, double height) { }
        public static readonly Rect NoRect;
        public Point Position { get; }
        public Size Size { get; }
        public double Bottom { get; }
        public double Height { get; set; }
        public double Left { get; }
        public double Right { get; }
        public double Top { get; }
        public double Width { get; set; }
        public double X { get; }
        public double Y { get; }
        public Rect Inflate(double w, double h) { throw new NotImplementedException(); }
        public Rect Intersect(double x, double y, double w, double h) { throw new NotImplementedException(); }
        public Rect Union(Point p) { throw new NotImplementedException(); }
        public Rect UnionNoCheck(double x, double y, double w, double h) { throw new NotImplementedException(); }
        public bool EqualsApproxClose(Rect r) { throw new NotImplementedException(); }
        public bool IsReal() { throw new NotImplementedException(); }
        public static bool Contains(double rx, double ry, double rw, double rh, double px, double py) { throw new NotImplementedException(); }
        public static bool Contains(double rx, double ry, double rw, double rh, double x, double y, double w, double h) { throw new NotImplementedException(); }
    }
}
