namespace Northwoods.Go
{
    /// <summary>
    /// A Layer holds some of a diagram's parts; layers are drawn back to front.
    /// </summary>
    public partial class Layer
    {
        internal readonly List<Part> _Parts = new List<Part>();

        /// <summary>Creates a layer of the given name.</summary>
        public Layer(string name = "")
        {
            Name = name ?? "";
        }

        /// <summary>Gets the name by which parts choose this layer.</summary>
        public string Name { get; }
        /// <summary>Gets the diagram that this layer belongs to.</summary>
        public Diagram Diagram { get; internal set; }
        /// <summary>Gets or sets whether groups in this layer may be ungrouped.</summary>
        public bool AllowUngroup { get; set; } = true;
        /// <summary>Gets or sets whether this layer holds temporary parts, such as adornments, that are left out of the document bounds.</summary>
        public bool IsTemporary { get; set; }
    }
}
