namespace Northwoods.Go.Tools
{
    /// <summary>
    /// The diagram's default tool: it starts the DraggingTool or the TextEditingTool when it can start, and
    /// otherwise selects and clicks, calls the hover and hold handlers, shows tooltips and context menus, and
    /// hands keys to the <see cref="CommandHandler"/>.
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
        }

        #region properties

        /// <summary>Gets the tool that moves the selection and drags parts to other diagrams.</summary>
        public DraggingTool DraggingTool { get; }

        /// <summary>Gets the tool that edits a text block in place.</summary>
        public TextEditingTool TextEditingTool { get; }

        #endregion

        #region methods

        /// <summary>
        /// Returns the tool of the given name, or null.
        /// </summary>
        public Tool FindTool(string name)
        {
            return new Tool[] { DraggingTool, TextEditingTool }.FirstOrDefault(t => t.Name == name);
        }

        // Makes the tool current and active when it can start.
        private bool StartTool(Tool tool)
        {
            if (!tool.CanStart()) return false;
            _MouseDownPending = false;
            CancelWaitAfter();
            Diagram.CurrentTool = tool;
            if (Diagram.CurrentTool != tool) return false;
            if (!tool.IsActive) tool.DoActivate();
            return true;
        }

        /// <summary>Hides tooltips and context menus and waits for a hold.</summary>
        public override void DoMouseDown()
        {
            HideToolTip();
            HideContextMenu();
            Diagram.TapHeld = false;
            _MouseDownPending = true;
            StandardWaitAfter(HoldDelay, StandardMouseHold);
        }

        /// <summary>Starts the DraggingTool while a button is down, or follows the pointer and waits for a hover.</summary>
        public override void DoMouseMove()
        {
            if (_MouseDownPending)
            {
                if (StartTool(DraggingTool))
                {
                    DraggingTool.DoMouseMove();
                    return;
                }
                if (IsBeyondDragSize()) CancelWaitAfter();
                return;
            }
            StandardMouseOver();
            StandardWaitAfter(HoverDelay, StandardMouseHover);
        }

        /// <summary>Starts the TextEditingTool, or selects and clicks.</summary>
        public override void DoMouseUp()
        {
            CancelWaitAfter();
            _MouseDownPending = false;
            if (StartTool(TextEditingTool))
            {
                TextEditingTool.DoMouseUp();
                return;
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
