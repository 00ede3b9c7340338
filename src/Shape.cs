namespace Northwoods.Go
{
    public partial class Shape : GraphObject
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeWidth { get; set; }
        public float StrokeDashOffset { get; set; }
    }
}
