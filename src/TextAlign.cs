namespace Northwoods.Go
{
    public enum TextAlign
    {
        Center,
        End,
        Left,
        Right,
        Start
    }
}
