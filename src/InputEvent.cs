namespace Northwoods.Go
{
    public partial class InputEvent
    {
        public DateTime Timestamp { get; set; }
        public Diagram Diagram { get; set; }
        public Diagram TargetDiagram { get; set; }
        public EventArgs Event { get; set; }
        public GraphObject TargetElement { get; set; }
        public Point DocumentPoint { get; set; }
        public Point ViewPoint { get; set; }
        public bool Bubbles { get; set; }
        public bool Down { get; set; }
        public bool Handled { get; set; }
        public bool IsMultiTouch { get; set; }
        public bool Up { get; set; }
        public double Button { get; set; }
        public int Buttons { get; set; }
        public int ClickCount { get; set; }
        public int Delta { get; set; }
        public int DeltaMode { get; set; }
        public int Modifiers { get; set; }
        public string EventType { get; set; }
        public string Key { get; set; }
        public void Clone(InputEvent target) { throw new NotImplementedException(); }
    }
}
