namespace Northwoods.Go
{
    /// <summary>
    /// What fills or strokes an element: a colour string (held as a <see cref="SolidPaint"/>) or a gradient <see cref="Paint"/>.
    /// </summary>
    [TypeConverter(typeof(BrushTypeConverter))]
    [JsonConverter(typeof(BrushJsonConverter))]
    public class Brush
    {
        /// <summary>Creates a brush with the given paint.</summary>
        public Brush(Paint paint) { Paint = paint; }

        /// <summary>Creates a solid brush of a CSS colour string; a null colour gives a brush with no paint.</summary>
        public Brush(string color) { Paint = SolidPaint.Create(color); }

        /// <summary>The paint of this brush (null when it paints nothing).</summary>
        public Paint Paint { get; }

        /// <summary>True if the string is a CSS colour that the library can parse.</summary>
        public static bool IsValidColor(string color) { return Colors._TryParse(color, out _); }

        /// <inheritdoc />
        public override string ToString() { return "Brush(" + (Paint?.ToString() ?? "null") + ")"; }
    }
}
