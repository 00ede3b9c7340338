namespace Northwoods.Go
{
    /// <summary>
    /// How a table row or column shares the panel's space.
    /// </summary>
    public enum Sizing
    {
        /// <summary>Use the panel's RowSizing or ColumnSizing.</summary>
        Default,
        /// <summary>Items keep their sizes; their alignment places them within the row or column.</summary>
        None,
        /// <summary>The row or column keeps its measured size and takes no share of extra space.</summary>
        Fixed,
        /// <summary>The row or column grows in proportion to its measured size to take extra space.</summary>
        ProportionalExtra
    }
}
