namespace Northwoods.Go
{
    public partial class Layer
    {
        public Diagram Diagram { get; }
        public bool AllowUngroup { get; }
        public bool IsTemporary { get; }
    }
}
