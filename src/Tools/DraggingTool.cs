namespace Northwoods.Go.Tools
{
    public partial class DraggingTool : Tool
    {
        internal static Diagram _CurrentDiagram;
        internal static Part _Source;
        public bool IsDragOutStarted { get; }
        public Rect? ComputeBorder(Group group, Rect bounds) { throw new NotImplementedException(); }
    }
}
