using SkiaSharp;

namespace Northwoods.Go.WinForms;

/// <summary>
/// A derived <see cref="DiagramControl"/> whose <see cref="DiagramControl.Diagram"/> is a <see cref="Palette"/>.
/// </summary>
/// <category>Extension</category>
[ToolboxItem(true)]
[ToolboxBitmap(typeof(PaletteControl), "Northwoods.Go.WinForms.DiagramControl.bmp")]
public class PaletteControl : DiagramControl
{
  /// <exclude />
  private protected override void ConstructDiagram()
  {
    // Overriding this hook makes the control's Diagram a Palette instead of a plain Diagram.
    Diagram = new Palette();
  }
}
