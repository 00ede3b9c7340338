namespace Northwoods.Go
{
    public partial class Brush
    {
        public Brush(Paint paint) { }
        public Brush(string color) { }
        public Paint Paint { get; }
        public static bool IsValidColor(string color) { throw new NotImplementedException(); }
    }
}
