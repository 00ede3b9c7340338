using SkiaSharp;

namespace Northwoods.Go
{
    /// <summary>
    /// What SkiaSharp drawing contexts share: measuring text in a <see cref="Font"/>.
    /// </summary>
    internal partial class ContextSkiaSharpBase
    {
        private static readonly Font _DefaultFont = new Font();

        /// <summary>Measures one line of text: its advance width and the font's line spacing.</summary>
        public static Size MeasureText(string str, Font font)
        {
            var f = (font ?? _DefaultFont).SkFont;
            double h = f.GetFontMetrics(out _);
            return new Size(_TextWidth(f, str), h);
        }

        // the advance width of a string (SKFont itself measures only glyph spans here)
        internal static float _TextWidth(SKFont font, string str)
        {
            if (string.IsNullOrEmpty(str)) return 0;
            using (var p = new SKPaint(font)) return p.MeasureText(str);
        }

        /// <summary>The distance from the top of a line to its baseline in the font.</summary>
        internal static double MeasureAscent(Font font)
        {
            (font ?? _DefaultFont).SkFont.GetFontMetrics(out var m);
            return -m.Ascent;
        }
    }
}
