namespace Northwoods.Go
{
    /// <summary>
    /// A Palette is a read-only diagram whose parts are placed in rows and can be dragged out.
    /// </summary>
    public partial class Palette : Diagram
    {
        /// <summary>Creates a read-only palette.</summary>
        public Palette()
        {
            IsReadOnly = true;
        }
    }
}
