namespace Northwoods.Go
{
    /// <summary>How a link label is turned along its segment.</summary>
    public enum Orientation
    {
        
    }
}
