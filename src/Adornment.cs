namespace Northwoods.Go
{
    public partial class Adornment : Part
    {
        public GraphObject AdornedElement { get; }
    }
}
