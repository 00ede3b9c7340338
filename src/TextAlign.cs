namespace Northwoods.Go
{
    /// <summary>
    /// Horizontal alignment of text; Start and End follow the reading direction.
    /// </summary>
    public enum TextAlign
    {
        /// <summary>Aligned at the start of the line (left for left-to-right text).</summary>
        Start,
        /// <summary>Aligned to the left.</summary>
        Left,
        /// <summary>Centered.</summary>
        Center,
        /// <summary>Aligned to the right.</summary>
        Right,
        /// <summary>Aligned at the end of the line (right for left-to-right text).</summary>
        End
    }
}
