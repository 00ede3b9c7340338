namespace Northwoods.Go
{
    /// <summary>
    /// Describes one mouse, wheel, key or drag input as the diagram's control saw it.
    /// </summary>
    /// <remarks>
    /// The control reuses these objects: a diagram's <see cref="Diagram.LastInput"/> and
    /// <see cref="Diagram.PreviousInput"/> rotate, and <see cref="Diagram.FirstInput"/> holds a copy of
    /// the last mouse-down.
    /// </remarks>
    public partial class InputEvent
    {
        #region properties

        /// <summary>Gets or sets when the input happened.</summary>
        public DateTime Timestamp { get; set; }
        /// <summary>Gets or sets the diagram whose control received the input.</summary>
        public Diagram Diagram { get; set; }
        /// <summary>Gets or sets the diagram under the pointer (another diagram during a drag-and-drop).</summary>
        public Diagram TargetDiagram { get; set; }
        /// <summary>Gets or sets the platform's event arguments.</summary>
        public EventArgs Event { get; set; }
        /// <summary>Gets or sets the element that the input is about, if the tools found one.</summary>
        public GraphObject TargetElement { get; set; }
        /// <summary>Gets or sets the pointer's point in document coordinates.</summary>
        public Point DocumentPoint { get; set; }
        /// <summary>Gets or sets the pointer's point in view coordinates.</summary>
        public Point ViewPoint { get; set; }
        /// <summary>Gets or sets whether the platform may pass the input on to other handlers.</summary>
        public bool Bubbles { get; set; }
        /// <summary>Gets or sets whether this is a button or key press.</summary>
        public bool Down { get; set; }
        /// <summary>Gets or sets whether a handler has dealt with the input.</summary>
        public bool Handled { get; set; }
        /// <summary>Gets or sets whether more than one touch point is down.</summary>
        public bool IsMultiTouch { get; set; }
        /// <summary>Gets or sets whether this is a button or key release.</summary>
        public bool Up { get; set; }
        /// <summary>Gets or sets the button that changed: 0 left, 1 middle, 2 right.</summary>
        public double Button { get; set; }
        /// <summary>Gets or sets the pressed buttons as a mask: 1 left, 2 right, 4 middle.</summary>
        public int Buttons { get; set; }
        /// <summary>Gets or sets the number of clicks: 2 for a double click.</summary>
        public int ClickCount { get; set; }
        /// <summary>Gets or sets the wheel direction: 1 up, -1 down.</summary>
        public int Delta { get; set; }
        /// <summary>Gets or sets the unit of <see cref="Delta"/>.</summary>
        public int DeltaMode { get; set; }
        /// <summary>Gets or sets the modifier keys as a mask: Control 1, Alt 2, Shift 4.</summary>
        public int Modifiers { get; set; }
        /// <summary>Gets or sets the kind of input, such as "mousedown" or "keydown".</summary>
        public string EventType { get; set; }
        /// <summary>Gets or sets the key's name, such as "DELETE" or "ARROWUP".</summary>
        public string Key { get; set; }

        /// <summary>Gets whether the Control key was held.</summary>
        public bool Control => (Modifiers & 1) != 0;
        /// <summary>Gets whether the Shift key was held.</summary>
        public bool Shift => (Modifiers & 4) != 0;

        #endregion

        #region methods

        /// <summary>
        /// Copies every property of this input into the target.
        /// </summary>
        public void Clone(InputEvent target)
        {
            target.Timestamp = Timestamp;
            target.Diagram = Diagram;
            target.TargetDiagram = TargetDiagram;
            target.Event = Event;
            target.TargetElement = TargetElement;
            target.DocumentPoint = DocumentPoint;
            target.ViewPoint = ViewPoint;
            target.Bubbles = Bubbles;
            target.Down = Down;
            target.Handled = Handled;
            target.IsMultiTouch = IsMultiTouch;
            target.Up = Up;
            target.Button = Button;
            target.Buttons = Buttons;
            target.ClickCount = ClickCount;
            target.Delta = Delta;
            target.DeltaMode = DeltaMode;
            target.Modifiers = Modifiers;
            target.EventType = EventType;
            target.Key = Key;
        }

        #endregion
    }
}
