namespace Northwoods.Go.PanelLayouts
{
    public sealed partial class PanelLayoutTableColumn : PanelLayout
    {
        public static readonly PanelLayoutTableColumn Instance;
    }
}
