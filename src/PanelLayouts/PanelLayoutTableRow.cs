namespace Northwoods.Go.PanelLayouts
{
    public sealed partial class PanelLayoutTableRow : PanelLayout
    {
        public static readonly PanelLayoutTableRow Instance;
    }
}
