/*
 * Hosts a diagram in a Windows Forms control drawn through SkiaSharp. It turns WinForms mouse,
 * keyboard, drag-and-drop and resize events into the diagram's input model, and keeps two docked
 * scroll bars in step with the diagram's viewport. Most input handlers first build a shared
 * InputEvent through CommonEvent, which recycles the diagram's previous and last input objects.
 * They then call the matching method on the diagram or its current tool, and finally let
 * MaybeHandled mark non-bubbling events handled. Painting replays the picture held by the
 * SkiaSharp context. The constructor runs ConstructDiagram before InitDiagram because setup,
 * scroll bar wiring and the context all use Diagram; in design mode neither runs, Diagram stays
 * null and OnPaint draws a plain text placeholder instead.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Northwoods.Go.Tools;
using SkiaSharp;
using SkiaSharp.Views.Desktop;

namespace Northwoods.Go.WinForms
{
    /// <summary>
    /// This <c>SKControl</c> displays a <c>Diagram</c>.
    /// </summary>
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(DiagramControl), "Northwoods.Go.WinForms.DiagramControl.bmp")]
    public class DiagramControl : SKControl
    {
        /// <summary>
        /// Shared with the diagram through SetContext. OnPaintSurface reads its back color and
        /// recorded picture, and OnBackColorChanged writes the color into it. It is null until
        /// InitDiagram runs, so it stays null in design mode.
        /// </summary>
        internal ContextSkiaSharp _Context;
        /// <summary>
        /// Delegates kept so Dispose can detach exactly the handlers attached in InitScrollBars.
        /// </summary>
        private ScrollEventHandler _VertScrollHandler;
        private ScrollEventHandler _HorizScrollHandler;
        /// <summary>
        /// Line step of the scroll bars in pixels. The height feeds the vertical bar and the width
        /// feeds the horizontal bar, both as SmallChange and as the margin used in
        /// LayoutScrollBars.
        /// </summary>
        private System.Drawing.Size _ScrollSmallChange = new System.Drawing.Size(16, 16);
        /// <summary>
        /// Set while UpdateScrollBars changes bar values and visibility, so a nested call during
        /// that time returns at once instead of working with half-updated bars.
        /// </summary>
        private bool _UpdatingScrollBars;
        /// <summary>
        /// Client point of the last mouse move passed on; OnMouseMove drops a move to the same
        /// point.
        /// </summary>
        private System.Drawing.PointF _LastMovePt;
        /// <summary>
        /// Set by OnMouseDoubleClick and cleared by the next OnMouseUp, which then does nothing.
        /// WinForms raises MouseDoubleClick before the second release, so without this the tool's
        /// mouse-up would run twice for one double click.
        /// </summary>
        private bool _DoubleClickOngoing;

        /// <summary>
        /// Gets or sets the <see cref="Diagram"/> that this <c>DiagramControl</c> displays.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Diagram Diagram { get; set; }

        /// <summary>
        /// Initializes a new instance of the <c>DiagramControl</c> class.
        /// </summary>
        public DiagramControl()
        {
            // Set before any diagram or context exists, which is why OnBackColorChanged checks
            // _Context for null.
            BackColor = System.Drawing.Color.White;
            // In the designer no diagram is built, leaving Diagram null so OnPaint shows the
            // placeholder text and the other handlers that check for null do nothing.
            if (this.IsDesignMode()) return;
            ConstructDiagram();
            InitDiagram();
        }

        /// <summary>
        /// Derived classes in this assembly can override this to place a different Diagram instance
        /// before InitDiagram wires it to the control.
        /// </summary>
        private protected virtual void ConstructDiagram()
        {
            Diagram = new Diagram();
        }

        /// <summary>
        /// Wires the diagram built by ConstructDiagram to this control. It dereferences Diagram
        /// throughout, so it must run after that diagram exists.
        /// </summary>
        private protected void InitDiagram()
        {
            Diagram.WinFormsSetup(this);

            AllowDrop = true;  // let links be dragged into external panel or another diagram.

            // The bars are created hidden here, and LayoutScrollBars then records in the diagram
            // that neither bar is showing.
            InitScrollBars();
            LayoutScrollBars(false);
            Diagram._PixelRatio = 1;
            // Example: a monitor at 144 DPI gives a pixel ratio of 144 / 96 = 1.5, while the
            // standard 96 DPI gives 1.
            Diagram._PixelRatio = DeviceDpi / 96f;  // supports scaling that Windows Forms desktop apps normally won't do
            // The context starts with the control's current back color, converted for Skia inside
            // the context.
            _Context = new ContextSkiaSharp(BackColor);
            Diagram.SetContext(_Context);

            // Once the window handle exists, the control repaints and asks the diagram for a frame
            // right away, so the first picture does not wait for other input.
            HandleCreated += (sender, e) => { Refresh(); Diagram.RequestFrame(Diagram.Immediate); };
        }

        /// <summary>
        /// Creates both bars hidden, docked right and bottom with the system's standard thickness,
        /// and routes both Scroll events to the diagram's HandleScroll. The bars are added as child
        /// controls of this one.
        /// </summary>
        private protected void InitScrollBars()
        {
            _VScroll = new VScrollBar
                       {
                           Width = SystemInformation.VerticalScrollBarWidth,
                           SmallChange = ScrollSmallChange.Height,
                           Dock = DockStyle.Right,
                           RightToLeft = RightToLeft.No,
                           Visible = false
                       };
            _VertScrollHandler = Diagram.HandleScroll;
            _VScroll.Scroll += _VertScrollHandler;
            VerticalScrollBar = _VScroll;
            Controls.Add(_VScroll);
            _HScroll = new HScrollBar
                       {
                           Height = SystemInformation.HorizontalScrollBarHeight,
                           SmallChange = ScrollSmallChange.Width,
                           Dock = DockStyle.Bottom,
                           RightToLeft = RightToLeft.No,
                           Visible = false
                       };
            _HorizScrollHandler = Diagram.HandleScroll;
            _HScroll.Scroll += _HorizScrollHandler;
            HorizontalScrollBar = _HScroll;
            Controls.Add(_HScroll);            
        }

        private VScrollBar _VScroll;
        private HScrollBar _HScroll;

        internal VScrollBar VerticalScrollBar { get; set; }
        internal HScrollBar HorizontalScrollBar { get; set; }

        /// <summary>
        /// Setting a size equal to the current one does nothing. A new size with a zero or negative
        /// side throws ArgumentException before anything is stored. Otherwise the size is stored
        /// and pushed into the SmallChange of each bar that exists.
        /// </summary>
        internal System.Drawing.Size ScrollSmallChange
        {
            get => _ScrollSmallChange;
            set
            {
                if (_ScrollSmallChange != value)
                {
                    if (value.Width <= 0 || value.Height <= 0) throw new ArgumentException("New Size value for ScrollSmallChange must have positive dimensions");
                    _ScrollSmallChange = value;
                    var hsb = HorizontalScrollBar;
                    if (hsb != null)
                        if (hsb.SmallChange != _ScrollSmallChange.Width)
                            hsb.SmallChange = _ScrollSmallChange.Width;

                    var vsb = VerticalScrollBar;
                    if (vsb != null)
                        if (vsb.SmallChange != _ScrollSmallChange.Height)
                            vsb.SmallChange = _ScrollSmallChange.Height;
                }
            }
        }

        /// <summary>
        /// Release any resources that may have been allocated by this Diagram.
        /// </summary>
        /// <param name="disposing"><c>True</c> if this method was invoked explicitly.</param>
        [Undocumented]
        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first. Each bar is then detached from its stored handler,
            // disposed and forgotten, and the diagram gets Cleanup last. Because of the null
            // checks, a second Dispose call skips the bar work.
            base.Dispose( disposing );
            if (VerticalScrollBar != null)
            {
                VerticalScrollBar.Scroll -= _VertScrollHandler;
                _VertScrollHandler = null;    // dispose of these event handler references
                VerticalScrollBar.Dispose();
                VerticalScrollBar = null;
            }
            if (HorizontalScrollBar != null)
            {
                HorizontalScrollBar.Scroll -= _HorizScrollHandler;
                _HorizScrollHandler = null;  // dispose of these event handler references
                HorizontalScrollBar.Dispose();
                HorizontalScrollBar = null;
            }
            Diagram?.Cleanup();
        }

        /// <summary>
        /// Raises the <see cref="E:PaintSurface" /> event.
        /// </summary>
        /// <param name="e">The <see cref="SKPaintSurfaceEventArgs" /> instance containing the event data.</param>
        [Undocumented]
        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);

            if (Diagram == null)
            {
                return;
            }

            // Painting clears to the context's color, replays the picture the context last
            // recorded (if any), then outlines the canvas with the shared border paint.
            var canvas = e.Surface.Canvas;

            // The context's color is used rather than BackColor; OnBackColorChanged keeps the two
            // equal.
            canvas.Clear(_Context._BackColor);
            if (_Context._Picture != null)
            {
                canvas.DrawPicture(_Context._Picture);
            }

            // draw a border around the CanvasSize area
            canvas.DrawRect(0, 0, CanvasSize.Width, CanvasSize.Height, _BorderPaint);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Paint" /> event.
        /// </summary>
        /// <param name="e">A <see cref="PaintEventArgs"/> that contains the event data.</param>
        [Undocumented]
        protected override void OnPaint(PaintEventArgs e)
        {
            // The placeholder is drawn only when Diagram is null, which is the design-mode case; a
            // live diagram is shown through OnPaintSurface.
            base.OnPaint(e);

            // draw a very simple "design mode" display if there is no Diagram
            if (Diagram != null)
            {
                return;
            }

            var g = e.Graphics;
            g.Clear(BackColor);
            // Draws the control's Text in black at 15,15 on a background cleared to BackColor.
            g.DrawString(Text, Font, System.Drawing.Brushes.Black, 15, 15);
        }

        /// <summary>
        /// Raise the <see cref="System.Windows.Forms.Control.Resize"/> event.
        /// </summary>
        /// <param name="e">Empty eventargs.</param>
        [Undocumented]
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (Diagram == null)
            {
                return;
            }

            // Before the diagram's initial layout has completed, a resize is applied to the
            // diagram immediately; after that it goes through ResizeLater.
            if (Diagram.IsInitialLayoutCompleted)
            {
                Diagram.ResizeLater();
            }
            else
            {
                Diagram.ImmediateResize();
            }
        }

        /// <summary>
        /// Raise the <see cref="System.Windows.Forms.Control.BackColorChanged" /> event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        [Undocumented]
        protected override void OnBackColorChanged(EventArgs e)
        {
            // _Context is null while the constructor sets the first BackColor and in design mode,
            // so the copy is skipped then; the context built in InitDiagram takes the color at
            // creation.
            if (_Context != null)
                _Context._BackColor = BackColor.ToSKColor();

            base.OnBackColorChanged(e);
        }

        /// <summary>
        /// A single stroke paint shared by all instances, using the system window-frame color. With
        /// no stroke width set, Skia draws it as a hairline.
        /// </summary>
        private static readonly SKPaint _BorderPaint = new SKPaint()
        {
            IsAntialias = true,
            Color = SystemPens.WindowFrame.Color.ToSKColor(),
            IsStroke = true,
        };

        /// <summary>
        /// Builds the InputEvent for one WinForms event by recycling objects. The object that was
        /// PreviousInput becomes the new LastInput and is overwritten, while the old LastInput
        /// becomes PreviousInput. Only two objects circulate, so a reference kept to LastInput is
        /// rewritten two events later.
        /// </summary>
        private InputEvent CommonEvent(EventArgs e, string eventType)
        {
            var evt = Diagram.PreviousInput;
            Diagram.PreviousInput = Diagram.LastInput;
            Diagram.LastInput = evt;

            evt.Diagram = Diagram;
            evt.Event = e;
            evt.EventType = eventType;
            // Events without a pointer position, such as key events, carry forward the points of
            // the event before this one; mouse and drag events overwrite them below.
            evt.ViewPoint = Diagram.PreviousInput.ViewPoint;
            evt.DocumentPoint = Diagram.PreviousInput.DocumentPoint;

            // Modifier bits are Control = 1, Alt = 2 and Shift = 4; for example, Ctrl+Shift gives
            // 1 + 4 = 5.
            int modifiers = 0;
            if (e is MouseEventArgs mouseEvent)
            {
                // X and Y are client pixels. TransformMousePoint turns them into document
                // coordinates, and the view point is derived back from that document point.
                evt.DocumentPoint = Diagram.TransformMousePoint(new Point(mouseEvent.X, mouseEvent.Y));
                evt.ViewPoint = Diagram.TransformDocToView(evt.DocumentPoint);

                // Mouse event arguments carry no key state, so the static ModifierKeys is read at
                // the moment the handler runs.
                if ((ModifierKeys & Keys.Control) != 0)
                    modifiers++;

                if ((ModifierKeys & Keys.Alt) != 0)
                    modifiers += 2;

                if ((ModifierKeys & Keys.Shift) != 0)
                    modifiers += 4;

                // Button names the button that caused the event: 0 for left, 1 for middle, 2 for
                // right. Any other value, including none or an extra button, stays 0.
                int button = 0;
                if (mouseEvent.Button == MouseButtons.Left)
                    button = 0;
                if (mouseEvent.Button == MouseButtons.Middle)
                    button = 1;
                if (mouseEvent.Button == MouseButtons.Right)
                    button = 2;
                evt.Button = button;
                // Buttons is a bit set of all buttons held: left 1, right 2, middle 4. Only exact
                // combinations of these three match, so also holding an extra button leaves it 0.
                // Example: left and middle held gives 5.
                int buttons = 0;
                if (MouseButtons == MouseButtons.Left)
                    buttons = 1;
                if (MouseButtons == MouseButtons.Right)
                    buttons = 2;
                if (MouseButtons == (MouseButtons.Left | MouseButtons.Right))
                    buttons = 3;
                if (MouseButtons == MouseButtons.Middle)
                    buttons = 4;
                if (MouseButtons == (MouseButtons.Middle | MouseButtons.Left))
                    buttons = 5;
                if (MouseButtons == (MouseButtons.Middle | MouseButtons.Right))
                    buttons = 6;
                if (MouseButtons == (MouseButtons.Middle | MouseButtons.Left | MouseButtons.Right))
                    buttons = 7;
                evt.Buttons = buttons;
            }
            else if (e is KeyEventArgs keyEvent)
            {
                if (keyEvent.Control)
                    modifiers++;

                if (keyEvent.Alt)
                    modifiers += 2;

                if (keyEvent.Shift)
                    modifiers += 4;
            }
            else if (e is DragEventArgs dragEvent)
            {
                // Drag coordinates arrive in screen pixels, so they are converted to client pixels
                // before the same document transform used for mouse events.
                var p = PointToClient(new System.Drawing.Point(dragEvent.X, dragEvent.Y));
                evt.DocumentPoint = Diagram.TransformMousePoint(new Point(p.X, p.Y));
                evt.ViewPoint = Diagram.TransformDocToView(evt.DocumentPoint);

                // KeyState bits follow the Windows drag state, with 4 for Shift, 8 for Control and
                // 32 for Alt. They are mapped onto the same 1, 2, 4 modifier code used for mouse
                // and key events.
                if ((dragEvent.KeyState & 32) != 0)
                    modifiers += 2;

                if ((dragEvent.KeyState & 4) != 0)
                    modifiers += 4;

                if ((dragEvent.KeyState & 8) != 0)
                    modifiers += 1;

                // Button is always reported as left. Buttons reads KeyState bits 1 for left, 2 for
                // right and 16 for middle, and each later test overrides the earlier ones.
                // Example: KeyState 17 (left and middle) matches 1, then 16, then 17, ending at 5.
                // With no button bit set, the default of 1 remains.
                evt.Button = 0;
                int buttons = 1;
                if ((dragEvent.KeyState & 1) == 1)
                    buttons = 1;
                if ((dragEvent.KeyState & 2) == 2)
                    buttons = 2;
                if ((dragEvent.KeyState & 3) == 3)
                    buttons = 3;
                if ((dragEvent.KeyState & 16) == 16)
                    buttons = 4;
                if ((dragEvent.KeyState & 17) == 17)
                    buttons = 5;
                if ((dragEvent.KeyState & 18) == 18)
                    buttons = 6;
                if ((dragEvent.KeyState & 19) == 19)
                    buttons = 7;
                evt.Buttons = buttons;
            }
            // Shared fields are reset to neutral values; each calling handler then sets Down, Up,
            // ClickCount, Delta or Bubbles as its event requires.
            evt.Modifiers = modifiers;
            evt.Down = false;
            evt.Up = false;
            evt.ClickCount = 1;
            evt.Delta = 0;
            evt.Handled = false;
            evt.Bubbles = false;
            evt.Timestamp = DateTime.Now;
            evt.IsMultiTouch = false;
            evt.TargetDiagram = Diagram;
            evt.TargetElement = null;
            return evt;
        }
        
        /// <summary>
        /// Handle the <see cref="InputEvent.MouseDown"/> event from the <see cref="Diagram"/>.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        [Undocumented]
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Every handler returns at once when the diagram is disabled, before building an input
            // event.
            if (!Diagram.IsEnabled) return;
            Diagram.IsMouseOverDiagram = true;
            // While the diagram records a touch in progress, a mouse press is dropped before any
            // input event is built.
            if (Diagram._IsTouchOngoing)
            {
                PreventDefault(e);
                return;
            }
            var evt = CommonEvent(e, "mousedown");
            evt.Down = true;
            // Passes the WinForms click count, which is 2 on the second press of a double click.
            evt.ClickCount = e.Clicks;
            // FirstInput receives a copy of this press before DoMouseDown runs, so both LastInput
            // and FirstInput describe it during the tool call.
            evt.Clone(Diagram.FirstInput);
            Diagram.CurrentTool.DoMouseDown();
            // A middle-button press still reaches the current tool, but it returns before
            // MaybeHandled and the base call, so the control's own MouseDown event is not raised
            // for it.
            if (e.Button == MouseButtons.Middle)
            {
                PreventDefault(e);
                return;
            }
            MaybeHandled(evt, e);
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Handle the <see cref="InputEvent.MouseMove"/> event from the <see cref="Diagram"/>.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        [Undocumented]
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!Diagram.IsEnabled) return;
            Diagram.IsMouseOverDiagram = true;
            if (_LastMovePt == e.Location) return;  // void during a paint operation
            _LastMovePt = e.Location;

            var evt = this.CommonEvent(e, "mousemove");
            Diagram.CurrentTool.DoMouseMove();
            // Once the pointer has moved beyond the tool's drag size, the diagram's touch count is
            // reset to zero.
            if (Diagram.CurrentTool.IsBeyondDragSize()) Diagram.LastTouchCount = 0;
            MaybeHandled(evt, e);
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Handle the <see cref="InputEvent.MouseUp"/> event from the <see cref="Diagram"/>.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        [Undocumented]
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (!Diagram.IsEnabled) return;
            if (_DoubleClickOngoing)
            {
                _DoubleClickOngoing = false; // event already handled by MouseDoubleClick
                return;
            }
            // When a touch is recorded, a right-button release is swallowed, and a release with no
            // button clears the touch flag before normal handling continues.
            if (Diagram._IsTouchOngoing)
            {
                if (e.Button == MouseButtons.Right)
                {
                    PreventDefault(e);
                    return;
                }
                if (e.Button == MouseButtons.None)
                {
                    Diagram._IsTouchOngoing = false;
                }
            }
            // While a tap is held, the release is dropped entirely and the tool never sees it.
            if (Diagram.TapHeld)
            {
                PreventDefault(e);
                return;
            }
            Diagram.IsMouseOverDiagram = true;
            var evt = this.CommonEvent(e, "mouseup");
            evt.Up = true;
            evt.ClickCount = e.Clicks;
            // Marked as bubbling, so unless the tool clears Bubbles, MaybeHandled leaves the
            // WinForms event unmarked.
            evt.Bubbles = true;
            evt.TargetDiagram = Diagram;
            Diagram.CurrentTool.DoMouseUp();
            // Any auto-scrolling is stopped after the tool has handled the release.
            Diagram.StopAutoScroll();
            MaybeHandled(evt, e);
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Handle the <see cref="InputEvent.MouseDoubleClick"/> event from the <see cref="Diagram"/>.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        [Undocumented]
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (!Diagram.IsEnabled) return;
            Diagram.IsMouseOverDiagram = true;
            // The double click reaches the tool as a mouse-up whose ClickCount comes from
            // e.Clicks. The flag set below makes OnMouseUp drop the release that WinForms raises
            // right after this event.
            var evt = this.CommonEvent(e, "mouseup");
            evt.Up = true;
            evt.ClickCount = e.Clicks;
            evt.Bubbles = true;
            evt.TargetDiagram = Diagram;
            Diagram.CurrentTool.DoMouseUp();
            Diagram.StopAutoScroll();
            _DoubleClickOngoing = true;
            MaybeHandled(evt, e);
            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// Handle the <see cref="InputEvent.MouseWheel"/> event from the <see cref="Diagram"/>.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        [Undocumented]
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (!Diagram.IsEnabled) return;
            var evt = CommonEvent(e, "mousewheel");
            evt.Bubbles = true;
            // here, Delta is only positive (upward) or negative (downward), no actual distance
            evt.Delta = e.Delta > 0 ? 1 : -1;
            // The diagram itself, not the current tool, receives the wheel through DoMouseWheel,
            // reading the reduced direction from LastInput.
            evt.DeltaMode = 0;
            Diagram.DoMouseWheel();
            MaybeHandled(evt, e);
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Handle the <see cref="InputEvent.MouseEnter"/> event from the <see cref="Diagram"/>.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        [Undocumented]
        protected override void OnMouseEnter(EventArgs e)
        {
            if (!Diagram.IsEnabled) return;
            // The diagram's MouseEnter callback is raised before the current tool's
            // StandardMouseOver runs.
            var evt = CommonEvent(e, "mouseenter");
            Diagram.MouseEnter?.Invoke(evt); // raise event
            Diagram.CurrentTool.StandardMouseOver();
            MaybeHandled(evt, e);
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Handle the <see cref="InputEvent.MouseLeave"/> event from the <see cref="Diagram"/>.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        [Undocumented]
        protected override void OnMouseLeave(EventArgs e)
        {
            if (!Diagram.IsEnabled) return;
            // While a drag has been carried outside this control, the leave is ignored, so
            // IsMouseOverDiagram and the tool's state stay as they are.
            if (Diagram.ToolManager.DraggingTool.IsDragOutStarted) return;
            Diagram.IsMouseOverDiagram = false;
            var evt = CommonEvent(e, "mouseleave");
            var tool = Diagram.CurrentTool;
            // On leave the order is reversed from enter: the tool's CancelWaitAfter and
            // StandardMouseOver run before the diagram's MouseLeave callback is raised.
            tool.CancelWaitAfter();
            tool.StandardMouseOver();
            Diagram.MouseLeave?.Invoke(evt); // raise event
            MaybeHandled(evt, e);
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Handle the PreviewKeyDown event, marking the arrow keys as input keys.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        [Undocumented]
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e) {
            // mark the arrow keys as input keys so that OnKeyDown receives them
            var key = e.KeyCode;
            // Only the four arrow keys are marked; every other key keeps WinForms' default choice
            // of whether it counts as an input key.
            if (key == Keys.Left || key == Keys.Up || key == Keys.Right || key == Keys.Down)
                e.IsInputKey = true;

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Handle the <see cref="InputEvent.KeyDown"/> event from the <see cref="Diagram"/>.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        [Undocumented]
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (!Diagram.IsEnabled) return;
            var evt = CommonEvent(e, "keydown");
            // The key code is translated by CanonicalizeKey before DoKeyDown reads the event from
            // LastInput.
            evt.Key = CanonicalizeKey(e.KeyCode);
            evt.Down = true;
            Diagram.DoKeyDown();
            MaybeHandled(evt, e);
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Handle the <see cref="InputEvent.KeyUp"/> event from the <see cref="Diagram"/>.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        [Undocumented]
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (!Diagram.IsEnabled) return;
            var evt = CommonEvent(e, "keyup");
            evt.Key = CanonicalizeKey(e.KeyCode);
            evt.Up = true;
            Diagram.DoKeyUp();
            MaybeHandled(evt, e);
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Maps WinForms key codes to names. Backspace, the arrows and the page keys get fixed
        /// spellings, and every other code not listed uses its enum name in upper case. So Keys.A
        /// gives "A", Keys.Escape gives "ESCAPE" and Keys.D5 gives "D5". Only space, the two 0 keys
        /// and the minus and plus keys become the character itself.
        /// </summary>
        private string CanonicalizeKey(Keys key)
        {
            return key switch
            {
                Keys.Back => "BACKSPACE",
                Keys.Up => "ARROWUP",
                Keys.Down => "ARROWDOWN",
                Keys.Left => "ARROWLEFT",
                Keys.Right => "ARROWRIGHT",
                Keys.PageUp => "PAGEUP",
                Keys.PageDown => "PAGEDOWN",
                Keys.Space => " ",
                Keys.Subtract or Keys.OemMinus => "-",
                Keys.Add or Keys.Oemplus => "+",
                Keys.D0 or Keys.NumPad0 => "0",
                _ => key.ToString().ToUpperInvariant(),
            };
        }

        /// <summary>
        /// Handle the DragDrop event, finishing the drag in the source diagram.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        [Undocumented]
        protected override void OnDragDrop(DragEventArgs e)
        {
            if (!Diagram.IsEnabled) return;
            // Nothing happens unless DraggingTool reports a current diagram.
            var diagram = DraggingTool._CurrentDiagram;
            if (diagram == null) return;
            // The drop completes the drag in the diagram that started it: that diagram's tool gets
            // DoMouseUp and its auto-scroll stops, even when the drop lands on a different
            // control. The input event itself is built on this control's diagram.
            var source = DraggingTool._Source?.Diagram;  // the source of the drag-n-drop
            if (source != null)
            {
                source.IsMouseOverDiagram = true;
                var evt = CommonEvent(e, "dragdrop");
                evt.Up = true;
                evt.Bubbles = true;
                source.CurrentTool.DoMouseUp();
                source.StopAutoScroll();
            }
            base.OnDragDrop(e);
        }

        /// <summary>
        /// Handle the DragOver event, forwarding the movement to the source diagram.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        [Undocumented]
        protected override void OnDragOver(DragEventArgs e)
        {
            if (!Diagram.IsEnabled) return;
            // Without a current dragging diagram the handler returns before setting Effect, so
            // drags that this library did not start keep the effect WinForms gave them.
            var diagram = DraggingTool._CurrentDiagram;
            if (diagram == null) return;
            var source = DraggingTool._Source?.Diagram;  // the source of the drag-n-drop
            if (source != null) // send mousemove to source tool for scrolling/panning if needed
            {
                source.IsMouseOverDiagram = true;
                CommonEvent(e, "dragover");
                source.CurrentTool.DoMouseMove();
                // The same drag-size rule as in OnMouseMove, applied to the source diagram.
                if (source.CurrentTool.IsBeyondDragSize()) source.LastTouchCount = 0;
            }
            e.Effect = DragDropEffects.Move;  // required to see a cursor enabled
            // Only the cursor name "copy" switches the effect to Copy; any other cursor leaves
            // Move.
            if (Diagram.CurrentCursor == "copy")
                e.Effect = DragDropEffects.Copy;
            base.OnDragOver(e);
        }

        /// <summary>
        /// Handle the DragEnter event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        [Undocumented]
        protected override void OnDragEnter(DragEventArgs e) {
            if (!Diagram.IsEnabled) return;
            if (DraggingTool._CurrentDiagram == null) return;
            // The event is built from this control's diagram but handed to the diagram the
            // dragging tool works in, which then runs its own DoMouseMove. When that is another
            // diagram, it receives a point computed by this control's transforms.
            var evt = CommonEvent(e, "dragenter");
            evt.TargetDiagram = Diagram;
            DraggingTool._CurrentDiagram.LastInput = evt;
            DraggingTool._CurrentDiagram.DoMouseMove();
            base.OnDragEnter(e);
        }

        /// <summary>
        /// Handle the DragLeave event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        [Undocumented]
        protected override void OnDragLeave(EventArgs e) {
            if (!Diagram.IsEnabled) return;
            if (DraggingTool._CurrentDiagram == null) return;
            // Mirrors OnMouseLeave for drags leaving the control, but without raising the
            // diagram's MouseLeave callback.
            Diagram.IsMouseOverDiagram = false;
            CommonEvent(e, "dragleave");
            var tool = Diagram.CurrentTool;
            tool.CancelWaitAfter();
            tool.StandardMouseOver();
            base.OnDragLeave(e);
        }

        /// <summary>
        /// Handle the QueryContinueDrag event, cancelling the current tool when the drag is cancelled.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        [Undocumented]
        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
        {
            if (!Diagram.IsEnabled) return;
            // Only a cancel action acts here: the current tool of this control's diagram gets
            // DoCancel. Continue and drop actions pass straight to the base.
            var diagram = DraggingTool._CurrentDiagram;
            if (diagram == null) return;
            // Handle pressing ESC => cancel drag-n-drop
            if (e.Action == DragAction.Cancel)
            {
                // this automatically stops the drop source "drag and drop" operation, no need for setting e.Action
                Diagram.CurrentTool.DoCancel();
            }
            base.OnQueryContinueDrag(e);
        }

        /// <summary>
        /// Handle the GiveFeedback event, turning off the default cursors.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        [Undocumented]
        protected override void OnGiveFeedback(GiveFeedbackEventArgs e) {
            // need custom cursors for move/copy/delete
            e.UseDefaultCursors = false;
            base.OnGiveFeedback(e);
        }

#pragma warning disable IDE0060 // unused parameter
        private void PreventDefault(MouseEventArgs e)
        {
            
        }
#pragma warning restore IDE0060 // unused parameter

        /// <summary>
        /// When the input event does not bubble, it sets Handled on HandledMouseEventArgs, which
        /// WinForms uses for wheel events and which stops the wheel from being passed to the parent
        /// control. It then returns false. A bubbling event is left alone and true is returned.
        /// </summary>
        private bool MaybeHandled(InputEvent n, EventArgs e)
        {
            if (!n.Bubbles)
            {
                if (e is HandledMouseEventArgs args)
                {
                    args.Handled = true;
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the LargeChange of each visible bar to its length less one small step, but never
        /// less than one step. Example: a 300-pixel bar with 16-pixel steps gets 284, and a
        /// 20-pixel bar gets 16. Hidden bars keep their old LargeChange. Visibility is copied into
        /// the diagram's flags, and _InvalidScrollBars is cleared at the end.
        /// </summary>
        internal void LayoutScrollBars(bool update)
        {
            var vsb = VerticalScrollBar;
            if (vsb != null)
            {
                if (vsb.Visible)
                {
                    var ss = ScrollSmallChange.Height;
                    vsb.LargeChange = Math.Max(ss, vsb.Height - ss);
                }
                Diagram._HasVScroll = vsb.Visible;
            }
            var hsb = HorizontalScrollBar;
            if (hsb != null)
            {
                if (hsb.Visible)
                {
                    var ss = ScrollSmallChange.Width;
                    hsb.LargeChange = Math.Max(ss, hsb.Width - ss);
                }
                Diagram._HasHScroll = hsb.Visible;
            }
            Diagram._InvalidScrollBars = false;
        }

        /// <summary>
        /// Works in view pixels. It runs the document bounds' corners and the diagram's Position
        /// through TransformDocToView, decides which bars are needed, then sets each bar's range
        /// and value and shows or hides it. LayoutScrollBars runs again only when some bar's
        /// visibility changed.
        /// </summary>
        internal virtual void UpdateScrollBars()
        {
            if (_UpdatingScrollBars) return;

            var hsb = HorizontalScrollBar;
            var vsb = VerticalScrollBar;
            if (vsb == null && hsb == null) return;

            var r = Diagram.DocumentBounds;
            // Returns only when all four bounds are NaN; a rectangle with only some NaN parts goes
            // on.
            if (double.IsNaN(r.X) && double.IsNaN(r.Y) && double.IsNaN(r.Width) &&
                double.IsNaN(r.Height)) return;

            var p = r.Position;
            var s = r.Size;
            var oPosW = r.Position.Offset(s.Width, s.Height);
            // oX, oY and oRight, oBottom are the content's corners in view pixels; normalX and
            // normalY are the diagram's Position on the same axes.
            var oX = Diagram.TransformDocToView(p).X;
            var oY = Diagram.TransformDocToView(p).Y;
            var oRight = Diagram.TransformDocToView(oPosW).X;
            var oBottom = Diagram.TransformDocToView(oPosW).Y;
            var oPos = Diagram.Position;
            var normalX = Diagram.TransformDocToView(oPos).X;
            // When the diagram position gives NaN, fall back to a content edge so the comparisons
            // below stay defined.
            if (double.IsNaN(normalX))
                normalX = oX;
            var normalY = Diagram.TransformDocToView(oPos).Y;
            if (double.IsNaN(normalY))
                normalY = oY;

            // A negative client size is treated as zero.
            var cs = ClientSize;
            if (cs.Width < 0) cs.Width = 0;
            if (cs.Height < 0) cs.Height = 0;

            // A bar is wanted when the content is longer than that client side, or when the
            // position lies before the content's start or beyond its end less one client length.
            // It is shown only if the diagram also has and allows scrolling in that direction.
            var vertical = oBottom - oY > cs.Height || (normalY > oY || normalY < oBottom - cs.Height);
            var needVert = vsb != null && vertical && Diagram.HasVerticalScrollbar &&
                           Diagram.AllowVerticalScroll;

            var horizontal = oRight - oX > cs.Width || (normalX > oX || normalX < oRight - cs.Width);
            var needHorz = hsb != null && horizontal && Diagram.HasHorizontalScrollbar &&
                           Diagram.AllowHorizontalScroll;

            // Showing one bar takes space from the other axis, so the client size shrinks by each
            // needed bar's thickness and the test is repeated once. Example: a 400 by 300 client
            // with 390 by 500 content needs a vertical bar; with a 17-pixel bar the width drops to
            // 383, so the second pass also asks for a horizontal bar.
            if (needVert)
            {
                if (vsb != null)
                {
                    cs.Width -= vsb.Width;
                }
                cs.Width = Math.Max(0, cs.Width);
            }
            if (needHorz)
            {
                if (hsb != null)
                {
                    cs.Height -= hsb.Height;
                }
                cs.Height = Math.Max(0, cs.Height);
            }

            vertical = oBottom - oY > cs.Height || (normalY > oY || normalY < oBottom - cs.Height);
            needVert = vsb != null && vertical && Diagram.HasVerticalScrollbar &&
                       Diagram.AllowVerticalScroll;

            horizontal = oRight - oX > cs.Width || (normalX > oX || normalX < oRight - cs.Width);
            needHorz = hsb != null && horizontal && Diagram.HasHorizontalScrollbar &&
                       Diagram.AllowHorizontalScroll;

            _UpdatingScrollBars = true;
            bool changedVisibility = false;
            if (vsb != null)
            {
                // When the content is longer than the viewport, the position is pulled back so the
                // viewport does not run past the content's end; it is then raised to at least the
                // content's start. Example: oY 0, oBottom 1000 and a height of 300 give an
                // expected value of 700, so a normalY of 850 becomes 700.
                var expected = (int)oBottom - cs.Height;
                if (normalY > expected && expected > oY)
                {
                    normalY = expected;
                }
                if (normalY < oY)
                {
                    normalY = oY;
                }
                // Maximum is the larger of the content end and the viewport end, less 12, and
                // never below the position, so setting Value afterwards stays within range.
                // Example: oBottom 1000, normalY 700 and a client height of 300 give 1000 - 12 =
                // 988.
                var maximum = (int)Math.Max(oBottom, normalY + cs.Height) - 12;
                maximum = (int)Math.Max(maximum, normalY);
                if (vsb.Minimum != oY)
                {
                    vsb.Minimum = (int)oY;
                }
                // When the current Value is above the new maximum, Value is first moved to the
                // position while the old, larger Maximum still allows it. The position lies
                // between the new Minimum and the new maximum, and WinForms throws when Value is
                // set outside Minimum to Maximum. Maximum then shrinks, and Value is set again if
                // it still differs. Each Value write is mirrored in _ScrollTop.
                if (vsb.Value > maximum && vsb.Value != normalY)
                {
                    Diagram._ScrollTop = vsb.Value = (int)normalY;
                }
                if (vsb.Maximum != maximum)
                {
                    vsb.Maximum = maximum;
                }
                if (vsb.Value != normalY)
                {
                    Diagram._ScrollTop = vsb.Value = (int)normalY;
                }
                if (vsb.Visible != needVert)
                    changedVisibility = true;
                Diagram._HasVScroll = vsb.Visible = needVert;
                // Visible follows the full test, while Enabled follows only whether the content
                // calls for scrolling, regardless of the diagram's scrollbar settings.
                vsb.Enabled = vertical;
            }
            if (hsb != null)
            {
                // Repeats the vertical steps for the horizontal bar, using oX, oRight and the
                // client width, and writing _ScrollLeft.
                var expected = (int)oRight - cs.Width;
                if (normalX > expected && expected > oX)
                {
                    normalX = expected;
                }
                if (normalX < oX)
                {
                    normalX = oX;
                }
                var maximum = (int)Math.Max(oRight, normalX + cs.Width) - 12;
                maximum = (int)Math.Max(maximum, normalX);
                if (hsb.Minimum != oX)
                {
                    hsb.Minimum = (int)oX;
                }
                if (hsb.Value > maximum && hsb.Value != normalX)
                {
                    Diagram._ScrollLeft = hsb.Value = (int)normalX;
                }
                if (hsb.Maximum != maximum)
                {
                    hsb.Maximum = maximum;
                }
                if (hsb.Value != normalX)
                {
                    Diagram._ScrollLeft = hsb.Value = (int)normalX;
                }
                if (hsb.Visible != needHorz)
                    changedVisibility = true;
                Diagram._HasHScroll = hsb.Visible = needHorz;
                hsb.Enabled = horizontal;
            }
            // The guard is cleared before LayoutScrollBars runs, which recomputes LargeChange for
            // the bars' new visibility.
            _UpdatingScrollBars = false;
            if (changedVisibility)
                LayoutScrollBars(false);
        }
    }
}
