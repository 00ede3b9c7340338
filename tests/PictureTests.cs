/*
 * Checks how Picture elements load, measure and draw image sources, using small PNG and SVG files
 * written to a temporary folder. Most tests draw a one-picture diagram into a 40x40 SkiaSharp
 * bitmap on white through Render and sample pixels, where coloured means drawn and white means
 * nothing drawn. Loaded images are shared by source, so every helper that writes a file calls
 * Picture.ClearCache for its path before it is used. One theory shows the picture in a real
 * WinForms form, and one test serves the PNG from a local HttpListener to check loading that
 * finishes later.
 */
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Northwoods.Go.WinForms;
using SkiaSharp;
using Xunit;
using Color = System.Drawing.Color;

namespace Northwoods.Go.Tests
{
    public class PictureTests
    {
        /// <summary>
        /// Static initializers run in declaration order, so this folder exists before RedBluePng
        /// writes into it below.
        /// </summary>
        private static readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "go-picture-tests")).FullName;

        // A 20x10 PNG whose left half is one colour and right half another.
        private static string MakePng(string name, Color left, Color right)
        {
            var path = Path.Combine(Dir, name);
            using (var bmp = new System.Drawing.Bitmap(20, 10))
            {
                using (var g = System.Drawing.Graphics.FromImage(bmp))
                {
                    // The first colour fills columns 0..10 and the second fills 10..20, both the
                    // full 10 rows high.
                    using (var b = new System.Drawing.SolidBrush(left)) g.FillRectangle(b, 0, 0, 10, 10);
                    using (var b = new System.Drawing.SolidBrush(right)) g.FillRectangle(b, 10, 0, 10, 10);
                }
                bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            // Clearing matters because a name can be written again with new colours, as the reload
            // test does, and a cached image for the path would otherwise be reused.
            Picture.ClearCache(path);
            return path;
        }

        /// <summary>
        /// The shared 20x10 image, red on the left half and blue on the right.
        /// </summary>
        private static readonly string RedBluePng = MakePng("redblue.png", Color.Red, Color.Blue);

        private static Part PicturePart(Picture pic) { var p = new Part(); p.Add(pic); return p; }

        // Draws a diagram holding one Picture at the origin, at scale 1 on white.
        private static SKBitmap Render(Picture pic)
        {
            var d = new Diagram();
            d.Add(PicturePart(pic));
            // Scale 1, no padding and position (0, 0) make bitmap pixel (x, y) the document point
            // (x, y), covering 0..40 in each direction.
            using var img = d.MakeImage(new ImageDataProperties { Scale = 1, Padding = new Margin(0), Background = "white", Position = new Point(0, 0), Size = new Size(40, 40) });
            return SKBitmap.FromImage(img);
        }

        // A Picture in a part in each kind of control; the GDI+
        // control draws an SVG file, the SkiaSharp control a PNG file.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ControlShowsPictureFromFile(bool gdi)
        {
            var src = RedBluePng;
            if (gdi)
            {
                src = Path.Combine(Dir, "redblue.svg");
                File.WriteAllText(src, "<svg xmlns='http://www.w3.org/2000/svg' width='20' height='10'><rect width='10' height='10' fill='red'/><rect x='10' width='10' height='10' fill='blue'/></svg>");
                Picture.ClearCache(src);
            }
            using var form = new Form { ClientSize = new System.Drawing.Size(220, 220) };
            // The two control kinds expose Diagram separately, so each use casts to the matching
            // type.
            Control control = gdi ? new DiagramControlGdiPlus() : new DiagramControl();
            control.Bounds = new System.Drawing.Rectangle(0, 0, 200, 200);
            form.Controls.Add(control);
            form.Show();
            var d = gdi ? ((DiagramControlGdiPlus)control).Diagram : ((DiagramControl)control).Diagram;
            // another part at the origin keeps the picture away from the control's top-left corner
            d.Add(new Part { Location = new Point(0, 0), Width = 10, Height = 10 });
            // At location (100, 60) and 80x40, the samples at (120, 80) and (160, 80) fall in the
            // red and blue halves, and (120, 120) lies below the picture.
            var part = PicturePart(new Picture(src) { Width = 80, Height = 40 });
            part.Location = new Point(100, 60);
            d.Add(part);
            // Several message pumps, Immediate and one more pump let the shown form and control
            // finish pending work before any pixel is read.
            for (int i = 0; i < 5; i++) Application.DoEvents();
            d.Immediate();
            Application.DoEvents();
            // The GDI+ control's own drawing surface is read directly; the SkiaSharp control is
            // copied into a new 200x200 bitmap with DrawToBitmap.
            var bmp = gdi ? ((DiagramControlGdiPlus)control).Context.UnderlyingBitmap : new System.Drawing.Bitmap(200, 200);
            if (!gdi) control.DrawToBitmap(bmp, new System.Drawing.Rectangle(0, 0, 200, 200));
            // Maps a document point to a view pixel, truncating to whole pixels, so samples follow
            // the diagram's scroll position and scale.
            Color At(double x, double y) { var v = d.TransformDocToView(new Point(x, y)); return bmp.GetPixel((int)v.X, (int)v.Y); }
            // Loose thresholds accept any strongly red or strongly blue pixel instead of one exact
            // colour.
            Assert.True(At(120, 80) is var r && r.R > 200 && r.G < 60 && r.B < 60);
            Assert.True(At(160, 80) is var b && b.B > 200 && b.R < 60 && b.G < 60);
            Assert.Equal(At(150, 150).ToArgb(), At(120, 120).ToArgb());  // background below the picture
        }

        [Theory]
        [InlineData("base64")]
        [InlineData("svg")]
        public void Base64AndSvgSourcesLoadAndDraw(string kind)
        {
            string src;
            if (kind == "base64")
            {
                // For base64 the encoded PNG bytes themselves are the source string.
                src = System.Convert.ToBase64String(File.ReadAllBytes(MakePng("green.png", Color.Lime, Color.Lime)));
            }
            else
            {
                src = Path.Combine(Dir, "green.svg");
                File.WriteAllText(src, "<svg xmlns='http://www.w3.org/2000/svg' width='30' height='15'><rect width='30' height='15' fill='#00ff00'/></svg>");
                Picture.ClearCache(src);
            }
            var pic = new Picture(src);
            using var bmp = Render(pic);
            Assert.True(pic.Element.IsLoaded);
            // With no size set, the picture measures to the image's natural width: 30 for the SVG,
            // 20 for the PNG.
            Assert.Equal(kind == "svg" ? 30 : 20, pic.ActualBounds.Width);
            Assert.Equal(SKColors.Lime, bmp.GetPixel(5, 5));
            // (5, 5) lies inside the image, which is 10 or 15 tall, while (5, 30) lies below it
            // and stays white.
            Assert.Equal(SKColors.White, bmp.GetPixel(5, 30));
        }

        [Fact]
        public void MissingSourceCallsErrorFunctionAndDrawsNothing()
        {
            var calls = 0;
            // Different weights tell the callbacks apart: a total of 1 means one error call and no
            // success call.
            var pic = new Picture { Width = 20, Height = 20, ErrorFunction = (p, e) => calls++, SuccessFunction = (p, e) => calls += 100 };
            pic.Source = Path.Combine(Dir, "no-such-file.png");
            using var bmp = Render(pic);
            Assert.Equal(1, calls);
            Assert.Equal(SKColors.White, bmp.GetPixel(10, 10));
        }

        [Fact]
        public void PictureWithoutSourceMeasuresToItsSize()
        {
            var pic = new Picture { Width = 30, Height = 20 };
            using var bmp = Render(pic);
            // With no source, measuring falls back to the given Width and Height.
            Assert.Equal(new Size(30, 20), pic.MeasuredBounds.Size);
        }

        [Fact]
        public void UrlSourceLoadsFromHttpServerAndMeasuresAgain()
        {
            var bytes = File.ReadAllBytes(RedBluePng);
            // Listening on port 0 lets the system choose a free port, which is released and then
            // handed to the HttpListener.
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            // BeginGetContext is called once, so the server answers just the first request it
            // receives.
            server.BeginGetContext(ar =>
            {
                var ctx = server.EndGetContext(ar);
                ctx.Response.ContentType = "image/png";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }, null);
            var loaded = new ManualResetEventSlim();
            var d = new Diagram();
            // a success callback that changes its own Picture's Source leaves the others notified
            var other = new Picture { SuccessFunction = (p, e) => p.Source = RedBluePng };
            d.Add(PicturePart(other));
            other.Source = "http://127.0.0.1:" + port + "/img.png";
            var pic = new Picture { SuccessFunction = (p, e) => loaded.Set() };
            d.Add(PicturePart(pic));
            pic.Source = "http://127.0.0.1:" + port + "/img.png";
            d.DoUpdate(true);
            // Right after the first update the download has not finished, so the picture still
            // measures 0 wide.
            Assert.Equal(0, pic.ActualBounds.Width);
            // Waits up to 10 seconds for the success callback; the following update then measures
            // the loaded PNG at 20x10.
            Assert.True(loaded.Wait(10000));
            d.DoUpdate(true);
            Assert.Equal(20, pic.ActualBounds.Width);
            Assert.Equal(10, pic.ActualBounds.Height);
        }

        [Fact]
        public void UniformKeepsAspectRatio()
        {
            using var bmp = Render(new Picture(RedBluePng) { Width = 40, Height = 40, ImageStretch = ImageStretch.Uniform });
            // 20x10 fits as 40x20, centred: rows 10..30
            Assert.Equal(SKColors.White, bmp.GetPixel(5, 5));
            // Within those rows red fills x 0..20 and blue fills x 20..40.
            Assert.Equal(SKColors.Red, bmp.GetPixel(5, 15));
            Assert.Equal(SKColors.Blue, bmp.GetPixel(35, 25));
            Assert.Equal(SKColors.White, bmp.GetPixel(35, 35));
        }

        [Fact]
        public void FlipHorizontalMirrors()
        {
            // At 40x20 the 20x10 image is doubled both ways, and the horizontal flip puts blue on
            // the left and red on the right.
            using var bmp = Render(new Picture(RedBluePng) { Width = 40, Height = 20, Flip = Flip.Horizontal });
            Assert.Equal(SKColors.Blue, bmp.GetPixel(5, 10));
            Assert.Equal(SKColors.Red, bmp.GetPixel(35, 10));
        }

        [Fact]
        public void SourceRectCrops()
        {
            // Cropping keeps source columns 10..20, the blue half, so the picture measures 10 wide
            // and pixels right of x 10 stay white.
            var pic = new Picture(RedBluePng) { SourceRect = new Rect(10, 0, 10, 10) };
            using var bmp = Render(pic);
            Assert.Equal(10, pic.ActualBounds.Width);
            Assert.Equal(SKColors.Blue, bmp.GetPixel(2, 5));
            Assert.Equal(SKColors.White, bmp.GetPixel(15, 5));
        }

        [Fact]
        public void SameSourceSharesElementUntilReloaded()
        {
            // Both pictures of one path share a single element; once the file is rewritten in
            // blue, ReloadSource gives a a new element while b keeps the old one, and a draws
            // blue.
            var path = MakePng("reload.png", Color.Red, Color.Red);
            var a = new Picture(path);
            var b = new Picture(path);
            Assert.Same(a.Element, b.Element);
            MakePng("reload.png", Color.Blue, Color.Blue);
            a.ReloadSource();
            Assert.NotSame(a.Element, b.Element);
            using var bmp = Render(a);
            Assert.Equal(SKColors.Blue, bmp.GetPixel(5, 5));
        }
    }
}
