namespace Northwoods.Go
{
    public enum Sizing
    {
        Default,
        Fixed,
        None
    }
}
