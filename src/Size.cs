namespace Northwoods.Go
{
    public struct Size
    {
        public Size(double width, double height) { }
        public static readonly Size InfiniteSize;
        public static readonly Size ZeroSize;
        public double Height { get; set; }
        public double Width { get; set; }
        public bool IsReal() { throw new NotImplementedException(); }
        public static bool operator !=(Size a, Size b) { throw new NotImplementedException(); }
        public static bool operator ==(Size a, Size b) { throw new NotImplementedException(); }
    }
}
