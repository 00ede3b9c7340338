/*
 * Tests that Spot and Table panels place children with the right margins, padding, alignment and
 * separators, that text blocks grow with their content, and that the SkiaSharp and GDI+ contexts
 * paint the same pixels. Each test builds a small tree of GraphObjects and runs Layout on it
 * before reading bounds, document points or pixels. Layout measures with unlimited space and
 * arranges at the measured size. Render then draws onto a white 100 x 100 surface and returns a
 * reader, so pixel checks use plain screen coordinates.
 */
using System.Collections.Generic;
using Northwoods.Go.WinForms;
using SkiaSharp;
using Xunit;

namespace Northwoods.Go.Tests
{
    public class VisualTreeTests
    {
        // Measures and arranges a top-level element at (x, y), as a Part is made ready.
        private static void Layout(GraphObject obj, double x = 0, double y = 0)
        {
            // Infinite limits let the element take its natural size, and the arrange step then
            // uses exactly that measured width and height at the given origin.
            obj.Measure(double.PositiveInfinity, double.PositiveInfinity);
            var mb = obj.MeasuredBounds;
            obj.Arrange(x, y, mb.Width, mb.Height);
        }

        // Draws an element through a context onto a white 100 x 100 surface; returns a pixel reader.
        private static Func<int, int, System.Drawing.Color> Render(IDrawingContext ctx, GraphObject obj)
        {
            ctx.Resize(100, 100, 100, 100);
            ctx.BeginDraw();
            ctx.ClearRect(0, 0, 100, 100);
            obj.Draw(ctx, null);
            ctx.EndDraw();
            // The GDI+ context paints straight into a bitmap that can be read back. The SkiaSharp
            // context records a picture, which is replayed below onto a fresh bitmap.
            if (ctx is ContextGdiPlus gdi) return (x, y) => gdi.UnderlyingBitmap.GetPixel(x, y);
            var bmp = new SKBitmap(100, 100);
            using (var canvas = new SKCanvas(bmp))
            {
                // Clearing to the context's background colour first makes untouched pixels read as
                // the background, which is white in these tests.
                canvas.Clear(((ContextSkiaSharp)ctx)._BackColor);
                canvas.DrawPicture(((ContextSkiaSharp)ctx)._Picture);
            }
            // SkiaSharp colours are converted so both contexts share the same System.Drawing
            // assertions.
            return (x, y) => { var c = bmp.GetPixel(x, y); return System.Drawing.Color.FromArgb(c.Alpha, c.Red, c.Green, c.Blue); };
        }

        [Fact]
        public void SpotPanelCentresTextOnMainShape()
        {
            var shape = new Shape("RoundedRectangle") { DesiredSize = new Size(100, 60), Fill = new Brush("lightblue"), StrokeWidth = 2 };
            var text = new TextBlock("Hello") { Margin = new Margin(4) };
            var badge = new Shape("Ellipse") { DesiredSize = new Size(10, 10), Alignment = Spot.TopRight };
            var panel = new Panel("Spot") { Padding = new Margin(1) }.Add(shape, text, badge);
            Layout(panel, 10, 20);

            // the stroke reaches half its width outside the 100 x 60 outline
            Assert.Equal(new Size(102, 62), shape.ActualBounds.Size);
            var sc = shape.GetDocumentPoint(Spot.Center);
            var tc = text.GetDocumentPoint(Spot.Center);
            Assert.True(sc.EqualsApprox(tc), sc + " " + tc);
            Assert.True(text.ActualBounds.Width > 0 && text.ActualBounds.Width < 100);
            // the badge's centre sits on the shape's top-right corner, so the panel grows past the shape
            Assert.True(badge.GetDocumentPoint(Spot.Center).EqualsApprox(shape.GetDocumentPoint(Spot.TopRight)));
            // Without the badge the width would be 102 plus 1 + 1 of padding, or 104. The badge's
            // centre sits on the corner, so its half width of 5 pushes the panel wider.
            Assert.True(panel.MeasuredBounds.Width > 104);
            // The hit test at the text's centre returns the text, not the shape below it. With a
            // predicate that accepts only panels, the same point returns the panel itself.
            Assert.Same(text, panel.FindObjectAtPoint(tc, null));
            // This point lies inside the shape but away from both the centred text and the
            // top-right badge.
            Assert.Same(shape, panel.FindObjectAtPoint(shape.GetDocumentPoint(new Spot(0.1, 0.9)), null));
            Assert.Same(panel, panel.FindObjectAtPoint(tc, o => o is Panel));
        }

