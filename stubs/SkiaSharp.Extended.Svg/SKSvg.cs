// Stand-in for the SkiaSharp.Extended.Svg package's SKSvg, which is not served here; it hands the
// SVG work on to the Svg.Skia package.
using System.IO;

namespace SkiaSharp.Extended.Svg
{
  public class SKSvg
  {
    private readonly global::Svg.Skia.SKSvg _Svg = new global::Svg.Skia.SKSvg();

    /// <summary>The picture of the last loaded document.</summary>
    public SKPicture Picture => _Svg.Picture;

    /// <summary>The size that the last loaded document declares.</summary>
    public SKSize CanvasSize => _Svg.Picture?.CullRect.Size ?? SKSize.Empty;

    public SKPicture Load(Stream stream) => _Svg.Load(stream);

    public SKPicture Load(string filename) => _Svg.Load(filename);
  }
}
