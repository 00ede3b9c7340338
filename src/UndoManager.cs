namespace Northwoods.Go
{
    /// <summary>
    /// The undo manager of a diagram; this library records no undo history.
    /// </summary>
    public partial class UndoManager
    {
        /// <summary>Gets whether an undo or redo is running; always false, as there is no undo.</summary>
        public bool IsUndoingRedoing { get; }
    }
}
