namespace Northwoods.Go.PanelLayouts
{
    /// <summary>
    /// Singleton layout of a "TableColumn" panel: its elements are cells of the containing Table panel's
    /// column, which measures and arranges them (PanelLayoutTable lifts them out).
    /// </summary>
    public sealed partial class PanelLayoutTableColumn : PanelLayout
    {
        /// <summary>The single instance.</summary>
        public static readonly PanelLayoutTableColumn Instance = new PanelLayoutTableColumn();

        private PanelLayoutTableColumn() { }
    }
}
