namespace Northwoods.Go
{
    public partial class Diagram
    {
        internal bool _IsTouchOngoing;
        internal bool TapHeld { get; }
        internal int LastTouchCount { get; set; }
        public Action<InputEvent> MouseEnter { get; }
        public Action<InputEvent> MouseLeave { get; }
        public CommandHandler CommandHandler { get; }
        public InputEvent FirstInput { get; }
        public InputEvent LastInput { get; set; }
        public InputEvent PreviousInput { get; set; }
        public Tool CurrentTool { get; }
        public ToolManager ToolManager { get; }
        public bool IsMouseOverDiagram { get; set; }
        public string CurrentCursor { get; }
        internal void DoKeyDown() { throw new NotImplementedException(); }
        internal void DoKeyUp() { throw new NotImplementedException(); }
        internal void DoMouseMove() { throw new NotImplementedException(); }
        internal void DoMouseWheel() { throw new NotImplementedException(); }
        internal void StopAutoScroll() { throw new NotImplementedException(); }
    }
}
