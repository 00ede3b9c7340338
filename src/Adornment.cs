namespace Northwoods.Go
{
    /// <summary>
    /// An Adornment is a temporary part that decorates another element, such as the rectangle around a selected part.
    /// </summary>
    public partial class Adornment : Part
    {
        /// <summary>Creates an adornment with the default panel layout, in the "Adornment" layer.</summary>
        public Adornment()
        {
            LayerName = "Adornment";
        }

        /// <summary>Gets the element that this adornment decorates.</summary>
        public GraphObject AdornedElement { get; internal set; }
    }
}
