namespace Northwoods.Go
{
    public enum LayoutConditions
    {
        Hidden
    }
}
