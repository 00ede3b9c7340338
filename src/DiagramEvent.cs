namespace Northwoods.Go
{
    /// <summary>
    /// What a diagram listener receives: the diagram, the event's name, and what it is about.
    /// </summary>
    public class DiagramEvent
    {
        /// <summary>The diagram that raised the event.</summary>
        public Diagram Diagram { get; internal set; }
        /// <summary>The event's name.</summary>
        public DiagramEventName Name { get; internal set; }
        /// <summary>The object the event is about, such as a part or a collection of parts.</summary>
        public object Subject { get; internal set; }
        /// <summary>A further value, such as an old value.</summary>
        public object Parameter { get; internal set; }
        /// <summary>Set by a listener to cancel a cancellable event.</summary>
        public bool Cancel { get; set; }
    }
}
