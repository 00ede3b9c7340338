namespace Northwoods.Go
{
    public enum ScrollMode
    {
        Infinite
    }
}
