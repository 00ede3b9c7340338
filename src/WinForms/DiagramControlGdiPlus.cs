/*
 * Hosts a Diagram inside a WinForms control. The constructor creates the Diagram first, because
 * DiagramInit binds it to the control, adds hidden scroll bars wired to Diagram.HandleScroll, sets
 * the pixel ratio from the screen DPI and attaches a GDI+ context. Painting copies that context's
 * bitmap onto the control and then draws the border. Mouse, key and drag handlers funnel WinForms
 * events through CommonEvent into the Diagram's two reused InputEvent objects before calling the
 * current tool. UpdateScrollBars sizes both bars from DocumentBounds in view coordinates, while
 * LayoutScrollBars reconciles the display area and the Diagram's scroll flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Northwoods.Go.Tools;
using Northwoods.Go.Models;

namespace Northwoods.Go.WinForms
{

  #region DiagramControlGdiPlus

  // Implements a diagram panel for drawing and interacting with Diagrams, with no page support.
  [ToolboxItem(false)]
  internal class DiagramControlGdiPlus : Control
  {
    /// <summary>
    /// The Diagram must be assigned before DiagramInit runs, since every step there reads or writes
    /// it.
    /// </summary>
    public DiagramControlGdiPlus()
    {
      // These styles make the control paint itself, buffer drawing off-screen, skip separate
      // background erasing and repaint whenever it is resized.
      SetStyle(ControlStyles.UserPaint |
               ControlStyles.ResizeRedraw |
               ControlStyles.AllPaintingInWmPaint |
               ControlStyles.DoubleBuffer,
               true);
      Diagram = new Diagram();

      DiagramInit();

      // Diagram.Immediate runs only after the native window handle exists, which is later than
      // construction.
      HandleCreated += (sender, e) =>
      {
        Diagram.Immediate();
      };
    }

    // Allows internal users to change the diagram representing this diagram panel.
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Diagram Diagram { get; set; }

    /// <summary>
    /// Rendering surface shared with the Diagram. OnPaint blits its UnderlyingBitmap and
    /// OnBackColorChanged pushes new colors into it. It stays null until DiagramInit assigns it,
    /// which is why OnBackColorChanged checks it.
    /// </summary>
    internal ContextGdiPlus Context;

    // Mono's Control has no DeviceDpi, so the screen's DPI is read from a Graphics of this control.
    private new int DeviceDpi { get { using var g = CreateGraphics(); return (int)Math.Round(g.DpiX); } }

    /// <summary>
    /// The order matters: scroll bars are created before LayoutScrollBars reads them, and the pixel
    /// ratio is set before the context is created and attached.
    /// </summary>
    private protected void DiagramInit()
    {
      Diagram.WinFormsSetup(this);

      AllowDrop = true;

      InitScrollBars();

      Diagram._PixelRatio = 1.0;
      // For example, a 144 DPI screen gives 144 / 96 = 1.5, and a 96 DPI screen gives 1.0.
      Diagram._PixelRatio = DeviceDpi / 96f;

      // Both bars are still hidden here, so the display rectangle becomes the whole client
      // rectangle.
      LayoutScrollBars(false);

      Context = new ContextGdiPlus(BackColor);
      Diagram.SetContext(Context);
    }

    #region Layout
    /// <summary>
    /// Placeholder value that DiagramInit replaces through its LayoutScrollBars call.
    /// </summary>
    private Rectangle _DisplayRectangle = new Rectangle(1, 1, -999999, -999999);

    /// <summary>
    /// Starts at the FixedSingle size so that it matches the default of _BorderStyle without
    /// calling UpdateBorderWidths.
    /// </summary>
    private System.Drawing.Size _BorderSize = SystemInformation.BorderSize;
    private BorderStyle _BorderStyle = BorderStyle.FixedSingle;
    private Border3DStyle _Border3DStyle = Border3DStyle.Etched;

    [Category("Appearance")]
    [DefaultValue(BorderStyle.FixedSingle)]
    [Description("The border style for this diagram.")]
    public virtual BorderStyle BorderStyle
    {
      get
      {
        return _BorderStyle;
      }
      set
      {
        // Assigning the same style does nothing. A new style recomputes the border size, which may
        // re-lay out the scroll bars, and then repaints.
        if (_BorderStyle != value)
        {
          _BorderStyle = value;
          UpdateBorderWidths();
          Invalidate();
        }
      }
    }

    internal System.Drawing.Size BorderSize
    {
      get
      {
        return _BorderSize;
      }
    }

    [Category("Appearance")]
    [DefaultValue(Border3DStyle.Etched)]
    [Description("The 3D border style for this diagram, when BorderStyle is Fixed3D.")]
    public virtual Border3DStyle Border3DStyle
    {
      get
      {
        return _Border3DStyle;
      }
      set
      {
        // This style only changes how the border is drawn, not its size, so a repaint is enough.
        if (_Border3DStyle != value)
        {
          _Border3DStyle = value;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Maps the style to a system border size: None gives 0x0, Fixed3D gives Border3DSize, and
    /// FixedSingle or any other value gives BorderSize.
    /// </summary>
    private void UpdateBorderWidths()
    {
      System.Drawing.Size newBorderSize;

      switch (BorderStyle)
      {
        case BorderStyle.None:
          newBorderSize = new System.Drawing.Size();
          break;

        case BorderStyle.Fixed3D:
          newBorderSize = SystemInformation.Border3DSize;
          break;

        case BorderStyle.FixedSingle:
        default:
          newBorderSize = SystemInformation.BorderSize;
          break;
      }

      // The scroll-bar layout is redone only when the size actually changed.
      if (newBorderSize != _BorderSize)
      {
        _BorderSize = newBorderSize;
        LayoutScrollBars(false);
      }
    }
    #endregion

    #region Scrollbars
    /// <summary>
    /// Creates both bars docked right and bottom and hidden. UpdateScrollBars later decides whether
    /// they are shown. Their SmallChange comes from ScrollSmallChange, whose field initializer has
    /// already run.
    /// </summary>
    private protected void InitScrollBars()
    {
      var vScrollBar = new VScrollBar()
      {
        Width = SystemInformation.VerticalScrollBarWidth,
        SmallChange = ScrollSmallChange.Height,
        Dock = DockStyle.Right,
        RightToLeft = RightToLeft.No,
        Visible = false
      };
      // The delegate is kept in a field so the same instance that was subscribed stays referenced
      // by the control.
      _VertScrollHandler = Diagram.HandleScroll;
      vScrollBar.Scroll += _VertScrollHandler;

      VerticalScrollBar = vScrollBar;

      // base.Controls is used so the bars are added as child controls of this control directly.
      base.Controls.Add(vScrollBar);

      var hScrollBar = new HScrollBar()
      {
        Height = SystemInformation.HorizontalScrollBarHeight,
        SmallChange = ScrollSmallChange.Width,
        Dock = DockStyle.Bottom,
        RightToLeft = RightToLeft.No,
        Visible = false
      };
      _HorizScrollHandler = Diagram.HandleScroll;
      hScrollBar.Scroll += _HorizScrollHandler;

      HorizontalScrollBar = hScrollBar;

      base.Controls.Add(hScrollBar);
    }

    internal VScrollBar VerticalScrollBar { get; set; }
    internal HScrollBar HorizontalScrollBar { get; set; }

    private ScrollEventHandler _VertScrollHandler;
    private ScrollEventHandler _HorizScrollHandler;

    /// <summary>
    /// Per-step scroll amounts: Width drives the horizontal bar and Height drives the vertical bar.
    /// </summary>
    internal System.Drawing.Size ScrollSmallChange
    {
      get
      {
        return _ScrollSmallChange;
      }
      set
      {
        if (_ScrollSmallChange != value)
        {
          // For example, (16, 0) throws. Because validation sits inside the change check,
          // assigning the current value again is never validated.
          if (value.Width <= 0 || value.Height <= 0) { throw new ArgumentException("New Size value for ScrollSmallChange must have positive dimensions"); }
          _ScrollSmallChange = value;
          var hScrollBar = HorizontalScrollBar;
          // A bar that has not been created yet is skipped, and each SmallChange is written only
          // if it differs.
          if (hScrollBar != null && hScrollBar.SmallChange != _ScrollSmallChange.Width)
            hScrollBar.SmallChange = _ScrollSmallChange.Width;
          var vScrollBar = VerticalScrollBar;
          if (vScrollBar != null && vScrollBar.SmallChange != _ScrollSmallChange.Height)
            vScrollBar.SmallChange = _ScrollSmallChange.Height;
        }
      }
    }
    private System.Drawing.Size _ScrollSmallChange = new System.Drawing.Size(16, 16);
    #endregion

    // Garbage collection
    [Undocumented]
    protected override void Dispose(bool disposing)
    {
      // After base disposal, the Diagram is dropped from the shared _AllDiagrams registry by its
      // _Uid, and its context and canvas references are cleared. This runs on both the disposing
      // and the finalizer paths.
      base.Dispose(disposing);
      Northwoods.Go.Diagram._AllDiagrams.Remove(Diagram._Uid);
      Diagram._Ctx = null;
      Diagram._Canvas = null;
    }

    // The main painting event for the control
    [Undocumented]
    protected override void OnPaint(PaintEventArgs e)
    {
      // The whole bitmap is drawn at the origin whatever the clip rectangle is. The border is
      // drawn afterwards so diagram content never covers it.
      Graphics g = e.Graphics;
      g.DrawImage(Context.UnderlyingBitmap, new PointF(0, 0));
      PaintBorder(g, ClientRectangle, e.ClipRectangle);
    }

    internal void PaintBorder(Graphics g, Rectangle rect, Rectangle clipRect)
    {
      // Draw the border before the actual client rect
      using (Matrix identityMatrix = new Matrix(1, 0, 0, 1, 0, 0))
      {
        // Drawing with an identity transform places the border in device pixels, whatever
        // transform the Graphics already had.
        g.Transform = identityMatrix;

        switch (BorderStyle)
        {
          case BorderStyle.Fixed3D:
            // The border is drawn only if the clip reaches into the border band at some edge. With
            // rect (0,0,200,100), a 1x1 border and clip (50,40,20,20): 50<=1, 40<=1, 70>=199 and
            // 60>=99 are all false, so drawing is skipped.
            if (clipRect.X <= rect.X + _BorderSize.Width ||
                  clipRect.Y <= rect.Y + _BorderSize.Height ||
                  clipRect.X + clipRect.Width >= rect.X + rect.Width - _BorderSize.Width ||
                  clipRect.Y + clipRect.Height >= rect.Y + rect.Height - _BorderSize.Height)
            {
              ControlPaint.DrawBorder3D(g, rect, Border3DStyle);
            }
            break;

          case BorderStyle.None:
            break;

          case BorderStyle.FixedSingle:
          default:
            if (clipRect.X <= rect.X + _BorderSize.Width ||
                  clipRect.Y <= rect.Y + _BorderSize.Height ||
                  clipRect.X + clipRect.Width >= rect.X + rect.Width - _BorderSize.Width ||
                  clipRect.Y + clipRect.Height >= rect.Y + rect.Height - _BorderSize.Height)
            {
              // Draws a solid one-style frame in the system window-frame color.
              ControlPaint.DrawBorder(g, rect, SystemPens.WindowFrame.Color, ButtonBorderStyle.Solid);
            }
            break;
        }
      }
    }

    // Need to handle resizes specially
    [Undocumented]
    protected override void OnResize(EventArgs e)
    {
      // Before the initial layout completes, the resize is applied at once. After that it is
      // deferred through ResizeLater.
      if (Diagram.IsInitialLayoutCompleted) Diagram.ResizeLater();
      else Diagram.ImmediateResize();
      base.OnResize(e);
    }

    [Undocumented]
    protected override void OnBackColorChanged(EventArgs e)
    {
      // The null check covers any BackColorChanged raised before DiagramInit creates the context.
      if (Context != null)
      {
        Context.BackColor = BackColor;
      }
      base.OnBackColorChanged(e);
    }

    #region Input Events

    // Call this when any of the win forms mouse/key/gesture events happen.
    private InputEvent CommonEvent(EventArgs e, string eventType)
    {
      // Swap input event objects, so that the input property of the event argument is the previous event
      var nevent = Diagram.PreviousInput;
      // No event object is allocated. The object that was PreviousInput is overwritten and becomes
      // LastInput, and the old LastInput becomes PreviousInput. A returned event stays intact only
      // until the second CommonEvent call after it.
      Diagram.PreviousInput = Diagram.LastInput;
      Diagram.LastInput = nevent;

      nevent.Diagram = Diagram;
      nevent.Event = e;
      nevent.EventType = eventType;

      // Fill in most of the info
      nevent.ViewPoint = Diagram.PreviousInput.ViewPoint;
      // Non-pointer events, such as key events, inherit the previous pointer location, so tools
      // still see where the mouse was.
      nevent.DocumentPoint = Diagram.PreviousInput.DocumentPoint;

      // Modifier bit set: Control adds 1, Alt adds 2 and Shift adds 4. For example, Ctrl+Shift
      // gives 5.
      int modify = 0;
      // For mouse events also update the document and view points
      var mouseargs = e as MouseEventArgs;
      if (mouseargs != null)
      {
        nevent.DocumentPoint = Diagram.TransformMousePoint(new Point(mouseargs.X, mouseargs.Y));
        nevent.ViewPoint = Diagram.TransformDocToView(nevent.DocumentPoint);
        // For mouse events also update the modifiers property
        if ((ModifierKeys & Keys.Control) != 0) modify++;
        // Mouse events read the live ModifierKeys state, because MouseEventArgs carries no
        // modifiers.
        if ((ModifierKeys & Keys.Alt) != 0) modify += 2;
        if ((ModifierKeys & Keys.Shift) != 0) modify += 4;
        // and the buttons
        int button = 0;
        // The changing button maps Left to 0, Middle to 1 and Right to 2. Any other button, and
        // None, stays 0.
        if (mouseargs.Button == MouseButtons.Left) button = 0;
        if (mouseargs.Button == MouseButtons.Middle) button = 1;
        if (mouseargs.Button == MouseButtons.Right) button = 2;
        nevent.Button = button;
        var buttons = 0;
        // Pressed-buttons mask: Left 1, Right 2, Middle 4. Only exact combinations match, so if an
        // extra X button is also held, buttons stays 0.
        if (MouseButtons == MouseButtons.Left) buttons = 1;
        if (MouseButtons == MouseButtons.Right) buttons = 2;
        if (MouseButtons == (MouseButtons.Left | MouseButtons.Right)) buttons = 3;
        if (MouseButtons == MouseButtons.Middle) buttons = 4;
        if (MouseButtons == (MouseButtons.Left | MouseButtons.Middle)) buttons = 5;
        if (MouseButtons == (MouseButtons.Right | MouseButtons.Middle)) buttons = 6;
        if (MouseButtons == (MouseButtons.Left | MouseButtons.Right | MouseButtons.Middle)) buttons = 7;
        nevent.Buttons = buttons;
      } // Also for key events
      else
      {
        var keyargs = e as KeyEventArgs;
        if (keyargs != null)
        {
          // Key events take modifiers from KeyEventArgs, using the same 1/2/4 encoding.
          if (keyargs.Control) modify++;
          if (keyargs.Alt) modify += 2;
          if (keyargs.Shift) modify += 4;
        } // Also for Drag Events
        else
        {
          var dragargs = e as DragEventArgs;
          if (dragargs != null)
          {
            // Drag coordinates arrive in screen pixels and must be converted to client coordinates
            // before the document transform.
            var loc = PointToClient(new System.Drawing.Point(dragargs.X, dragargs.Y));
            nevent.DocumentPoint = Diagram.TransformMousePoint(new Point(loc.X, loc.Y));
            nevent.ViewPoint = Diagram.TransformDocToView(nevent.DocumentPoint);

            // The DragEventArgs.KeyState bits are 4 for Shift, 8 for Ctrl and 32 for Alt, remapped
            // here to the same 1/2/4 modifier encoding.
            if ((dragargs.KeyState & 8) != 0) modify++;
            if ((dragargs.KeyState & 32) != 0) modify += 2;
            if ((dragargs.KeyState & 4) != 0) modify += 4;

            // and the buttons
            nevent.Button = 0.0;
            // Defaults to 1 even when no button bit is set. The tests run in order, so the last
            // full match wins: KeyState 17 (left plus middle) sets 1, then 4, then 5, and ends at
            // 5.
            var buttons = 1;
            if ((dragargs.KeyState & 1) == 1) buttons = 1;
            if ((dragargs.KeyState & 2) == 2) buttons = 2;
            if ((dragargs.KeyState & 3) == 3) buttons = 3;
            if ((dragargs.KeyState & 16) == 16) buttons = 4;
            if ((dragargs.KeyState & 17) == 17) buttons = 5;
            if ((dragargs.KeyState & 18) == 18) buttons = 6;
            if ((dragargs.KeyState & 19) == 19) buttons = 7;
            nevent.Buttons = buttons;
          }
        }
      }

      nevent.Modifiers = modify;

      // Resets per-event fields. Each caller then sets Down, Up, ClickCount, Delta or Bubbles as
      // its event requires.
      nevent.Down = false;
      nevent.Up = false;
      nevent.ClickCount = 1;
      nevent.Delta = 0;
      nevent.Handled = false;
      nevent.Bubbles = false;
      nevent.Timestamp = DateTime.Now;
      nevent.IsMultiTouch = false;
      nevent.TargetDiagram = Diagram;
      nevent.TargetElement = null;
      return nevent;
    }

    [Undocumented]
    protected override void OnMouseDown(MouseEventArgs e)
    {
      // When disabled, base.OnMouseDown is also skipped, so MouseDown subscribers are not
      // notified.
      if (!Diagram.IsEnabled)
        return;

      Diagram.IsMouseOverDiagram = true;

      // While a touch is in progress, the synthesized mouse-down is dropped without building an
      // event.
      if (Diagram._IsTouchOngoing)
      {
        PreventDefault(e);
        return;
      }

      var nevent = CommonEvent(e, "mousedown");
      nevent.Down = true;
      nevent.ClickCount = e.Clicks;
      nevent.Clone(Diagram.FirstInput);
      Diagram.CurrentTool.DoMouseDown();
      // After the tool has seen a middle-button press, the handler returns early, skipping
      // MaybeHandled and the base MouseDown event.
      if (e.Button == MouseButtons.Middle)
      {
        PreventDefault(e);
        return;
      }

      // Mouse-down events are not bubbling, so MaybeHandled marks a HandledMouseEventArgs as
      // handled.
      MaybeHandled(nevent, e);
      base.OnMouseDown(e);
    }

    // Record the last mouse move event's location
    private PointF _LastMovePt;

    [Undocumented]
    protected override void OnMouseMove(MouseEventArgs e)
    {
      if (!Diagram.IsEnabled) return;

      Diagram.IsMouseOverDiagram = true;

      // Repeated reports at the same location are dropped before the event objects are swapped, so
      // PreviousInput keeps the last real move.
      if (_LastMovePt == e.Location)
        return; // only want "mouse move" events happen when the mouse moves
      _LastMovePt = e.Location;

      var nevent = CommonEvent(e, "mousemove");
      Diagram.CurrentTool.DoMouseMove();

      // Check if touch move has exceeded drag start size
      if (Diagram.CurrentTool.IsBeyondDragSize(null, null))
      {
        Diagram.LastTouchCount = 0;
      }

      MaybeHandled(nevent, e);
      base.OnMouseMove(e);
    }

    /// <summary>
    /// Set by OnMouseDoubleClick. WinForms raises MouseDoubleClick before the second MouseUp, so
    /// this flag swallows that following MouseUp, which has already been handled.
    /// </summary>
    private bool _DoubleClickOngoing = false;

    [Undocumented]
    protected override void OnMouseUp(MouseEventArgs e)
    {
      if (!Diagram.IsEnabled) return;

      if (_DoubleClickOngoing)
      {
        _DoubleClickOngoing = false; // Reset flag
        return;
      }

      // During touch, a right-button up is ignored. An up with no button ends touch mode and is
      // then processed like any other mouse-up.
      if (Diagram._IsTouchOngoing && e.Button == MouseButtons.Right)
      {
        PreventDefault(e);
        return;
      }

      if (Diagram._IsTouchOngoing && e.Button == MouseButtons.None)
      {
        Diagram._IsTouchOngoing = false;
      }

      // While a tap is being held, the mouse-up is swallowed before any event is built.
      if (Diagram.TapHeld)
      {
        PreventDefault(e);
        return;
      }

      Diagram.IsMouseOverDiagram = true;

      var nevent = CommonEvent(e, "mouseup");
      nevent.Up = true;
      nevent.ClickCount = e.Clicks;
      nevent.Bubbles = true;
      nevent.TargetDiagram = Diagram;

      Diagram.CurrentTool.DoMouseUp();
      Diagram.StopAutoScroll();
      MaybeHandled(nevent, e);
      base.OnMouseUp(e);
    }

    [Undocumented]
    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      if (!Diagram.IsEnabled) return;

      Diagram.IsMouseOverDiagram = true;

      // Reported as a "mouseup" with Clicks (normally 2), so tools see the second release as a
      // double click.
      var nevent = CommonEvent(e, "mouseup");
      nevent.Up = true;
      nevent.ClickCount = e.Clicks;
      nevent.Bubbles = true;
      nevent.TargetDiagram = Diagram;

      Diagram.CurrentTool.DoMouseUp();
      Diagram.StopAutoScroll();
      _DoubleClickOngoing = true;
      MaybeHandled(nevent, e);
      base.OnMouseDoubleClick(e);
    }

    [Undocumented]
    protected override void OnMouseWheel(MouseEventArgs e)
    {
      if (!Diagram.IsEnabled) return;

      var nevent = CommonEvent(e, "mousewheel");
      nevent.Bubbles = true;
      // Only the sign is kept: +120 becomes 1 and -240 becomes -1. A delta of 0 takes the else
      // branch and gives -1.
      nevent.Delta = (e.Delta > 0) ? 1 : -1;
      nevent.DeltaMode = 0;

      // Wheel events bubble, so MaybeHandled leaves the native event unhandled.
      Diagram.DoMouseWheel();
      MaybeHandled(nevent, e);
      base.OnMouseWheel(e);
    }

    // Fired when the mouse leaves this control.  Override to raise its MouseLeave event.
    [Undocumented]
    protected override void OnMouseLeave(EventArgs e)
    {
      if (!Diagram.IsEnabled) return;

      // During a drag-out, the pointer leaving this control must not reset tool state, because the
      // drop target's handlers take over.
      if (Diagram.ToolManager.DraggingTool.IsDragOutStarted)
      {
        // don't do anything -- let Control.OnDragDrop get called at the target Diagram
        return;
      }

      Diagram.IsMouseOverDiagram = false;

      // Only the side effect is needed: the "mouseout" event becomes LastInput for the tool calls
      // below.
      CommonEvent(e, "mouseout");

      // Allow tools to react to mouse leaving the diagram
      var tool = Diagram.CurrentTool;
      tool.CancelWaitAfter();
      tool.StandardMouseOver();

      base.OnMouseLeave(e);
    }

    // if the preview KeyDown asks for a key, permit it in Diagram controls
    [Undocumented]
    protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
    {
      // Arrow keys would normally move focus between controls. Marking them as input keys lets
      // OnKeyDown receive them.
      var key = e.KeyCode;
      if ((key == Keys.Up || key == Keys.Down || key == Keys.Left || key == Keys.Right))
        e.IsInputKey = true;
      base.OnPreviewKeyDown(e);
    }

    [Undocumented]
    protected override void OnKeyDown(KeyEventArgs e)
    {
      if (!Diagram.IsEnabled) return;

      var nevent = CommonEvent(e, "keydown");
      nevent.Key = CanonicalizeKey(e.KeyCode);
      nevent.Down = true;

      Diagram.DoKeyDown();

      MaybeHandled(nevent, e);
      base.OnKeyDown(e);
    }

    // Not intended for the user to override
    [Undocumented]
    protected override void OnKeyUp(KeyEventArgs e)
    {
      if (!Diagram.IsEnabled) return;

      var nevent = CommonEvent(e, "keyup");
      nevent.Key = CanonicalizeKey(e.KeyCode);
      nevent.Up = true;

      Diagram.DoKeyUp();

      MaybeHandled(nevent, e);
      base.OnKeyUp(e);
    }

    /// <summary>
    /// Named keys map to fixed strings, and everything else becomes Keys.ToString() in upper case.
    /// For example, Keys.A gives "A", Keys.Escape gives "ESCAPE" and Keys.D5 gives "D5", because
    /// only D0 and NumPad0 map to "0".
    /// </summary>
    private string CanonicalizeKey(Keys key)
    {
      string kkey;

      switch (key)
      {
        case Keys.Back: kkey = "BACKSPACE"; break;
        case Keys.Up: kkey = "ARROWUP"; break;
        case Keys.Down: kkey = "ARROWDOWN"; break;
        case Keys.Left: kkey = "ARROWLEFT"; break;
        case Keys.Right: kkey = "ARROWRIGHT"; break;
        case Keys.PageUp: kkey = "PAGEUP"; break;
        case Keys.PageDown: kkey = "PAGEDOWN"; break;
        case Keys.Space: kkey = " "; break;
        case Keys.Subtract: case Keys.OemMinus: kkey = "-"; break;
        case Keys.Add: case Keys.Oemplus: kkey = "+"; break;
        case Keys.NumPad0: case Keys.D0: kkey = "0"; break;
        default: kkey = key.ToString().ToUpperInvariant(); break;
      }
      return kkey;
    }

    [Undocumented]
    protected override void OnDragDrop(DragEventArgs e)
    {
      if (!Diagram.IsEnabled) return;

      // Drags not started by DraggingTool, for which _CurrentDiagram is null, are ignored
      // entirely, including the base event.
      if (DraggingTool._CurrentDiagram == null) return;

      // The tool call goes to the diagram the drag started in, which may be a different control's
      // Diagram, while CommonEvent records the drop in this control's Diagram.
      var diagram = DraggingTool._Source?.Diagram;
      if (diagram != null)
      {
        diagram.IsMouseOverDiagram = true;

        var nevent = CommonEvent(e, "dragdrop");
        nevent.Up = true;
        nevent.Bubbles = true;
        diagram.CurrentTool.DoMouseUp();
        diagram.StopAutoScroll();
      }
      base.OnDragDrop(e);
    }

    [Undocumented]
    protected override void OnDragOver(DragEventArgs e)
    {
      // OnDragOver follows the same gating and source-diagram dispatch as OnDragDrop.
      if (!Diagram.IsEnabled) return;

      if (DraggingTool._CurrentDiagram == null) return;

      var diagram = DraggingTool._Source?.Diagram;
      if (diagram != null)
      {
        diagram.IsMouseOverDiagram = true;

        CommonEvent(e, "dragover");

        diagram.CurrentTool.DoMouseMove();
        // Check if dragging has exceeded drag start size
        if (diagram.CurrentTool.IsBeyondDragSize(null, null))
        {
          diagram.LastTouchCount = 0;
        }
      }

      // Any accepted drag gets Move, or Copy when this Diagram's current cursor is "copy". This is
      // set even when the source diagram is null.
      e.Effect = DragDropEffects.Move;
      if (Diagram.CurrentCursor == "copy")
      {
        e.Effect = DragDropEffects.Copy;
      }

      base.OnDragOver(e);
    }

    [Undocumented]
    protected override void OnDragEnter(DragEventArgs e)
    {
      if (!Diagram.IsEnabled) return;
      if (DraggingTool._CurrentDiagram == null) return;

      // The event is built from this control's Diagram and then handed to the diagram that owns
      // the drag, so that diagram's DoMouseMove sees the pointer over this control.
      var nevent = CommonEvent(e, "dragenter");

      nevent.TargetDiagram = Diagram;
      DraggingTool._CurrentDiagram.LastInput = nevent;
      DraggingTool._CurrentDiagram.DoMouseMove();

      base.OnDragEnter(e);
    }

    [Undocumented]
    protected override void OnDragLeave(EventArgs e)
    {
      if (!Diagram.IsEnabled) return;

      // Only DraggingTool drags are handled. The tool then gets the same leave handling as
      // OnMouseLeave.
      if (DraggingTool._CurrentDiagram == null) return;

      Diagram.IsMouseOverDiagram = false;

      CommonEvent(e, "dragleave");

      // Allow tools to react to mouse leaving the diagram
      Tool tool = Diagram.CurrentTool;
      tool.CancelWaitAfter();
      tool.StandardMouseOver();

      base.OnDragLeave(e);
    }

    [Undocumented]
    protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
    {
      // Turning off default cursors leaves the drag cursor to whatever other code sets.
      e.UseDefaultCursors = false;
      base.OnGiveFeedback(e);
    }

    /// <summary>
    /// The body is empty, so each early return that calls it only skips the rest of its handler.
    /// </summary>
    private void PreventDefault(MouseEventArgs e)
    {
    }

    // Indicate the native event was handled if the input event is not bubbling.
    private bool MaybeHandled(InputEvent n, EventArgs e)
    {
      // Only non-bubbling events mark the native args as handled, and only when they are
      // HandledMouseEventArgs. Other argument types are left untouched.
      if (!n.Bubbles)
      {
        var he = e as HandledMouseEventArgs;
        if (he != null) he.Handled = true;
        return false;
      }
      return true;
    }
    #endregion


    // Used when Resizing the Scroll Panel to layout the scroll bars
    internal void LayoutScrollBars(bool update)
    {
      // Find the client rectangle that is just to the right of the scroll bars
      _DisplayRectangle = ClientRectangle;
      // The rectangle is recomputed from ClientRectangle on every call. Negative sizes, which can
      // occur for a very small control, are clamped to 0.
      if (_DisplayRectangle.Width < 0) _DisplayRectangle.Width = 0;
      if (_DisplayRectangle.Height < 0) _DisplayRectangle.Height = 0;
      // Show any scroll bars as necessary
      VScrollBar vscroll = VerticalScrollBar;
      if (vscroll != null)
      {
        // A bar's size is removed only when it has just become visible (the Diagram's flag is
        // still false) and added back when it has just become hidden. The flag is then synced to
        // the bar's current visibility.
        if (vscroll.Visible)
        {
          if (!Diagram._HasVScroll)
          {
            _DisplayRectangle.Width -= vscroll.Width;
            _DisplayRectangle.Width = Math.Max(0, _DisplayRectangle.Width);
          }
          // One page step is the bar height minus one small step, never less than a small step.
          // For example, a height of 300 gives 284, and a height of 10 gives 16.
          vscroll.LargeChange = Math.Max(ScrollSmallChange.Height, vscroll.Height - ScrollSmallChange.Height);
        }
        else if (Diagram._HasVScroll)
        {
          _DisplayRectangle.Width += vscroll.Width;
        }
        Diagram._HasVScroll = vscroll.Visible;
      }

      HScrollBar hscroll = HorizontalScrollBar;
      if (hscroll != null)
      {
        if (hscroll.Visible)
        {
          if (!Diagram._HasHScroll)
          {
            _DisplayRectangle.Height -= hscroll.Height;
            _DisplayRectangle.Height = Math.Max(0, _DisplayRectangle.Height);
          }
          hscroll.LargeChange = Math.Max(ScrollSmallChange.Width, hscroll.Width - ScrollSmallChange.Width);
        }
        else if (Diagram._HasHScroll)
        {
          _DisplayRectangle.Height += hscroll.Height;
        }
        Diagram._HasHScroll = hscroll.Visible;
      }
      // The scroll-bar state is now consistent, so the Diagram's invalid flag is cleared.
      Diagram._InvalidScrollBars = false;
    }

    // Adjust the scroll bars to the Diagram's document bounds and position.
    // Change value of scrollbar. (May have been scrolled due to console or internal scroll)
    internal virtual void UpdateScrollBars()
    {
      // All geometry is in view coordinates: (tw,th) and (rw,rh) are the top-left and bottom-right
      // of the document bounds, and (ow,oh) is the viewport position. Each bar's Minimum, Maximum
      // and Value are derived from these values.
      if (_UpdatingScrollBars) return;  // prevent recursion
      HScrollBar hscroll = HorizontalScrollBar;
      VScrollBar vscroll = VerticalScrollBar;
      if (vscroll == null && hscroll == null) return; // scroll bars not set yet
      Rect r = Diagram.DocumentBounds;
      // The bounds count as empty only when all four components are NaN.
      if (double.IsNaN(r.X) && double.IsNaN(r.Y) && double.IsNaN(r.Width) && double.IsNaN(r.Height)) return;  // empty Bounds
      Point p = r.Position;
      Size s = r.Size;
      Point q = r.Position.Offset(s.Width, s.Height);

      double tw = Diagram.TransformDocToView(p).X;
      double th = Diagram.TransformDocToView(p).Y;
      double rw = Diagram.TransformDocToView(q).X;
      double rh = Diagram.TransformDocToView(q).Y;

      // A NaN viewport coordinate falls back to the document's top or left edge.
      Point p0 = Diagram.Position;
      double ow = Diagram.TransformDocToView(p0).X;
      if (double.IsNaN(ow)) ow = tw;
      double oh = Diagram.TransformDocToView(p0).Y;
      if (double.IsNaN(oh)) oh = th;

      // first, assume we don't need scroll bars and can use the whole client area
      System.Drawing.Size clientSize = ClientSize;

      // This should be covered in LayoutScrollBars():
      if (clientSize.Width < 0) clientSize.Width = 0;
      // The client size starts as the whole area, before any bar is subtracted.
      if (clientSize.Height < 0) clientSize.Height = 0;

      // Overflow means the content is taller than the client, or the viewport sits above the top
      // or below the last full page. For example, th=0, rh=500 and a client height of 300 gives
      // 500>300, which is true.
      bool vertOverflow = (rh - th) > clientSize.Height || oh > th || oh < (rh - clientSize.Height);
      bool showVertScroll = vscroll != null && vertOverflow && Diagram.HasVerticalScrollbar && Diagram.AllowVerticalScroll;
      bool horizOverflow = (rw - tw) > clientSize.Width || ow > tw || ow < (rw - clientSize.Width);
      bool showHorizScroll = hscroll != null && horizOverflow && Diagram.HasHorizontalScrollbar && Diagram.AllowHorizontalScroll;

      // if we need either scroll bar, recompute the available area
      if (showVertScroll)
      {
        // Showing a bar takes space from the other dimension.
        if (vscroll != null)
          clientSize.Width -= vscroll.Width;
        // This should be covered in LayoutScrollBars():
        clientSize.Width = Math.Max(0, clientSize.Width);
      }
      if (showHorizScroll)
      {
        if (hscroll != null)
          clientSize.Height -= hscroll.Height;
        // This should be covered in LayoutScrollBars():
        clientSize.Height = Math.Max(0, clientSize.Height);
      }

      // while we're here, recompute whether the scroll bars will be visible or not
      vertOverflow = (rh - th) > clientSize.Height || oh > th || oh < (rh - clientSize.Height);
      // Overflow is re-tested with the reduced area. For example, content 390 wide fits in a
      // 400-wide client, but once a 17-pixel vertical bar shows, 383 < 390, so the horizontal bar
      // is needed too.
      showVertScroll = vscroll != null && vertOverflow && Diagram.HasVerticalScrollbar && Diagram.AllowVerticalScroll;
      horizOverflow = (rw - tw) > clientSize.Width || ow > tw || ow < (rw - clientSize.Width);
      showHorizScroll = hscroll != null && horizOverflow && Diagram.HasHorizontalScrollbar && Diagram.AllowHorizontalScroll;

      // The flag is raised before any bar properties change, so reentrant calls return
      // immediately.
      _UpdatingScrollBars = true;
      bool layout = false;
      if (vscroll != null)
      {
        // The viewport is clamped into the scrollable range. With rh=500 and client 300, newmax is
        // 200, so oh=250 becomes 200, and oh=-10 with th=0 becomes 0.
        int newmax = (int)rh - clientSize.Height;
        if (oh > newmax && newmax > th) oh = newmax;
        if (oh < th) oh = th;
        // Fake scrolling...
        int newmaxt = (int)Math.Max(rh, oh + clientSize.Height) - 12;
        // Maximum is max(rh, oh+client) minus 12, but never below oh. For example, max(500,
        // 200+300) - 12 = 488.
        newmaxt = (int)Math.Max(newmaxt, oh);// Keeps the value from making VScrollBar throw.
        if (vscroll.Minimum != th)
          vscroll.Minimum = (int)th;
        // Value is lowered first when it exceeds the new maximum, so shrinking Maximum never
        // conflicts with the current Value.
        if (vscroll.Value > newmaxt && vscroll.Value != oh)
          Diagram._ScrollTop = vscroll.Value = (int)oh;
        if (vscroll.Maximum != newmaxt)
          vscroll.Maximum = newmaxt;
        // This should be covered in LayoutScrollBars():
        // maybe the Diagram has scrolled:
        if (vscroll.Value != oh)
          Diagram._ScrollTop = vscroll.Value = (int)oh;
        // A change in visibility changes the display area, so a relayout is needed after the
        // updates.
        if (vscroll.Visible != showVertScroll)
          layout = true;
        Diagram._HasVScroll = vscroll.Visible = showVertScroll;
        // Enabled follows overflow alone, even when scrolling is disallowed and the bar stays
        // hidden.
        vscroll.Enabled = vertOverflow;
      }
      if (hscroll != null)
      {
        int newmax = (int)rw - clientSize.Width;
        if (ow > newmax && newmax > tw) ow = newmax;
        if (ow < tw) ow = tw;
        // Fake scrolling...
        int newmaxl = (int)Math.Max(rw, ow + clientSize.Width) - 12;
        newmaxl = (int)Math.Max(newmaxl, ow);// Keeps the value from making HScrollBar throw.
        if (hscroll.Minimum != tw)
          hscroll.Minimum = (int)tw;
        if (hscroll.Value > newmaxl && hscroll.Value != ow)
          Diagram._ScrollLeft = hscroll.Value = (int)ow;
        if (hscroll.Maximum != newmaxl)
          hscroll.Maximum = newmaxl;
        // This should be covered in LayoutScrollBars():
        // maybe the Diagram has scrolled:
        if (hscroll.Value != ow)
          Diagram._ScrollLeft = hscroll.Value = (int)ow;
        if (hscroll.Visible != showHorizScroll)
          layout = true;
        Diagram._HasHScroll = hscroll.Visible = showHorizScroll;
        hscroll.Enabled = horizOverflow;
      }

      _UpdatingScrollBars = false;
      // The relayout happens only after the guard flag is cleared.
      if (layout)
        LayoutScrollBars(false);
    }

    // Flag to prevent recursion while updating/laying out scroll bars
    private bool _UpdatingScrollBars = false;

  } // end DiagramControlGdiPlus class
  #endregion
}