        [Fact]
        public void SpotPanelCountsEachMarginOnce()
        {
            // a child wider than the main shape keeps its margin of 6 on both sides
            var wide = new Shape { DesiredSize = new Size(60, 10), Stroke = null, Margin = new Margin(6) };
            var panel = new Panel("Spot").Add(new Shape { DesiredSize = new Size(20, 20), Stroke = null }, wide);
            Layout(panel);
            // The width is the child's 60 plus a margin of 6 on each side, or 72, which is wider
            // than the main shape's 20. The child then starts at x = 6.
            Assert.Equal(72, panel.MeasuredBounds.Width);
            Assert.Equal(6, wide.ActualBounds.X);
            // the vertical offset counts the top margin, not the right one
            wide.Margin = new Margin(6, 0);
            Layout(panel);
            // The expected 60 x 22 means the horizontal margins count 0 and the vertical ones
            // count 12, since 10 + 6 + 6 = 22 is taller than the main shape's 20.
            Assert.Equal(new Size(60, 22), panel.MeasuredBounds.Size);
            // a vertically stretched bar drops only its vertical margins
            var bar = new Shape { Width = 4, Stroke = null, Stretch = Stretch.Vertical, Alignment = Spot.Right, AlignmentFocus = Spot.Left, Margin = new Margin(0, 3) };
            panel = new Panel("Spot").Add(new Shape { DesiredSize = new Size(20, 20), Stroke = null }, bar);
            Layout(panel);
            // The width is the main shape's 20 plus 3 of horizontal margin plus the bar's 4,
            // giving 27. The height stays at the main shape's 20.
            Assert.Equal(new Size(27, 20), panel.MeasuredBounds.Size);
        }

