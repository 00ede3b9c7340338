// Stand-in for the SkiaSharp.Views.WindowsForms package's SKPaintSurfaceEventArgs, which is not served here.
using System;

namespace SkiaSharp.Views.Desktop
{
  public class SKPaintSurfaceEventArgs : EventArgs
  {
    public SKPaintSurfaceEventArgs(SKSurface surface) { Surface = surface; }

    public SKSurface Surface { get; }
  }
}
