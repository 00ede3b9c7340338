namespace Northwoods.Go
{
    /// <summary>
    /// How an element is stretched to fill the space its panel gives it.
    /// </summary>
    public enum Stretch
    {
        /// <summary>Use the panel's or the element type's default stretch.</summary>
        Default,
        /// <summary>Do not stretch.</summary>
        None,
        /// <summary>Stretch in both directions.</summary>
        Fill,
        /// <summary>Stretch horizontally only.</summary>
        Horizontal,
        /// <summary>Stretch vertically only.</summary>
        Vertical
    }
}
