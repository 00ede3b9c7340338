namespace Northwoods.Go
{
    public enum Orientation
    {
        
    }
}
