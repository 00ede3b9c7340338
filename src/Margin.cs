namespace Northwoods.Go
{
    public struct Margin
    {
        public Margin(double m) { }
        public static readonly Margin ZeroMargin;
        public double Bottom { get; }
        public double Left { get; }
        public double Right { get; }
        public double Top { get; }
        public static bool operator !=(Margin a, Margin b) { throw new NotImplementedException(); }
        public static bool operator ==(Margin a, Margin b) { throw new NotImplementedException(); }
    }
}
