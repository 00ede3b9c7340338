/*
 * Checks how color strings become library colors and platform colors. It covers the TypeDescriptor
 * converter that turns a string into a Brush, each textual color form
 * PlatformConverters.StringToColor accepts, and rejection by Brush.IsValidColor. It also covers
 * lightening and darkening in HSL and Lab, and JSON round trips of brushes and fonts. Rgba
 * flattens a parsed color into "r,g,b,a", so each expectation is one string.
 */
using System.ComponentModel;
using System.Text.Json;
using Northwoods.Go.WinForms;
using Xunit;

namespace Northwoods.Go.Tests
{
    public class ColorTests
    {
        private static string Rgba(string color)
        {
            var c = PlatformConverters.StringToColor(color);
            return c.Red + "," + c.Green + "," + c.Blue + "," + c.Alpha;
        }

        [Fact]
        public void StringBecomesBrushAndPlatformColor()
        {
            // The way a bound data string reaches a Shape's fill and then the drawing context.
            var brush = (Brush)TypeDescriptor.GetConverter(typeof(Brush)).ConvertFrom("cornflowerblue");
            // The converter yields a Brush whose Paint is a SolidPaint holding the color string.
            // StringToSDColor then turns that string into a System.Drawing color.
            var color = ((SolidPaint)brush.Paint).Color;
            Assert.Equal("100,149,237,255", Rgba(color));
            Assert.Equal(System.Drawing.Color.FromArgb(255, 100, 149, 237), color.StringToSDColor());
            // A non-string is reported and arrives as a brush with no paint.
            Assert.Null(((Brush)TypeDescriptor.GetConverter(typeof(Brush)).ConvertFrom(42)).Paint);
        }

        [Fact]
        public void EachColorFormParses()
        {
            Assert.Equal("255,0,0,255", Rgba("Red"));
            Assert.Equal("0,0,0,0", Rgba("transparent"));
            // Short hex doubles each digit: f→ff = 255, a→aa = 170 and 0→00. A fourth digit is
            // alpha: 8→88 = 136.
            Assert.Equal("255,170,0,255", Rgba("#fa0"));
            Assert.Equal("255,170,0,136", Rgba("#fa08"));
            Assert.Equal("18,52,86,255", Rgba("#123456"));
            Assert.Equal("18,52,86,127", Rgba("#1234567f"));
            Assert.Equal("1,2,3,255", Rgba("rgb(1, 2, 3)"));
            // Percentages scale to 0..255, so 50% of 255 = 127.5 gives 128. Alpha 0.25·255 = 63.75
            // gives 63, and alpha 0.5 below gives 127.
            Assert.Equal("255,128,0,63", Rgba("rgba(100%, 50%, 0, 0.25)"));
            Assert.Equal("0,255,0,255", Rgba("hsl(120, 100%, 50%)"));
            Assert.Equal("0,0,255,127", Rgba("hsla(240deg, 100%, 50%, 0.5)"));
            // These calls share static state. _ColorToRgba stores the parsed channels, and
            // _RgbaToHsla then converts them into _HSLA, so the calls must run in this order.
            // Lightness is checked only to whole units.
            Colors._ColorToRgba("hsla(0, 100%, 25%, 1)");
            Colors._RgbaToHsla();
            Assert.Equal(0, Colors._HSLA.H, 3);
            Assert.Equal(100, Colors._HSLA.S, 3);
            Assert.Equal(25, Colors._HSLA.L, 0);
        }

        [Fact]
        public void RefusedStringsAreNotColors()
        {
            // The rejected strings are an unknown name, five hex digits, rgb with two channels,
            // and null.
            Assert.False(Brush.IsValidColor("reddish"));
            Assert.False(Brush.IsValidColor("#12345"));
            Assert.False(Brush.IsValidColor("rgb(1, 2)"));
            Assert.False(Brush.IsValidColor(null));
            // Unparseable strings draw as opaque black.
            Assert.Equal("0,0,0,255", Rgba("reddish"));
        }

        [Fact]
        public void LightenAndDarkenInBothSpaces()
        {
            // HSL lightening moves L toward 100% by the fraction: black goes from 0% to 50%, grey
            // 128, and red goes from 50% to 75%, (255,128,128). Darkening halves red's 50% to 25%,
            // giving 128, and keeps the 0.5 alpha.
            Assert.Equal("rgba(128, 128, 128, 1)", Colors.Lighten("black", 0.5, ColorSpace.HSL));
            Assert.Equal("rgba(255, 128, 128, 1)", Colors.Lighten("red", 0.5, ColorSpace.HSL));
            Assert.Equal("rgba(128, 0, 0, 0.5)", Colors.Darken("rgba(255,0,0,0.5)", 0.5, ColorSpace.HSL));
            // Lab lightness 50 is the middle grey 119 in sRGB.
            Assert.Equal("rgba(119, 119, 119, 1)", Colors.Lighten("black", 0.5, ColorSpace.Lab));
            Assert.Equal("rgba(119, 119, 119, 1)", Colors.Darken("white", 0.5, ColorSpace.Lab));
            var darker = ((SolidPaint)new Brush("skyblue").Paint.Darken(0.2, ColorSpace.Lab)).Color;
            var lighter = ((SolidPaint)new Brush("skyblue").Paint.Lighten(0.2, ColorSpace.Lab)).Color;
            // Darkened skyblue must lose blue from its 235, and lightened skyblue must gain red
            // over its 135.
            Assert.True(PlatformConverters.StringToColor(darker).Blue < 235);
            Assert.True(PlatformConverters.StringToColor(lighter).Red > 135);
        }

        [Fact]
        public void BrushesAndFontRoundTripThroughJson()
        {
            // The 8-digit hex string survives serialization unchanged.
            var solid = JsonSerializer.Deserialize<Brush>(JsonSerializer.Serialize(new Brush("#ff000080")));
            Assert.Equal("#ff000080", ((SolidPaint)solid.Paint).Color);

            var lin = new Brush(new LinearGradientPaint(new[] { (0f, "white"), (0.5f, "red") }, Spot.Left, Spot.BottomRight));
            var lin2 = (LinearGradientPaint)JsonSerializer.Deserialize<Brush>(JsonSerializer.Serialize(lin)).Paint;
            Assert.Equal(Spot.Left, lin2.Start);
            Assert.Equal(Spot.BottomRight, lin2.End);
            // ColorStops is keyed by each stop's float offset.
            Assert.Equal("red", lin2.ColorStops[0.5f]);

            var rad = new Brush(new RadialGradientPaint(new[] { (0f, "yellow"), (1f, "blue") }, new Spot(0.3, 0.3, 2, 0), Spot.Center, 5, 40));
            var rad2 = (RadialGradientPaint)JsonSerializer.Deserialize<Brush>(JsonSerializer.Serialize(rad)).Paint;
            Assert.Equal(new Spot(0.3, 0.3, 2, 0), rad2.Start);
            Assert.Equal(5, rad2.StartRadius);
            Assert.Equal(40, rad2.EndRadius);
            Assert.Equal("blue", rad2.ColorStops[1f]);

            var font = new Font("Arial", 12.5f, FontStyle.Italic, FontUnit.Point, FontWeight.Bold);
            var font2 = JsonSerializer.Deserialize<Font>(JsonSerializer.Serialize(font));
            // The fonts are compared through their Stringify text.
            Assert.Equal(Font.Stringify(font), Font.Stringify(font2));
        }
    }
}
