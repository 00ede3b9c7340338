namespace Northwoods.Go
{
    /// <summary>How the ends of strokes are drawn.</summary>
    public enum LineCap
    {
        Butt,
        Round,
        Square
    }
}
