using SkiaSharp;

namespace Northwoods.Go.WinForms
{
    /// <summary>
    /// Gives an ImageElement loaded as an SKImage or an SVG picture a System.Drawing image for GDI+ drawing.
    /// </summary>
    internal static class ImageConversions
    {
        /// <summary>
        /// The element's PlatformImage, made once from its SKImage or its SVG picture (drawn at its
        /// canvas size) when it has none; null when there is nothing to draw.
        /// </summary>
        internal static System.Drawing.Image GetPlatformImage(ImageElement elt)
        {
            if (elt.PlatformImage != null) return elt.PlatformImage;
            var img = elt.Image;
            SKImage made = null;
            var pic = elt.Svg?.Picture;
            if (img == null && pic != null)
            {
                int w = (int)Math.Ceiling(elt.Width), h = (int)Math.Ceiling(elt.Height);
                if (w <= 0 || h <= 0) return null;
                using (var surface = SKSurface.Create(new SKImageInfo(w, h, SKColorType.Bgra8888, SKAlphaType.Premul)))
                {
                    surface.Canvas.Clear(SKColors.Transparent);
                    surface.Canvas.Translate(-pic.CullRect.Left, -pic.CullRect.Top);
                    surface.Canvas.DrawPicture(pic);
                    img = made = surface.Snapshot();
                }
            }
            if (img == null) return null;
            using (made)
            using (var data = img.Encode(SKEncodedImageFormat.Png, 100))
            using (var ms = new MemoryStream(data.ToArray()))
            using (var tmp = new System.Drawing.Bitmap(ms))
            {
                // A copy, so the image does not depend on the stream staying open.
                elt.PlatformImage = new System.Drawing.Bitmap(tmp);
            }
            return elt.PlatformImage;
        }
    }
}
