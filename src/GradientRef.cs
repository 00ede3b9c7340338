namespace Northwoods.Go
{
    public partial class GradientRef
    {
        public GradientRef(int uid, double width, double height) { }
        public double Height { get; }
        public double Width { get; }
        public int UID { get; }
    }
}
