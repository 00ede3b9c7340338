namespace Northwoods.Go.Models
{
    /// <summary>The kinds of change that a panel reports about itself or an object in it.</summary>
    public enum ChangeType
    {
        /// <summary>An object was inserted into a collection property.</summary>
        Insert,
        /// <summary>A property value changed.</summary>
        Property,
        /// <summary>An object was removed from a collection property.</summary>
        Remove
    }
}
