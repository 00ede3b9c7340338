namespace Northwoods.Go
{
    internal enum NodeFlags
    {
        ComputesBoundsAfterDrag,
        ComputesBoundsIncludingLinks,
        ComputesBoundsIncludingLocation,
        ExpandedSubGraph,
        HandlesDragDropForMembers,
        HasInvalidatedLinks,
        SubGraphNeedsLocation,
        SubGraphWasExpanded,
        Ungroupable
    }
}