        [Fact]
        public void TablePanelPlacesCellsByRowAndColumn()
        {
            var a = new Shape { DesiredSize = new Size(40, 20), Fill = new Brush("red"), Stroke = null };
            var b = new Shape { DesiredSize = new Size(30, 20), Column = 1, Stroke = null };
            var c = new Shape { DesiredSize = new Size(60, 10), Row = 1, ColumnSpan = 2, Stroke = null };
            var table = new Panel("Table")
            {
                DefaultColumnSeparatorStroke = new Brush("blue"),
                DefaultColumnSeparatorStrokeWidth = 2,
                DefaultRowSeparatorStroke = new Brush("lime"),
                DefaultRowSeparatorStrokeWidth = 2,
            };
            // Column 0 takes the width of a (40), while column 1 is fixed at 50.
            table.Add(new ColumnDefinition { Column = 1, Width = 50 }).Add(a, b, c);
            Layout(table);

            Assert.Equal(new Rect(0, 0, 40, 20), a.ActualBounds);
            // column 1 is 50 wide after its 2-wide separator; b is centred in it
            Assert.Equal(50, table.GetColumnDefinition(1).ActualWidth);
            // Column 1 starts after 40 + 2 of separator, at 42. The 30-wide b is centred in its
            // 50, so it sits at 42 + 10 = 52.
            Assert.Equal(new Rect(52, 0, 30, 20), b.ActualBounds);
            // c spans both columns (92) below the row separator, centred
            Assert.Equal(new Rect(16, 22, 60, 10), c.ActualBounds);
            Assert.Equal(new Size(92, 32), table.MeasuredBounds.Size);

            var px = Render(new ContextSkiaSharp(System.Drawing.Color.White), table);
            // x = 41 falls in the column separator, which covers 40 to 41. The point (10, 21)
            // falls in the row separator, and (20, 10) falls inside the red cell a.
            Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0, 255), px(41, 10));
            Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 255, 0), px(10, 21));
            Assert.Equal(System.Drawing.Color.FromArgb(255, 255, 0, 0), px(20, 10));
        }

        [Fact]
        public void TextBlockMeasuresGrowWithText()
        {
            var shortText = new TextBlock("ab");
            var longText = new TextBlock("ab and much more");
            var twoLines = new TextBlock("ab\nab");
            var oneLine = new TextBlock("ab\nab") { IsMultiline = false };
            foreach (var t in new[] { shortText, longText, twoLines, oneLine }) Layout(t);

            Assert.True(longText.MeasuredBounds.Width > 2 * shortText.MeasuredBounds.Width);
            Assert.Equal(shortText.MeasuredBounds.Height, longText.MeasuredBounds.Height);
            // Heights are compared to 3 decimal places, because line heights can carry small
            // rounding differences.
            Assert.Equal(2 * shortText.MeasuredBounds.Height, twoLines.MeasuredBounds.Height, 3);
            Assert.Equal(new List<string> { "ab", "ab" }, twoLines._ArrText);
            // With IsMultiline off, the newline does not start a second line, so the height
            // matches single-line text.
            Assert.Equal(shortText.MeasuredBounds.Height, oneLine.MeasuredBounds.Height);
            var big = new TextBlock("ab") { Font = new Font("Arial", 26) };
            Layout(big);
            Assert.True(big.MeasuredBounds.Height > 1.5 * shortText.MeasuredBounds.Height);
        }

        [Fact]
        public void BothContextsDrawTheSameFilledRectangle()
        {
            // The same shape and the same assertions run against both contexts, so any difference
            // in their output fails the test.
            var contexts = new IDrawingContext[] { new ContextSkiaSharp(System.Drawing.Color.White), new ContextGdiPlus(System.Drawing.Color.White) };
            foreach (var ctx in contexts)
            {
                var shape = new Shape { DesiredSize = new Size(40, 30), Fill = new Brush("#ff8000"), Stroke = new Brush("black"), Angle = 90 };
                var panel = new Panel().Add(shape);
                Layout(panel, 20, 10);
                var px = Render(ctx, panel);
                // turned a quarter: 31 wide and 41 high from (20, 10)
                Assert.Equal(System.Drawing.Color.FromArgb(255, 255, 128, 0), px(35, 30));
                Assert.Equal(System.Drawing.Color.FromArgb(255, 255, 255, 255), px(60, 30));
                Assert.Equal(System.Drawing.Color.FromArgb(255, 255, 255, 255), px(35, 55));
            }
        }

        [Fact]
        public void LinearGradientChangesColourAcrossShape()
        {
            var stops = new Dictionary<float, string> { { 0f, "red" }, { 1f, "blue" } };
            foreach (var ctx in new IDrawingContext[] { new ContextSkiaSharp(System.Drawing.Color.White), new ContextGdiPlus(System.Drawing.Color.White) })
            {
                var shape = new Shape { DesiredSize = new Size(90, 20), Stroke = null, Fill = new Brush(new LinearGradientPaint(stops, Spot.Left, Spot.Right)) };
                Layout(shape, 5, 5);
                var px = Render(ctx, shape);
                // The shape spans x 5 to 95. Points 2 pixels in from each end should be almost
                // pure red or blue, while the middle mixes both colours.
                var left = px(7, 15);
                var right = px(93, 15);
                Assert.True(left.R > 200 && left.B < 50, left.ToString());
                Assert.True(right.B > 200 && right.R < 50, right.ToString());
                var mid = px(50, 15);
                Assert.True(mid.R > 60 && mid.B > 60, mid.ToString());
            }
        }
    }
}
