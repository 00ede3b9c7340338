namespace Northwoods.Go.PanelLayouts
{
    public sealed partial class PanelLayoutLink : PanelLayout
    {
        public static readonly PanelLayoutLink Instance;
    }
}
