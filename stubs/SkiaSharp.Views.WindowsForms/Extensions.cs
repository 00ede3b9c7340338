// Stand-in for the SkiaSharp.Views.WindowsForms package's conversion extensions, which are not served here.
using System.Drawing;
using System.Drawing.Imaging;

namespace SkiaSharp.Views.Desktop
{
  public static class Extensions
  {
    public static SKColor ToSKColor(this Color color) => new SKColor(color.R, color.G, color.B, color.A);

    public static SKImage ToSKImage(this Bitmap bitmap)
    {
      var w = bitmap.Width;
      var h = bitmap.Height;
      using var copy = new Bitmap(w, h, PixelFormat.Format32bppPArgb);
      using (var g = Graphics.FromImage(copy)) g.DrawImage(bitmap, 0, 0, w, h);
      var data = copy.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, copy.PixelFormat);
      try
      {
        var info = new SKImageInfo(w, h, SKColorType.Bgra8888, SKAlphaType.Premul);
        using var pixmap = new SKPixmap(info, data.Scan0, data.Stride);
        return SKImage.FromPixelCopy(pixmap);
      }
      finally { copy.UnlockBits(data); }
    }
  }
}
