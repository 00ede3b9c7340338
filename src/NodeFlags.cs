namespace Northwoods.Go
{
    /// <summary>
    /// Boolean state of a Node or Group, kept as bits in one field.
    /// </summary>
    [Flags]
    internal enum NodeFlags
    {
        ComputesBoundsAfterDrag = 1 << 0,
        ComputesBoundsIncludingLinks = 1 << 1,
        ComputesBoundsIncludingLocation = 1 << 2,
        ExpandedSubGraph = 1 << 3,
        HandlesDragDropForMembers = 1 << 4,
        HasInvalidatedLinks = 1 << 5,
        SubGraphNeedsLocation = 1 << 6,
        SubGraphWasExpanded = 1 << 7,
        Ungroupable = 1 << 8
    }
}
