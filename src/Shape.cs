namespace Northwoods.Go
{
    public partial class Shape : GraphObject
    {
        /// <summary>The name of the outline: "Rectangle" (the default), "RoundedRectangle" or "Ellipse".</summary>
        public string Figure { get; set; } = "Rectangle";
        internal List<Point> _Path;
        internal bool _PathClosed;
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeWidth { get; set; }
        public float StrokeDashOffset { get; set; }
    }
}
