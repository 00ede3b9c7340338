namespace Northwoods.Go.Models
{
    public enum ChangeType
    {
        Insert,
        Property,
        Remove
    }
}
