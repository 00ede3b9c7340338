namespace Northwoods.Go
{
    public partial class Diagram
    {
        private readonly Dictionary<DiagramEventName, List<Action<DiagramEvent>>> _DiagramListeners = new();

        /// <summary>
        /// Registers a listener that is called each time the diagram raises the named event.
        /// </summary>
        public void AddDiagramListener(DiagramEventName name, Action<DiagramEvent> listener)
        {
            if (!_DiagramListeners.TryGetValue(name, out var list)) _DiagramListeners[name] = list = new List<Action<DiagramEvent>>();
            list.Add(listener);
        }

        /// <summary>
        /// Removes a listener that was added with <see cref="AddDiagramListener"/>.
        /// </summary>
        public void RemoveDiagramListener(DiagramEventName name, Action<DiagramEvent> listener)
        {
            if (_DiagramListeners.TryGetValue(name, out var list)) list.Remove(listener);
        }

        internal DiagramEvent RaiseDiagramEvent(DiagramEventName name, object subject = null, object parameter = null)
        {
            var e = new DiagramEvent { Diagram = this, Name = name, Subject = subject, Parameter = parameter };
            if (_DiagramListeners.TryGetValue(name, out var list))
            {
                foreach (var l in list.ToArray()) l(e);
            }
            return e;
        }
    }
}
