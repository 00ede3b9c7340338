namespace Northwoods.Go.Tools
{
    /// <summary>
    /// A tool handles the input of a diagram while it is the diagram's <see cref="Diagram.CurrentTool"/>.
    /// </summary>
    /// <remarks>
    /// The <see cref="ToolManager"/> is the default tool; it starts the other tools when their
    /// <see cref="CanStart"/> agrees, and they give control back with <see cref="StopTool"/>.
    /// </remarks>
    public partial class Tool
    {
        #region fields

        private System.Windows.Forms.Timer _WaitTimer;
        private Action _WaitAction;

        // How far (in view pixels) the pointer may move before a press becomes a drag.
        private const double DragSize = 2;

        #endregion

        #region properties

        /// <summary>Gets or sets the diagram that this tool works in.</summary>
        public Diagram Diagram { get; set; }

        /// <summary>Gets or sets the name by which <see cref="ToolManager.FindTool"/> finds this tool.</summary>
        public string Name { get; set; } = "";

        /// <summary>Gets or sets whether the tool may start.</summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>Gets whether the tool is doing its work.</summary>
        public bool IsActive { get; private set; }

        #endregion

        #region lifecycle

        /// <summary>Returns whether the tool may start now, from the diagram's inputs.</summary>
        public virtual bool CanStart()
        {
            return IsEnabled;
        }

        /// <summary>Called when the tool becomes the current tool.</summary>
        public virtual void DoStart()
        {
        }

        /// <summary>Called when the tool begins its work.</summary>
        public virtual void DoActivate()
        {
            IsActive = true;
        }

        /// <summary>Called when the tool ends its work.</summary>
        public virtual void DoDeactivate()
        {
            IsActive = false;
        }

        /// <summary>Called when the tool stops being the current tool.</summary>
        public virtual void DoStop()
        {
        }

        /// <summary>Abandons the tool's work and stops the tool.</summary>
        public virtual void DoCancel()
        {
            StopTool();
        }

        /// <summary>Gives control back to the <see cref="ToolManager"/>.</summary>
        public void StopTool()
        {
            if (Diagram != null && Diagram.CurrentTool == this) Diagram.CurrentTool = null;
        }

        #endregion

        #region input

        /// <summary>Handles a button press.</summary>
        public virtual void DoMouseDown()
        {
        }

        /// <summary>Handles a pointer move.</summary>
        public virtual void DoMouseMove()
        {
        }

        /// <summary>Handles a button release; by default it ends the tool.</summary>
        public virtual void DoMouseUp()
        {
            StopTool();
        }

        /// <summary>Handles a key press; Escape cancels the tool.</summary>
        public virtual void DoKeyDown()
        {
            if (Diagram?.LastInput.Key == "ESCAPE") DoCancel();
        }

        /// <summary>Handles a key release.</summary>
        public virtual void DoKeyUp()
        {
        }

        /// <summary>
        /// Returns whether the pointer has moved far enough from the first point (default: the last mouse-down)
        /// to the last point (default: the latest input) to count as a drag.
        /// </summary>
        public bool IsBeyondDragSize(Point? first = null, Point? last = null)
        {
            var diagram = Diagram;
            if (diagram == null) return false;
            var f = first ?? diagram.FirstInput.ViewPoint;
            var l = last ?? diagram.LastInput.ViewPoint;
            return Math.Abs(f.X - l.X) > DragSize || Math.Abs(f.Y - l.Y) > DragSize;
        }

        #endregion

        #region standard behaviours

        /// <summary>
        /// The element under the pointer, not counting adornments.
        /// </summary>
        internal GraphObject FindElementAt(Point p)
        {
            return Diagram.FindObjectAt(p, null, o => !(o.Part is Adornment));
        }

        /// <summary>
        /// Finds the element under the pointer, calls the MouseLeave, MouseEnter and MouseOver handlers
        /// of the elements that the pointer left, entered and is over, and shows that element's cursor.
        /// </summary>
        public virtual void StandardMouseOver()
        {
            var diagram = Diagram;
            if (diagram == null) return;
            var e = diagram.LastInput;
            var obj = diagram.IsMouseOverDiagram ? FindElementAt(e.DocumentPoint) : null;
            e.TargetElement = obj;
            var old = diagram._HoveredObject;
            if (old != obj)
            {
                diagram._HoveredObject = obj;
                diagram.ToolManager.HideToolTip();
                EnterLeave(e, old, obj, o => o.MouseLeave, o => o.MouseEnter);
            }
            var over = obj?.FindHandlerOwner(o => o.MouseOver);
            over?.MouseOver(e, over);
            diagram.CurrentCursor = obj?.FindHandlerOwner(o => o.Cursor != "" ? o.Cursor : null)?.Cursor ?? "";
        }

        /// <summary>
        /// Calls the leave handler of each element (and panel) that the pointer left, deepest first, then the
        /// enter handler of each one it entered; elements holding both the old and the new one get neither.
        /// </summary>
        internal static void EnterLeave(InputEvent e, GraphObject old, GraphObject obj,
            Func<GraphObject, Action<InputEvent, GraphObject, GraphObject>> leave,
            Func<GraphObject, Action<InputEvent, GraphObject, GraphObject>> enter)
        {
            var oldChain = Chain(old);
            var newChain = Chain(obj);
            foreach (var o in oldChain)
            {
                if (!newChain.Contains(o)) leave(o)?.Invoke(e, o, obj);
            }
            foreach (var o in newChain)
            {
                if (!oldChain.Contains(o)) enter(o)?.Invoke(e, o, old);
            }
        }

        // The element and its panels up to its part, deepest first.
        private static List<GraphObject> Chain(GraphObject obj)
        {
            var list = new List<GraphObject>();
            for (var o = obj; o != null; o = o.Panel) list.Add(o);
            return list;
        }

        /// <summary>
        /// Selects the part under the pointer (Control toggles it, Shift adds it), or clears the
        /// selection when the pointer is over the background.
        /// </summary>
        internal void StandardMouseSelect()
        {
            var diagram = Diagram;
            var e = diagram.LastInput;
            if (e.Button == 1) return;
            var part = diagram.FindPartAt(e.DocumentPoint, true);
            if (part == null)
            {
                if (!e.Control && !e.Shift) diagram.ClearSelection();
            }
            else if (e.Control)
            {
                part.IsSelected = !part.IsSelected;
            }
            else if (e.Shift)
            {
                part.IsSelected = true;
            }
            else if (!part.IsSelected)
            {
                diagram.Select(part);
            }
        }

        /// <summary>
        /// Raises the diagram's click event for the background or the element under the pointer and calls
        /// the Click, DoubleClick or ContextClick handler of the element or the nearest panel that has one.
        /// </summary>
        internal void StandardMouseClick()
        {
            var diagram = Diagram;
            var e = diagram.LastInput;
            if (e.Button == 1) return;
            var context = e.Button == 2;
            var dbl = e.ClickCount >= 2;
            var obj = FindElementAt(e.DocumentPoint);
            e.TargetElement = obj;
            if (obj == null)
            {
                diagram.RaiseDiagramEvent(context ? DiagramEventName.BackgroundContextClicked :
                    dbl ? DiagramEventName.BackgroundDoubleClicked : DiagramEventName.BackgroundSingleClicked);
                return;
            }
            diagram.RaiseDiagramEvent(context ? DiagramEventName.ElementContextClicked :
                dbl ? DiagramEventName.ElementDoubleClicked : DiagramEventName.ElementSingleClicked, obj);
            Func<GraphObject, Action<InputEvent, GraphObject>> get =
                context ? o => o.ContextClick : dbl ? o => o.DoubleClick : o => o.Click;
            var owner = obj.FindHandlerOwner(get);
            if (owner != null)
            {
                e.Handled = true;
                get(owner)(e, owner);
            }
            if (context) diagram.ToolManager.ShowContextMenu(obj);
        }

        #endregion

        #region waiting

        /// <summary>
        /// Calls the action once after the delay (in milliseconds) unless <see cref="CancelWaitAfter"/> comes first.
        /// </summary>
        internal void StandardWaitAfter(int delay, Action action)
        {
            CancelWaitAfter();
            if (_WaitTimer == null)
            {
                _WaitTimer = new System.Windows.Forms.Timer();
                _WaitTimer.Tick += (sender, args) =>
                {
                    var act = _WaitAction;
                    CancelWaitAfter();
                    // the diagram's control may have gone while the timer waited
                    if (Diagram?.Control?.IsDisposed == false) act?.Invoke();
                };
            }
            _WaitAction = action;
            _WaitTimer.Interval = Math.Max(1, delay);
            _WaitTimer.Enabled = true;
        }

        /// <summary>
        /// Stops the wait for a hover or hold that the tool started.
        /// </summary>
        public void CancelWaitAfter()
        {
            if (_WaitTimer != null) _WaitTimer.Enabled = false;
            _WaitAction = null;
        }

        #endregion
    }
}
