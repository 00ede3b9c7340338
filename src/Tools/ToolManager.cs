namespace Northwoods.Go.Tools
{
    /// <summary>
    /// The diagram's default tool: it starts the first tool of its lists that can start, and otherwise
    /// selects and clicks, calls the hover and hold handlers, shows tooltips and context menus, and hands
    /// keys to the <see cref="CommandHandler"/>.
    /// </summary>
    public partial class ToolManager : Tool
    {
        #region fields

        // Whether a mouse-down has come and no tool has taken it over yet.
        private bool _MouseDownPending;
        private IShowHidable _ShownToolTip;
        private IShowHidable _ShownContextMenu;

        // Milliseconds the pointer must rest before MouseHover, or stay pressed before MouseHold.
        private const int HoverDelay = 850;
        private const int HoldDelay = 850;

        #endregion

        internal ToolManager(Diagram diagram)
        {
            Name = "ToolManager";
            Diagram = diagram;
            DraggingTool = new DraggingTool { Diagram = diagram };
            TextEditingTool = new TextEditingTool { Diagram = diagram };
            MouseMoveTools.Add(DraggingTool);
            MouseUpTools.Add(TextEditingTool);
        }

        #region properties

        /// <summary>Gets the tools that may start on a mouse-down, in order.</summary>
        public List<Tool> MouseDownTools { get; } = new List<Tool>();

        /// <summary>Gets the tools that may start on a mouse-move while a button is down, in order.</summary>
        public List<Tool> MouseMoveTools { get; } = new List<Tool>();

        /// <summary>Gets the tools that may start on a mouse-up, in order.</summary>
        public List<Tool> MouseUpTools { get; } = new List<Tool>();

        /// <summary>Gets the tool that moves the selection and drags parts to other diagrams.</summary>
        public DraggingTool DraggingTool { get; }

        /// <summary>Gets the tool that edits a text block in place.</summary>
        public TextEditingTool TextEditingTool { get; }

        #endregion

        #region methods

        /// <summary>
        /// Returns the tool of the given name from the three lists, or null.
        /// </summary>
        public Tool FindTool(string name)
        {
            return MouseDownTools.Concat(MouseMoveTools).Concat(MouseUpTools).FirstOrDefault(t => t.Name == name);
        }

        // Makes the tool current and active when it can start.
        private bool StartTool(Tool tool)
        {
            tool.Diagram = Diagram;
            if (!tool.IsEnabled || !tool.CanStart()) return false;
            _MouseDownPending = false;
            CancelWaitAfter();
            Diagram.CurrentTool = tool;
            if (Diagram.CurrentTool != tool) return false;
            if (!tool.IsActive) tool.DoActivate();
            return true;
        }

        /// <summary>Starts a mouse-down tool, or waits for a hold.</summary>
        public override void DoMouseDown()
        {
            var diagram = Diagram;
            HideToolTip();
            HideContextMenu();
            diagram.TapHeld = false;
            _MouseDownPending = true;
            foreach (var tool in MouseDownTools.ToArray())
            {
                if (StartTool(tool))
                {
                    tool.DoMouseDown();
                    return;
                }
            }
            StandardWaitAfter(HoldDelay, StandardMouseHold);
        }

        /// <summary>Starts a mouse-move tool while a button is down, or follows the pointer and waits for a hover.</summary>
        public override void DoMouseMove()
        {
            if (_MouseDownPending)
            {
                foreach (var tool in MouseMoveTools.ToArray())
                {
                    if (StartTool(tool))
                    {
                        tool.DoMouseMove();
                        return;
                    }
                }
                if (IsBeyondDragSize()) CancelWaitAfter();
                return;
            }
            StandardMouseOver();
            StandardWaitAfter(HoverDelay, StandardMouseHover);
        }

        /// <summary>Starts a mouse-up tool, or selects and clicks.</summary>
        public override void DoMouseUp()
        {
            CancelWaitAfter();
            _MouseDownPending = false;
            foreach (var tool in MouseUpTools.ToArray())
            {
                if (StartTool(tool))
                {
                    tool.DoMouseUp();
                    return;
                }
            }
            StandardMouseSelect();
            StandardMouseClick();
        }

        /// <summary>Hands the key to the diagram's <see cref="CommandHandler"/>.</summary>
        public override void DoKeyDown()
        {
            Diagram.CommandHandler.DoKeyDown();
        }

        /// <summary>Forgets the pending press and hides tooltips and context menus.</summary>
        public override void DoCancel()
        {
            _MouseDownPending = false;
            CancelWaitAfter();
            HideToolTip();
            HideContextMenu();
        }

        // Calls the MouseHover handler of the element under the resting pointer and shows its tooltip.
        private void StandardMouseHover()
        {
            var diagram = Diagram;
            if (diagram.CurrentTool != this || !diagram.IsMouseOverDiagram) return;
            var e = diagram.LastInput;
            var obj = FindElementAt(e.DocumentPoint);
            e.TargetElement = obj;
            if (obj == null) return;
            var owner = obj.FindHandlerOwner(o => o.MouseHover);
            owner?.MouseHover(e, owner);
            var tipOwner = obj.FindHandlerOwner(o => o.ToolTip);
            if (tipOwner != null)
            {
                HideToolTip();
                _ShownToolTip = tipOwner.ToolTip;
                _ShownToolTip.Show(tipOwner, diagram, this);
            }
        }

        // Calls the MouseHold handler of the element under a pressed, unmoved pointer.
        private void StandardMouseHold()
        {
            var diagram = Diagram;
            if (diagram.CurrentTool != this || !_MouseDownPending || IsBeyondDragSize()) return;
            var e = diagram.LastInput;
            var obj = FindElementAt(e.DocumentPoint);
            e.TargetElement = obj;
            var owner = obj?.FindHandlerOwner(o => o.MouseHold);
            if (owner == null) return;
            if (diagram._IsTouchOngoing) diagram.TapHeld = true;
            owner.MouseHold(e, owner);
        }

        /// <summary>Hides the tooltip that a hover showed.</summary>
        internal void HideToolTip()
        {
            var tip = _ShownToolTip;
            _ShownToolTip = null;
            tip?.Hide(Diagram, this);
        }

        /// <summary>Shows the context menu of the element or its nearest panel that has one.</summary>
        internal void ShowContextMenu(GraphObject obj)
        {
            var owner = obj.FindHandlerOwner(o => o.ContextMenu);
            if (owner == null) return;
            HideContextMenu();
            _ShownContextMenu = owner.ContextMenu;
            _ShownContextMenu.Show(owner, Diagram, this);
        }

        /// <summary>Hides the context menu that a context click showed.</summary>
        internal void HideContextMenu()
        {
            var menu = _ShownContextMenu;
            _ShownContextMenu = null;
            menu?.Hide(Diagram, this);
        }

        #endregion
    }
}
