namespace Northwoods.Go
{
    /// <summary>
    /// How links that meet a port on one side spread along that side.
    /// </summary>
    public enum PortSpreading
    {
        /// <summary>All links meet the side at the same point.</summary>
        None,
        /// <summary>Links are spaced evenly along the whole side.</summary>
        Evenly,
        /// <summary>Links are packed together around the middle of the side.</summary>
        Packed
    }
}
