namespace Northwoods.Go
{
    /// <summary>
    /// Which line of the text the y of a text drawing names.
    /// </summary>
    public enum TextBaseline
    {
        /// <summary>The top of the line.</summary>
        Top,
        /// <summary>The alphabetic baseline.</summary>
        Alphabetic
    }
}
