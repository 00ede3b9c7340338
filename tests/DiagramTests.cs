/*
 * Checks diagrams drawn by the WinForms controls and by off-screen image export. It covers pixel
 * colors at node positions, scrollbars and scroll limits, an Overview following an observed
 * diagram, and the GDI+ context's bitmap, dashes and resizing. It also covers selection events and
 * adornments, and document bounds under scroll modes. The helpers run in a fixed order: MakeNode
 * builds a filled node, Show puts a control in a visible form, and Pump drains window messages and
 * forces the diagram's update. Paint then draws the control into a new bitmap the caller disposes,
 * and PixelAt maps a document point into the view before reading a pixel.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Northwoods.Go.WinForms;
using Xunit;
using Color = System.Drawing.Color;

namespace Northwoods.Go.Tests
{
    public class DiagramTests
    {
        private static Node MakeNode(string color, double x, double y, double w = 40, double h = 30)
        {
            var node = new Node("Spot") { Location = new Point(x, y) };
            // The node has no stroke, so a sampled point inside it sees only the fill color.
            node.Add(new Shape { Fill = new Brush(color), Stroke = null, Width = w, Height = h });
            return node;
        }

        // a form of the given width showing a new 300x200 control at its top-left
        private static Form Show<T>(out T control, int width = 320) where T : Control, new()
        {
            // The control is always 300x200; a wider form leaves room for a second control beside
            // it.
            control = new T { Bounds = new System.Drawing.Rectangle(0, 0, 300, 200) };
            var form = new Form { ClientSize = new System.Drawing.Size(width, 220) };
            form.Controls.Add(control);
            form.Show();
            return form;
        }

        private static void Pump(Control control)
        {
            // Messages are drained before the forced update and once after it.
            for (int i = 0; i < 5; i++) Application.DoEvents();
            control.GetDiagram().Immediate();
            Application.DoEvents();
        }

        private static bool IsRed(Color c) => c.R > 200 && c.G < 60 && c.B < 60;
        private static bool IsBlue(Color c) => c.B > 200 && c.R < 60 && c.G < 60;

        private static System.Drawing.Bitmap Paint(Control control)
        {
            var bmp = new System.Drawing.Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bmp, new System.Drawing.Rectangle(0, 0, control.Width, control.Height));
            return bmp;
        }

        private static Color PixelAt(System.Drawing.Bitmap bmp, Diagram d, Point doc)
        {
            var v = d.TransformDocToView(doc);
            return bmp.GetPixel((int)v.X, (int)v.Y);
        }

        [Fact]
        public void DiagramControlShowsNodes()
        {
            using var form = Show(out DiagramControl control);
            var d = control.Diagram;
            d.Add(MakeNode("red", 20, 20));
            d.Add(MakeNode("blue", 120, 80));
            Pump(control);
            using var bmp = Paint(control);
            // (40,35) is the centre of the red node covering 20..60 by 20..50, and (140,95) is the
            // blue node's centre. (90,150) lies in neither, so it shows the white background.
            Assert.True(IsRed(PixelAt(bmp, d, new Point(40, 35))));
            Assert.True(IsBlue(PixelAt(bmp, d, new Point(140, 95))));
            Assert.Equal(Color.White.ToArgb(), PixelAt(bmp, d, new Point(90, 150)).ToArgb());
        }

        [Fact]
        public void WideDocumentShowsHorizontalBarAndScrolls()
        {
            using var form = Show(out DiagramControl control);
            var d = control.Diagram;
            d.Add(MakeNode("red", 20, 20));
            // A node at x 700 makes the document wider than the 300-pixel view while both nodes
            // fit its height, so only the horizontal bar appears.
            d.Add(MakeNode("blue", 700, 20));
            Pump(control);
            var hsb = control.HorizontalScrollBar;
            Assert.True(hsb.Visible);
            Assert.False(control.VerticalScrollBar.Visible);
            var before = d.Position;
            // A small increment of 40 moves Position right by 40 and leaves Y alone.
            d.HandleScroll(hsb, new ScrollEventArgs(ScrollEventType.SmallIncrement, hsb.Value, hsb.Value + 40, ScrollOrientation.HorizontalScroll));
            Assert.Equal(before.X + 40, d.Position.X, 6);
            Assert.Equal(before.Y, d.Position.Y);
            // the document ends at 745: the viewport cannot scroll past it
            d.HandleScroll(hsb, new ScrollEventArgs(ScrollEventType.Last, hsb.Value, hsb.Value + 5000, ScrollOrientation.HorizontalScroll));
            // Asking for 5000 more stops where the viewport's right edge meets the document's.
            Assert.Equal(d.DocumentBounds.Right, d.ViewportBounds.Right, 6);
        }

        [Fact]
        public void OverviewShowsObservedNodeAndViewport()
        {
            using var form = Show(out DiagramControl control, 520);
            var ovc = new OverviewControl { Bounds = new System.Drawing.Rectangle(310, 0, 200, 150) };
            form.Controls.Add(ovc);
            var d = control.Diagram;
            // A 400x300 node gives a 410x310 document with its 5 padding on each side. Fitting
            // that into 200x150 needs a scale near 0.48.
            d.Add(MakeNode("red", 0, 0, 400, 300));
            var ov = (Overview)ovc.Diagram;
            ov.Observed = d;
            Pump(control);
            Pump(ovc);
            Assert.True(ov.Scale < 0.5);
            using var bmp = Paint(ovc);
            Assert.True(IsRed(PixelAt(bmp, ov, new Point(350, 250))));
            // the viewport box runs along the observed viewport's right edge
            var vb = d.ViewportBounds;
            var v = ov.TransformDocToView(new Point(vb.Right, vb.Y + vb.Height / 2));
            // Five pixels across, dx −2..2, are searched for a color with high red and blue and
            // low green, so the line may sit a pixel or two off.
            Assert.Contains(Enumerable.Range(-2, 5).Select(dx => bmp.GetPixel((int)v.X + dx, (int)v.Y)), c => c.R > 200 && c.B > 200 && c.G < 60);
            // Disposing the overview control detaches it: the overview stops observing, and the
            // observed diagram's _Overviews list empties.
            ovc.Dispose();
            Assert.Null(ov.Observed);
            Assert.Empty(d._Overviews);
        }

        [Fact]
        public void GdiPlusControlDrawsIntoItsBitmap()
        {
            using var form = Show(out DiagramControlGdiPlus control);
            var d = control.Diagram;
            d.Add(MakeNode("red", 20, 20));
            d.Add(MakeNode("blue", 120, 80));
            var faint = MakeNode("transparent", 200, 20);
            faint.Opacity = 0.5;  // opacity scales the fill's alpha: a transparent fill stays unseen
            d.Add(faint);
            // The pixels are read straight from the context's own bitmap rather than through
            // DrawToBitmap.
            for (int i = 0; i < 5; i++) Application.DoEvents();
            d.Immediate();
            var bmp = control.Context.UnderlyingBitmap;
            Assert.True(IsRed(PixelAt(bmp, d, new Point(40, 35))));
            Assert.True(IsBlue(PixelAt(bmp, d, new Point(140, 95))));
            // (220,35) is inside the faint node and (220,60) is just below it, so equal pixels
            // show the node drew nothing.
            Assert.Equal(PixelAt(bmp, d, new Point(220, 60)).ToArgb(), PixelAt(bmp, d, new Point(220, 35)).ToArgb());

            // a double click reaches MouseDoubleClick subscribers
            var mouseDoubleClicks = 0;
            control.MouseDoubleClick += (s, e) => mouseDoubleClicks++;
            // OnMouseDoubleClick is protected, so reflection invokes it with a left-button event
            // whose click count is 2.
            typeof(Control).GetMethod("OnMouseDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 250, 150, 0) });
            Assert.Equal(1, mouseDoubleClicks);

            // the bitmap is in pixels: it is made again only when the pixel size changes, and the old one is released
            var ctx = control.Context;
            // Resize returns false when given the current pixel size, and true once the width
            // grows by 10.
            Assert.False(ctx.Resize(ctx.Width, ctx.Height, ctx.Width / 2.0, ctx.Height / 2.0));
            Assert.True(ctx.Resize(ctx.Width + 10, ctx.Height, ctx.Width / 2.0, ctx.Height / 2.0));
            // Reading a property of a disposed System.Drawing bitmap throws ArgumentException.
            Assert.Throws<System.ArgumentException>(() => bmp.Width);

            // a dash enabled again after the stroke changed still dashes the new pen
            var gc = new ContextGdiPlus(Color.White);
            gc.Resize(40, 10, 40, 10);
            gc.CommitTransform();
            gc.ClearRect(0, 0, 40, 10);
            // The dash is enabled once before and once after the stroke style and width change.
            // With 10 on and 10 off, x 5 falls in a dash and x 15 in a gap.
            gc.EnableDash(new float[] { 10, 10 }, 0, 4);
            gc.StrokeStyle = "lime";
            gc.LineWidth = 4;
            gc.EnableDash(new float[] { 10, 10 }, 0, 4);
            gc.BeginPath();
            gc.MoveTo(0, 5);
            gc.LineTo(40, 5);
            gc.Stroke();
            Assert.Equal(Color.White.ToArgb(), gc.UnderlyingBitmap.GetPixel(15, 5).ToArgb());
            Assert.True(gc.UnderlyingBitmap.GetPixel(5, 5).G > 200);
        }

        [Fact]
        public void MakeImageHasSizeAndNodeColours()
        {
            var d = new Diagram();
            d.Add(MakeNode("red", 0, 0));
            d.Add(MakeNode("blue", 100, 50));
            using var img = d.MakeImage(new ImageDataProperties { Scale = 2, Padding = new Margin(0), Background = "white" });
            // document: the nodes' 140x80 plus 5 on each side, at scale 2
            Assert.Equal(300, img.Width);
            Assert.Equal(180, img.Height);
            using var bmp = SkiaSharp.SKBitmap.FromImage(img);
            // Image pixels halve and shift by −5 into document space. (50,40) maps to (20,15),
            // inside red. (250,140) maps to (120,65), inside blue. (250,40) maps to (120,15), on
            // the white background.
            Assert.Equal(SkiaSharp.SKColors.Red, bmp.GetPixel(50, 40));
            Assert.Equal(SkiaSharp.SKColors.Blue, bmp.GetPixel(250, 140));
            Assert.Equal(SkiaSharp.SKColors.White, bmp.GetPixel(250, 40));
        }

        [Fact]
        public void MakeImageOfSomePartsFitsMaxSize()
        {
            var d = new Diagram();
            var red = MakeNode("red", 0, 0, 400, 100);
            d.Add(red);
            d.Add(MakeNode("blue", 500, 0));
            // Only the red part is drawn. Its 400x100 bounds, scaled by 0.5 to fit the 200 width,
            // give 200x50, and pixel 199 is its last column.
            using var img = d.MakeImage(new ImageDataProperties { Parts = new[] { red }, MaxSize = new Size(200, 200), Padding = new Margin(0) });
            Assert.Equal(200, img.Width);
            Assert.Equal(50, img.Height);
            using var bmp = SkiaSharp.SKBitmap.FromImage(img);
            Assert.Equal(SkiaSharp.SKColors.Red, bmp.GetPixel(199, 25));
        }

        [Fact]
        public void SelectionRaisesEventsAndShowsAdornment()
        {
            var d = new Diagram();
            var a = MakeNode("red", 0, 0);
            var b = MakeNode("blue", 100, 0);
            d.Add(a);
            d.Add(b);
            d.Immediate();
            var names = new List<DiagramEventName>();
            d.AddDiagramListener(DiagramEventName.ChangingSelection, e => names.Add(e.Name));
            d.AddDiagramListener(DiagramEventName.ChangedSelection, e => names.Add(e.Name));
            // Selecting b replaces a, so only b stays selected and only b carries an adornment.
            d.Select(a);
            d.Select(b);
            Assert.Equal(new[] { b }, d.Selection);
            Assert.False(a.IsSelected);
            var ad = d.Parts.OfType<Adornment>().Single();
            Assert.Same(b, ad.AdornedElement);
            Assert.True(ad.Layer.IsTemporary);
            d.Immediate();
            Assert.True(ad.ActualBounds.Contains(b.ActualBounds.Position));
            // the adornment is left out of the document bounds and found before no part
            Assert.Same(b, d.FindPartAt(new Point(120, 15), true));
            d.ClearSelection();
            Assert.Empty(d.Parts.OfType<Adornment>());
            // Select a, Select b and ClearSelection each raise a Changing and a Changed event,
            // giving 6 names.
            Assert.Equal(6, names.Count);
        }

        [Fact]
        public void DocumentBoundsFollowMovedPartAndScrollModeClamps()
        {
            using var form = Show(out DiagramControl control);
            var d = control.Diagram;
            var n = MakeNode("red", 0, 0);
            d.Add(n);
            Pump(control);
            Rect? changed = null;
            d.AddDiagramListener(DiagramEventName.DocumentBoundsChanged, e => changed = d.DocumentBounds);
            n.Location = new Point(1000, 1000);
            d.Add(MakeNode("blue", 0, 0));
            d.Immediate();
            // The nodes span 0..1040 by 0..1030; with 5 padding on each side, the bounds are (−5,
            // −5, 1050, 1040).
            Assert.Equal(new Rect(-5, -5, 1050, 1040), changed);
            // With the default scroll mode, Position is clamped to the document's top-left, (−5,
            // −5). The Infinite mode set next lets it take any value.
            d.Position = new Point(-500, -500);
            Assert.Equal(new Point(-5, -5), d.Position);
            d.ScrollMode = ScrollMode.Infinite;
            d.Position = new Point(-500, -500);
            Assert.Equal(new Point(-500, -500), d.Position);
        }
    }

    internal static class ControlExtensions
    {
        /// <summary>
        /// Returns the Diagram of either control type; any other Control fails the cast.
        /// </summary>
        public static Diagram GetDiagram(this Control c) => c is DiagramControl dc ? dc.Diagram : ((DiagramControlGdiPlus)c).Diagram;
    }
}
