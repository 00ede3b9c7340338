namespace Northwoods.Go
{
    /// <summary>Why a part asks its layout to run again.</summary>
    public enum LayoutConditions
    {
        /// <summary>The part was hidden, shown, or moved in or out of a group.</summary>
        Hidden
    }
}
