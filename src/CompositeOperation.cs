namespace Northwoods.Go
{
    public enum CompositeOperation
    {
        
    }
}
