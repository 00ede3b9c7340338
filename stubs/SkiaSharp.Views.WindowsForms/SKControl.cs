// Stand-in for the SkiaSharp.Views.WindowsForms package's SKControl, which is not served here:
// a Control that paints through an SKSurface of its client size and raises OnPaintSurface.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace SkiaSharp.Views.Desktop
{
  public class SKControl : Control
  {
    public SKControl()
    {
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
    }

    /// <summary>
    /// The screen's dots per inch, read from a Graphics of this control: Mono's Control has no
    /// DeviceDpi of its own.
    /// </summary>
    public new int DeviceDpi
    {
      get { using var g = CreateGraphics(); return (int)Math.Round(g.DpiX); }
    }

    /// <summary>The size of the surface that the last paint drew.</summary>
    public SKSize CanvasSize { get; private set; }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      var w = Math.Max(1, ClientSize.Width);
      var h = Math.Max(1, ClientSize.Height);
      using var bmp = new Bitmap(w, h, PixelFormat.Format32bppPArgb);
      var data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, bmp.PixelFormat);
      var info = new SKImageInfo(w, h, SKColorType.Bgra8888, SKAlphaType.Premul);
      using (var surface = SKSurface.Create(info, data.Scan0, data.Stride))
      {
        CanvasSize = new SKSize(w, h);
        OnPaintSurface(new SKPaintSurfaceEventArgs(surface));
        surface.Canvas.Flush();
      }
      bmp.UnlockBits(data);
      e.Graphics.DrawImageUnscaled(bmp, 0, 0);
    }

    /// <summary>Draws on the surface; the control's subclass does the drawing.</summary>
    protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) { }
  }
}
