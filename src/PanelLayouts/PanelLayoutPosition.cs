namespace Northwoods.Go.PanelLayouts
{
    /// <summary>
    /// Singleton layout of a "Position" panel (the default): elements sit at their Position, as the base
    /// <see cref="PanelLayout"/> places them.
    /// </summary>
    public sealed class PanelLayoutPosition : PanelLayout
    {
        /// <summary>The single instance.</summary>
        public static readonly PanelLayoutPosition Instance = new PanelLayoutPosition();

        private PanelLayoutPosition() { }
    }
}
