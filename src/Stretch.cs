namespace Northwoods.Go
{
    public enum Stretch
    {
        Default,
        Fill,
        Horizontal,
        None,
        Vertical
    }
}
