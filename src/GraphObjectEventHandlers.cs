/*
 * Holds one slot for each kind of input or state-change handler that a GraphObject can have. Every
 * slot starts out null. Copy builds a new holder whose slots refer to the same handlers as this
 * one.
 */
using System;

namespace Northwoods.Go
{
    // An object that stores event handlers together, to conserve memory.
    internal class GraphObjectEventHandlers
    {
        /// <summary>
        /// Every field keeps its null initializer, so a new holder has no handlers until one is
        /// assigned.
        /// </summary>
        public GraphObjectEventHandlers()
        {
        }

        public GraphObjectEventHandlers Copy()
        {
            // Delegates are immutable, so copying the references is enough. A later += on either
            // holder's field replaces only that holder's delegate and leaves the other holder
            // unchanged.
            return new GraphObjectEventHandlers
            {
                _Click = _Click,
                _DoubleClick = _DoubleClick,
                _ContextClick = _ContextClick,
                _MouseEnter = _MouseEnter,
                _MouseLeave = _MouseLeave,
                _MouseOver = _MouseOver,
                _MouseHover = _MouseHover,
                _MouseHold = _MouseHold,
                _MouseDragEnter = _MouseDragEnter,
                _MouseDragLeave = _MouseDragLeave,
                _MouseDrop = _MouseDrop,
                _ActionDown = _ActionDown,
                _ActionMove = _ActionMove,
                _ActionUp = _ActionUp,
                _ActionCancel = _ActionCancel,
                _ToolTip = _ToolTip,  // yes, we don't clone tooltips and context menus
                _ContextMenu = _ContextMenu,
                _EnabledChanged = _EnabledChanged
            };
        }

        public Action<InputEvent, GraphObject> _Click = null;
        public Action<InputEvent, GraphObject> _DoubleClick = null;
        public Action<InputEvent, GraphObject> _ContextClick = null;
        /// <summary>
        /// Enter and leave handlers, here and for drag, take a second GraphObject argument, unlike
        /// the click-style handlers.
        /// </summary>
        public Action<InputEvent, GraphObject, GraphObject> _MouseEnter = null;
        public Action<InputEvent, GraphObject, GraphObject> _MouseLeave = null;
        public Action<InputEvent, GraphObject> _MouseOver = null;
        public Action<InputEvent, GraphObject> _MouseHover = null;
        public Action<InputEvent, GraphObject> _MouseHold = null;
        public Action<InputEvent, GraphObject, GraphObject> _MouseDragEnter = null;
        public Action<InputEvent, GraphObject, GraphObject> _MouseDragLeave = null;
        public Action<InputEvent, GraphObject> _MouseDrop = null;
        public Action<InputEvent, GraphObject> _ActionDown = null;
        public Action<InputEvent, GraphObject> _ActionMove = null;
        public Action<InputEvent, GraphObject> _ActionUp = null;
        public Action<InputEvent, GraphObject> _ActionCancel = null;
        public IShowHidable? _ToolTip = null;
        public IShowHidable? _ContextMenu = null;
        /// <summary>
        /// This is the only handler without an InputEvent; it receives just the object and a bool.
        /// </summary>
        public Action<GraphObject, bool> _EnabledChanged = null;
    }
}
