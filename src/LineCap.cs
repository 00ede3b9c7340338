namespace Northwoods.Go
{
    public enum LineCap
    {
        Butt,
        Round,
        Square
    }
}
