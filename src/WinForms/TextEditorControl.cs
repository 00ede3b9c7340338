using Northwoods.Go.Tools;

namespace Northwoods.Go.WinForms;

/// <exclude />
[ToolboxItem(false)]
internal sealed class TextEditorControl : TextBox, IHostInfo, IShowHidable
{
  private TextBlock? _TextBlock;
  private Diagram? _Diagram;
  private TextEditingTool? _Tool;

  /// <exclude />
  public void Show(GraphObject g, Diagram d, Tool t)
  {
    _TextBlock = g as TextBlock;
    _Diagram = d;
    _Tool = t as TextEditingTool;
    // Shows nothing unless the object is a TextBlock and the tool is a TextEditingTool that has a
    // TextBlock.
    if (_TextBlock is null || _Diagram is null || _Tool is null || _Tool.TextBlock is null) return;
    if (_Diagram.Control.InvokeRequired)
    {
      // Windows Forms controls may only be changed on their UI thread, so this re-enters there
      // with the same arguments.
      _Diagram.Control.Invoke(new Action<GraphObject, Diagram, Tool>(Show), g, d, t);
      return;
    }
    var tb = _TextBlock;
    // When the edit is invalid, the editor stays open with its current text. It is tinted and
    // refocused, and its text and bounds are not reset.
    if (_Tool.State == TextEditingState.Invalid)
    {
      BackColor = System.Drawing.Color.LightCoral;
      Focus();
      return;
    }
    BackColor = System.Drawing.Color.White;
    if (tb._ArrText is not null)
      Lines = tb._ArrText.ToArray();
    else
      Text = tb.Text;
    var f = tb.Font.SysFont;
    var s = _GetTextScale();
    // The font size is multiplied by the combined diagram and block scale so the editor matches
    // the drawn text.
    // The font made for the previous edit is released; a default or inherited font is not.
    var oldFont = Font;
    Font = new System.Drawing.Font(f.FontFamily, f.Size * s, f.Style, f.Unit);
    if (oldFont != DefaultFont && oldFont != Parent?.Font) oldFont.Dispose();
    switch (tb.TextAlign)
    {
      case Northwoods.Go.TextAlign.Center: TextAlign = System.Windows.Forms.HorizontalAlignment.Center; break;
      case Northwoods.Go.TextAlign.Right:
      case Northwoods.Go.TextAlign.End:    TextAlign = System.Windows.Forms.HorizontalAlignment.Right; break;
      case Northwoods.Go.TextAlign.Start:
      case Northwoods.Go.TextAlign.Left:   TextAlign = System.Windows.Forms.HorizontalAlignment.Left; break;
    }
    WordWrap = false;
    Multiline = tb.IsMultiline;
    AcceptsReturn = tb.IsMultiline;
    RightToLeft = _Diagram._IsRTL ? System.Windows.Forms.RightToLeft.Yes : System.Windows.Forms.RightToLeft.No;
    // The bounds are measured from Text and Font, so they must be computed after both are set.
    Bounds = _GetInitialBounds();

    _Diagram.Control.SuspendLayout();
    _Diagram.Control.Controls.Add(this);
    _Diagram.Control.ResumeLayout(true);
    Focus();
    if (_Tool.SelectsTextOnActivate) SelectAll();
  }

  /// <exclude />
  public void Hide(Diagram d, Tool t)
  {
    // This relies on _Diagram from the preceding Show; d and t are only passed through the Invoke.
    if (_Diagram!.Control.InvokeRequired)
    {
      _Diagram.Control.Invoke(new Action<Diagram, Tool>(Hide), d, t);
      return;
    }
    _Diagram.Control.Controls.Remove(this);
    // Focus goes back to the diagram before _Diagram is cleared.
    _Diagram.Focus();
    _TextBlock = null;
    _Diagram = null;
    _Tool = null;
  }

  /// <exclude />
  public object? Value()
  {
    return Text;
  }

  /// <exclude />
  protected override bool ProcessDialogKey(System.Windows.Forms.Keys key)
  {
    // Escape, Return and Tab are caught here because dialog-key handling would otherwise take them
    // for form navigation.
    if (HandleKey(key)) return true;
    return base.ProcessDialogKey(key);
  }
  /// <exclude />
  protected override void OnLeave(EventArgs evt)
  {
    // Losing focus commits the text instead of cancelling the edit.
    AcceptText(TextEditingAccept.LostFocus, true);
    base.OnLeave(evt);
  }
  /// <exclude />
  protected override void OnTextChanged(EventArgs e)
  {
    var size = System.Windows.Forms.TextRenderer.MeasureText(Text, Font);
    // Resizes to fit the typed text, with 20 pixels of horizontal padding and a minimum height of
    // 20.
    Width = size.Width + 20;
    Height = Math.Max(size.Height + 6, 20);
    base.OnTextChanged(e);
  }

  /// <exclude />
  private bool HandleKey(System.Windows.Forms.Keys key)
  {
    if (key == System.Windows.Forms.Keys.Escape)
    {
      _Tool?.DoCancel();
      _Diagram?.DoFocus();
      return true;
    }
    if (key == System.Windows.Forms.Keys.Return)
    {
      // A multiline block lets Return through so it inserts a line break; Show sets AcceptsReturn
      // for this.
      if (_Tool!.TextBlock!.IsMultiline) return false;
      if (AcceptText(TextEditingAccept.Enter, false))
        _Diagram?.DoFocus();
      return true;
    }
    if (key == System.Windows.Forms.Keys.Tab)
    {
      if (AcceptText(TextEditingAccept.Tab, false))
        _Diagram?.DoFocus();
      return true;
    }
    return false;
  }

  /// <exclude />
  private bool AcceptText(TextEditingAccept reason, bool force)
  {
    if (_Tool is not null)
    {
      _Tool.AcceptText(reason);
      return true;
    }
    return false;
  }

  /// <summary>
  /// Determine the initial bounds of the editor, assuming that the editor will never be resized
  /// even if the text is pretty wide.
  /// </summary>
  private System.Drawing.Rectangle _GetInitialBounds()
  {
    if (_Diagram is null || _Tool is null || _Tool.TextBlock is null)
      return new System.Drawing.Rectangle(0, 0, 100, 100);
    var tb = _Tool.TextBlock;
    var size = System.Windows.Forms.TextRenderer.MeasureText(Text, Font);
    var scalecanvas = _Diagram.Scale * _Diagram._PixelRatio;
    var pt = tb.GetDocumentPoint(Spot.TopLeft);
    var pos = _Diagram.Position;  // in document coordinates
    // Converts the block's top-left corner from document to control pixels; e.g. point 150,
    // position 100, scale 2 and ratio 1 give x = 100.
    var x = (pt.X - pos.X) * scalecanvas;
    var y = (pt.Y - pos.Y) * scalecanvas;
    return new System.Drawing.Rectangle((int)x, (int)y,
      Math.Max(size.Width + 6, 20),
      Math.Max(size.Height + 6, 20));
  }

  /// <summary>
  /// Determine the text scale to use based on the scale factors of the
  /// text block in its object-local coordinates multiplied by the diagram's scale,
  /// clamped to the minimum text editor scale.
  /// </summary>
  private float _GetTextScale()
  {
    var scalecanvas = _Diagram!.Scale * _Diagram._PixelRatio;
    var scale = _TextBlock!.GetDocumentScale() * scalecanvas;
    var min = _Tool!.MinimumEditorScale;
    // The result is clamped so tiny zooms still give a usable editor; e.g. 0.25 with a minimum of
    // 1 becomes 1.
    if (scale < min) scale = min;
    return (float)scale;
  }
}
