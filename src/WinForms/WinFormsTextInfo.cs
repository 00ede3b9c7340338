using System.Drawing;

namespace Northwoods.Go.WinForms
{
  // A TextInfo class with text measurements using a Font.
  // Requires the WindowsForms UI framework.
  internal class WinFormsTextInfo : ITextInfo
  {
    private Font _Font;

    /// <summary>
    /// MeasureText uses the last font given to SetFont, and the font is null until then.
    /// </summary>
    public Size MeasureText(string str)
    {
      return ContextSkiaSharpBase.MeasureText(str, _Font);
    }

    public Font GetFont()
    {
      return _Font;
    }

    public void SetFont(Font font)
    {
      if (this._Font != font)
      {
        this._Font = font;
      }
    }
  }
}
