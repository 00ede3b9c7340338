namespace Northwoods.Go
{
    public enum TextBaseline
    {
        
    }
}
