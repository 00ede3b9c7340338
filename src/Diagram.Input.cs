using Northwoods.Go.WinForms;

namespace Northwoods.Go
{
    public partial class Diagram
    {
        #region input state

        internal bool _IsTouchOngoing;
        // The element under the pointer as StandardMouseOver last found it.
        internal GraphObject _HoveredObject;
        private Tool _CurrentTool;
        private ToolManager _ToolManager;
        private CommandHandler _CommandHandler;
        private string _CurrentCursor = "";
        private System.Windows.Forms.Timer _AutoScrollTimer;
        private Point _AutoScrollDelta;

        // Autoscroll starts this many view pixels from an edge and steps this many pixels each tick.
        private const double AutoScrollRegion = 16;
        private const int AutoScrollInterval = 60;
        // Wheel steps scroll by this many view pixels and zoom by this factor.
        private const double WheelScrollStep = 48;
        internal const double ZoomFactor = 1.05;

        /// <summary>Gets whether a held touch has raised MouseHold, so its release is no click.</summary>
        internal bool TapHeld { get; set; }

        /// <summary>Gets or sets the number of touch points at the last touch input.</summary>
        internal int LastTouchCount { get; set; }

        /// <summary>Gets or sets the function called when the pointer enters the diagram's control.</summary>
        public Action<InputEvent> MouseEnter { get; set; }

        /// <summary>Gets or sets the function called when the pointer leaves the diagram's control.</summary>
        public Action<InputEvent> MouseLeave { get; set; }

        /// <summary>Gets the handler of the keyboard commands.</summary>
        public CommandHandler CommandHandler => _CommandHandler ??= new CommandHandler { Diagram = this };

        /// <summary>Gets a copy of the last mouse-down input.</summary>
        public InputEvent FirstInput { get; } = new InputEvent();

        /// <summary>Gets or sets the latest input.</summary>
        public InputEvent LastInput { get; set; } = new InputEvent();

        /// <summary>Gets or sets the input before the latest one.</summary>
        public InputEvent PreviousInput { get; set; } = new InputEvent();

        /// <summary>Gets the tool that is started by default and that starts the other tools.</summary>
        public ToolManager ToolManager => _ToolManager ??= new ToolManager(this);

        /// <summary>
        /// Gets or sets the tool that receives the input; setting null goes back to the <see cref="ToolManager"/>.
        /// </summary>
        public Tool CurrentTool
        {
            get => _CurrentTool ?? ToolManager;
            set
            {
                var old = CurrentTool;
                var tool = value ?? ToolManager;
                if (old == tool) return;
                if (old.IsActive) old.DoDeactivate();
                old.CancelWaitAfter();
                old.DoStop();
                tool.Diagram = this;
                _CurrentTool = tool;
                tool.DoStart();
            }
        }

        /// <summary>Gets or sets whether the pointer is over the diagram's control.</summary>
        public bool IsMouseOverDiagram { get; set; }

        /// <summary>
        /// Gets or sets the name of the cursor shown over the diagram's control, such as "pointer", "move" or "copy".
        /// </summary>
        public string CurrentCursor
        {
            get => _CurrentCursor;
            set
            {
                value ??= "";
                if (_CurrentCursor == value) return;
                _CurrentCursor = value;
                if (Control != null) Control.Cursor = PlatformConverters.StringToCursor(value);
            }
        }

        #endregion

        #region input methods

        /// <summary>
        /// Makes a cursor known under a name that <see cref="CurrentCursor"/> and <see cref="GraphObject.Cursor"/> can use.
        /// </summary>
        public static void AddCustomCursor(string name, Cursor cursor)
        {
            PlatformConverters.AddCustomCursor(name, cursor);
        }

        internal void DoKeyDown()
        {
            CurrentTool.DoKeyDown();
        }

        internal void DoKeyUp()
        {
            CurrentTool.DoKeyUp();
        }

        internal void DoMouseMove()
        {
            CurrentTool.DoMouseMove();
        }

        /// <summary>
        /// The wheel scrolls vertically (horizontally with Shift); with Control held it zooms around the pointer.
        /// </summary>
        internal void DoMouseWheel()
        {
            var e = LastInput;
            if (e.Delta == 0) return;
            if (e.Control)
            {
                ZoomAround(e.Delta > 0 ? Scale * ZoomFactor : Scale / ZoomFactor, e.DocumentPoint);
            }
            else
            {
                var step = e.Delta * WheelScrollStep / Scale;
                var pos = Position;
                if (e.Shift)
                {
                    if (!AllowHorizontalScroll) return;
                    Position = new Point(pos.X - step, pos.Y);
                }
                else
                {
                    if (!AllowVerticalScroll) return;
                    Position = new Point(pos.X, pos.Y - step);
                }
            }
            // the wheel was used here, so the control does not pass it on
            e.Bubbles = false;
        }

        /// <summary>
        /// Sets the scale, keeping the document point at the same place in the view.
        /// </summary>
        internal void ZoomAround(double scale, Point docPt)
        {
            var before = TransformDocToView(docPt);
            Scale = scale;
            var after = TransformDocToView(docPt);
            var s = Scale;
            Position = new Point(Position.X + (after.X - before.X) / s, Position.Y + (after.Y - before.Y) / s);
        }

        /// <summary>
        /// Scrolls the view while the pointer is near an edge during a drag; <see cref="StopAutoScroll"/> ends it.
        /// </summary>
        internal void DoAutoScroll(Point viewPt)
        {
            var vb = ViewportBounds;
            var s = Scale;
            double w = vb.Width * s, h = vb.Height * s;
            double dx = 0, dy = 0;
            if (AllowHorizontalScroll)
            {
                if (viewPt.X >= 0 && viewPt.X < AutoScrollRegion) dx = -AutoScrollRegion / s;
                else if (viewPt.X <= w && viewPt.X > w - AutoScrollRegion) dx = AutoScrollRegion / s;
            }
            if (AllowVerticalScroll)
            {
                if (viewPt.Y >= 0 && viewPt.Y < AutoScrollRegion) dy = -AutoScrollRegion / s;
                else if (viewPt.Y <= h && viewPt.Y > h - AutoScrollRegion) dy = AutoScrollRegion / s;
            }
            if (dx == 0 && dy == 0)
            {
                StopAutoScroll();
                return;
            }
            _AutoScrollDelta = new Point(dx, dy);
            if (_AutoScrollTimer == null)
            {
                _AutoScrollTimer = new System.Windows.Forms.Timer { Interval = AutoScrollInterval };
                _AutoScrollTimer.Tick += (sender, args) => AutoScrollStep();
            }
            _AutoScrollTimer.Enabled = true;
        }

        private void AutoScrollStep()
        {
            if (Control == null || Control.IsDisposed)
            {
                StopAutoScroll();
                return;
            }
            var old = Position;
            Position = new Point(old.X + _AutoScrollDelta.X, old.Y + _AutoScrollDelta.Y);
            var moved = Position;
            if (moved == old)
            {
                // at the end of the document
                StopAutoScroll();
                return;
            }
            var e = LastInput;
            e.DocumentPoint = new Point(e.DocumentPoint.X + moved.X - old.X, e.DocumentPoint.Y + moved.Y - old.Y);
            CurrentTool.DoMouseMove();
        }

        internal void StopAutoScroll()
        {
            if (_AutoScrollTimer != null) _AutoScrollTimer.Enabled = false;
        }

        #endregion
    }
}
