namespace Northwoods.Go
{
    public partial class GraphObject
    {
        #region event handlers

        // Created on the first handler set, so elements without handlers carry no storage.
        internal GraphObjectEventHandlers _EventHandlers;
        private string _Cursor = "";

        private GraphObjectEventHandlers Handlers => _EventHandlers ??= new GraphObjectEventHandlers();

        /// <summary>Gets or sets the function called when this element (or one inside it) is clicked.</summary>
        public Action<InputEvent, GraphObject> Click
        {
            get => _EventHandlers?._Click;
            set { var old = Click; if (old != value) { Handlers._Click = value; RaiseChanged(nameof(Click), old, value); } }
        }

        /// <summary>Gets or sets the function called when this element is double-clicked.</summary>
        public Action<InputEvent, GraphObject> DoubleClick
        {
            get => _EventHandlers?._DoubleClick;
            set { var old = DoubleClick; if (old != value) { Handlers._DoubleClick = value; RaiseChanged(nameof(DoubleClick), old, value); } }
        }

        /// <summary>Gets or sets the function called when this element is clicked with the right button.</summary>
        public Action<InputEvent, GraphObject> ContextClick
        {
            get => _EventHandlers?._ContextClick;
            set { var old = ContextClick; if (old != value) { Handlers._ContextClick = value; RaiseChanged(nameof(ContextClick), old, value); } }
        }

        /// <summary>Gets or sets the function called when the pointer enters this element; the third argument is the element it left.</summary>
        public Action<InputEvent, GraphObject, GraphObject> MouseEnter
        {
            get => _EventHandlers?._MouseEnter;
            set { var old = MouseEnter; if (old != value) { Handlers._MouseEnter = value; RaiseChanged(nameof(MouseEnter), old, value); } }
        }

        /// <summary>Gets or sets the function called when the pointer leaves this element; the third argument is the element it entered.</summary>
        public Action<InputEvent, GraphObject, GraphObject> MouseLeave
        {
            get => _EventHandlers?._MouseLeave;
            set { var old = MouseLeave; if (old != value) { Handlers._MouseLeave = value; RaiseChanged(nameof(MouseLeave), old, value); } }
        }

        /// <summary>Gets or sets the function called when the pointer moves over this element without a button down.</summary>
        public Action<InputEvent, GraphObject> MouseOver
        {
            get => _EventHandlers?._MouseOver;
            set { var old = MouseOver; if (old != value) { Handlers._MouseOver = value; RaiseChanged(nameof(MouseOver), old, value); } }
        }

        /// <summary>Gets or sets the function called when the pointer rests over this element.</summary>
        public Action<InputEvent, GraphObject> MouseHover
        {
            get => _EventHandlers?._MouseHover;
            set { var old = MouseHover; if (old != value) { Handlers._MouseHover = value; RaiseChanged(nameof(MouseHover), old, value); } }
        }

        /// <summary>Gets or sets the function called when a button is held down over this element without moving.</summary>
        public Action<InputEvent, GraphObject> MouseHold
        {
            get => _EventHandlers?._MouseHold;
            set { var old = MouseHold; if (old != value) { Handlers._MouseHold = value; RaiseChanged(nameof(MouseHold), old, value); } }
        }

        /// <summary>Gets or sets the function called when dragged parts enter this element.</summary>
        public Action<InputEvent, GraphObject, GraphObject> MouseDragEnter
        {
            get => _EventHandlers?._MouseDragEnter;
            set { var old = MouseDragEnter; if (old != value) { Handlers._MouseDragEnter = value; RaiseChanged(nameof(MouseDragEnter), old, value); } }
        }

        /// <summary>Gets or sets the function called when dragged parts leave this element.</summary>
        public Action<InputEvent, GraphObject, GraphObject> MouseDragLeave
        {
            get => _EventHandlers?._MouseDragLeave;
            set { var old = MouseDragLeave; if (old != value) { Handlers._MouseDragLeave = value; RaiseChanged(nameof(MouseDragLeave), old, value); } }
        }

        /// <summary>Gets or sets the function called when dragged parts are dropped onto this element.</summary>
        public Action<InputEvent, GraphObject> MouseDrop
        {
            get => _EventHandlers?._MouseDrop;
            set { var old = MouseDrop; if (old != value) { Handlers._MouseDrop = value; RaiseChanged(nameof(MouseDrop), old, value); } }
        }

        /// <summary>Gets or sets the tooltip shown when the pointer rests over this element.</summary>
        public IShowHidable ToolTip
        {
            get => _EventHandlers?._ToolTip;
            set { var old = ToolTip; if (old != value) { Handlers._ToolTip = value; RaiseChanged(nameof(ToolTip), old, value); } }
        }

        /// <summary>Gets or sets the menu shown when this element is clicked with the right button.</summary>
        public IShowHidable ContextMenu
        {
            get => _EventHandlers?._ContextMenu;
            set { var old = ContextMenu; if (old != value) { Handlers._ContextMenu = value; RaiseChanged(nameof(ContextMenu), old, value); } }
        }

        /// <summary>Gets or sets the name of the cursor shown while the pointer is over this element ("" for the diagram's).</summary>
        public string Cursor
        {
            get => _Cursor;
            set { var old = _Cursor; if (old != value) { _Cursor = value ?? ""; RaiseChanged(nameof(Cursor), old, value); } }
        }

        /// <summary>
        /// Gives a copy of this element its own handler storage with the same handlers; CloneProtected calls this.
        /// </summary>
        internal void CloneEventHandlers(GraphObject copy)
        {
            copy._EventHandlers = _EventHandlers?.Copy();
        }

        /// <summary>
        /// The first element from this one up through its panels to its part for which get returns a value.
        /// </summary>
        internal GraphObject FindHandlerOwner<T>(Func<GraphObject, T> get) where T : class
        {
            for (var obj = this; obj != null; obj = obj.Panel)
            {
                if (get(obj) != null) return obj;
            }
            return null;
        }

        #endregion
    }
}
