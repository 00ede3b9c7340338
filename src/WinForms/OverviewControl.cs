namespace Northwoods.Go.WinForms;

/// <summary>
/// A tool in a <see cref="WinForms"/> project that displays an <see cref="Overview"/>.
/// </summary>
[System.ComponentModel.ToolboxItem(true)]
[System.Drawing.ToolboxBitmap(typeof(OverviewControl), "Northwoods.Go.WinForms.DiagramControl.bmp")]
public class OverviewControl : DiagramControl
{
  /// <summary>
  /// Initializes a new instance of the <see cref="OverviewControl"/> class.
  /// </summary>
  public OverviewControl()
  {
    if (this.IsDesignMode()) return;
    this.AllowDrop = false;
  }

  private protected override void ConstructDiagram()
  {
    // Dispose casts Diagram to Overview, so this must always create an Overview.
    this.Diagram = new Overview();
  }

  [Undocumented]
  protected override void Dispose(bool disposing)
  {
    // Observed is cleared after base disposal so the overview stops referencing the diagram it
    // showed.
    base.Dispose(disposing);
    ((Overview)this.Diagram).Observed = null;
  }
}
