namespace Northwoods.Go
{
    /// <summary>
    /// A handle on a gradient that a drawing context made for a brush on an area of a given size.
    /// </summary>
    public partial class GradientRef
    {
        /// <summary>Creates a handle: uid is the context's index of the gradient.</summary>
        public GradientRef(int uid, double width, double height)
        {
            UID = uid;
            Width = width;
            Height = height;
        }

        /// <summary>Gets the height of the area the gradient was made for.</summary>
        public double Height { get; }
        /// <summary>Gets the width of the area the gradient was made for.</summary>
        public double Width { get; }
        /// <summary>Gets the context's index of the gradient.</summary>
        public int UID { get; }

        /// <summary>Names the gradient (contexts use it as a style string).</summary>
        public override string ToString() { return "GradientRef(" + UID + ")"; }
    }
}
