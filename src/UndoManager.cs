namespace Northwoods.Go
{
    public partial class UndoManager
    {
        public bool IsUndoingRedoing { get; }
    }
}
