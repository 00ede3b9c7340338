namespace Northwoods.Go
{
    public enum PortSpreading
    {
        Evenly,
        Packed
    }
}
