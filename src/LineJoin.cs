namespace Northwoods.Go
{
    /// <summary>How the corners of strokes are drawn.</summary>
    public enum LineJoin
    {
        Bevel,
        Miter,
        Round
    }
}
