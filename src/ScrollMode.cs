namespace Northwoods.Go
{
    /// <summary>
    /// How far a diagram may scroll.
    /// </summary>
    public enum ScrollMode
    {
        /// <summary>Scrolling is limited to the document bounds.</summary>
        Document,
        /// <summary>Scrolling is unlimited.</summary>
        Infinite
    }
}
