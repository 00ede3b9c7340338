namespace Northwoods.Go
{
    public enum LineJoin
    {
        Bevel,
        Miter,
        Round
    }
}
