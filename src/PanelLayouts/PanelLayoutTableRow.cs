namespace Northwoods.Go.PanelLayouts
{
    /// <summary>
    /// Singleton layout of a "TableRow" panel: its elements are cells of the containing Table panel's row,
    /// which measures and arranges them (PanelLayoutTable lifts them out).
    /// </summary>
    public sealed partial class PanelLayoutTableRow : PanelLayout
    {
        /// <summary>The single instance.</summary>
        public static readonly PanelLayoutTableRow Instance = new PanelLayoutTableRow();

        private PanelLayoutTableRow() { }
    }
}
