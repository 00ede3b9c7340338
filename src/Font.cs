/*
 * Provides small extension helpers and a Font value that stores a family, size, unit, style and
 * weight and turns them on demand into a SkiaSharp font and a System.Drawing font. Both platform
 * fonts are built lazily per instance; SkiaSharp styles and typefaces are kept in static caches
 * shared by every Font. Fonts are written to JSON as one semicolon-delimited string by Stringify
 * and read back by Parse. ImageElement holds a loaded bitmap as both a SkiaSharp image and the
 * original WinForms image, with its source and size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;
using Northwoods.Go.WinForms;

namespace Northwoods.Go
{
  #region ExtensionMethods

  /// <summary>
  /// This class defines some extension methods that should, but don't exist in .NET.
  /// </summary>
  [Undocumented]
  public static class ExtensionMethods
  {
    /// <summary>
    /// Returns true when the license manager reports design time, or when the control or any of its
    /// ancestors has a site in design mode.
    /// </summary>
    internal static bool IsDesignMode(this Control ctrl)
    {
      if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) return true;
      // Walks up Parent until null, because a nested control may have no site of its own while a
      // container above it does.
      for (var c = ctrl; c != null; c = c.Parent)
      {
        if (c.Site != null && c.Site.DesignMode) return true;
      }
      return false;
    }
    /// <summary>
    /// Convert a WinForms Font to a GoDiagram Font.
    /// </summary>
    public static Northwoods.Go.Font AsGoFont(this System.Drawing.Font font) { return new Northwoods.Go.Font(font); }

    /// <summary>
    /// Check the generic value against the default value.
    /// </summary>
    public static bool IsDefault<T>(this T value) { return EqualityComparer<T>.Default.Equals(value, default(T)); }

    /// <summary>
    /// Remove a range of items in a list using the index and the count.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list">The list from which to removem, must support IList.RemoveAt.</param>
    /// <param name="index">The index to the first item to remove.</param>
    /// <param name="count">The number of items to remove.</param>
    public static void RemoveRange<T>(this IList<T> list, int index, int count)
    {
      // Lists that are not List<T> remove at the same index count times, because each removal
      // shifts later items down; index 2 with count 3 removes the items originally at 2, 3 and 4.
      if (list is List<T> lst) lst.RemoveRange(index, count);
      else for (var i = 0; i < count; i++) { list.RemoveAt(index); }
    }

    /// <summary>
    /// Callback for checking if a str contains a substring, with a case options.
    /// </summary>
    public static bool Contains(this string source, string value, StringComparison comparison) { return source?.IndexOf(value, comparison) >= 0; }
  }
  #endregion

  /// <summary>
  /// An object that holds the family name, size, and optional unit, style and weight.
  /// </summary>
  [JsonConverter(typeof(FontJsonConverter))]
  public class Font
  {
    /// <summary>
    /// Keeps the given font as _SysFont so SysFont returns it unchanged. Only Italic is copied into
    /// Style. Unit becomes Point only for point-based fonts and otherwise keeps its default. Weight
    /// becomes Bold only for bold fonts and otherwise stays Regular.
    /// </summary>
    internal Font(System.Drawing.Font font)
    {
      _SysFont = font;
      Family = font.Name;
      Size = font.Size;
      if (font.Italic) Style |= FontStyle.Italic;
      if (font.Unit == System.Drawing.GraphicsUnit.Point) Unit = FontUnit.Point;
      if (font.Bold) Weight = FontWeight.Bold;
    }

    public Font() { }

    public Font(string family, float size)
    {
      Family = family;
      Size = size;
    }
    public Font(string family, float size, FontUnit unit)
    {
      Family = family;
      Size = size;
      Unit = unit;
    }
    public Font(string family, float size, FontStyle style)
    {
      Family = family;
      Size = size;
      Style = style;
    }
    public Font(string family, float size, FontWeight weight)
    {
      Family = family;
      Size = size;
      Weight = weight;
    }
    public Font(string family, float size, FontStyle style, FontUnit unit)
    {
      Family = family;
      Size = size;
      Style = style;
      Unit = unit;
    }
    public Font(string family, float size, FontWeight weight, FontUnit unit)
    {
      Family = family;
      Size = size;
      Weight = weight;
      Unit = unit;
    }
    public Font(string family, float size, FontStyle style, FontWeight weight)
    {
      Family = family;
      Size = size;
      Style = style;
      Weight = weight;
    }
    public Font(string family, float size, FontStyle style, FontUnit unit, FontWeight weight)
    {
      Family = family;
      Size = size;
      Style = style;
      Unit = unit;
      Weight = weight;
    }

    /// <summary>
    /// Defaults of Segoe UI and 13 apply whenever a constructor leaves these unset; Unit and Style
    /// start at their enum defaults.
    /// </summary>
    public string Family { get; } = "Segoe UI";
    public float Size { get; } = 13f;
    public FontUnit Unit { get; }
    public FontStyle Style { get; }

    public FontWeight Weight { get; } = FontWeight.Regular;

    /// <summary>
    /// True if the italic flag is set.
    /// </summary>
    public bool IsItalic { get { return (Style & FontStyle.Italic) == FontStyle.Italic; } }

    /// <summary>
    /// Static caches shared across all instances, so each style combination and each
    /// family-and-style pair is resolved once per process.
    /// </summary>
    private static readonly Dictionary<(SkiaSharp.SKFontStyleWeight, SkiaSharp.SKFontStyleWidth, SkiaSharp.SKFontStyleSlant), SkiaSharp.SKFontStyle> _FontStyleCache = new();
    private static readonly Dictionary<(string, SkiaSharp.SKFontStyle), SkiaSharp.SKTypeface> _TypefaceCache = new();
    /// <summary>
    /// Built on first use; the get-only properties cannot change afterwards, so the cached font
    /// stays consistent with them.
    /// </summary>
    private SkiaSharp.SKFont _SkFont;
    private System.Drawing.Font _SysFont;

    internal SkiaSharp.SKFont SkFont
    {
      get
      {
        // Point sizes are converted to pixels at 96 per inch, so 12 points become 12 * 96 / 72 =
        // 16; any other unit uses Size as given.
        if (_SkFont == null) _SkFont = new() { Typeface = _GetTypeface(), Size = Unit == FontUnit.Point ? Size * 96f / 72f : Size, Subpixel = true };
        return _SkFont;
      }
    }

    private SkiaSharp.SKTypeface _GetTypeface()
    {
      // Every weight other than Light and Bold maps to Normal.
      var weight = Weight switch
      {
        FontWeight.Light => SkiaSharp.SKFontStyleWeight.Light,
        FontWeight.Bold => SkiaSharp.SKFontStyleWeight.Bold,
        _ => SkiaSharp.SKFontStyleWeight.Normal
      };
      var slant = IsItalic ? SkiaSharp.SKFontStyleSlant.Italic : SkiaSharp.SKFontStyleSlant.Upright;
      // Reuses one SKFontStyle object per weight and slant, so equal combinations give the same
      // object for the typeface cache key.
      if (!_FontStyleCache.TryGetValue((weight, SkiaSharp.SKFontStyleWidth.Normal, slant), out var fs))
      {
        fs = new(weight, SkiaSharp.SKFontStyleWidth.Normal, slant);
        _FontStyleCache.Add((weight, SkiaSharp.SKFontStyleWidth.Normal, slant), fs);
      }
      if (!_TypefaceCache.TryGetValue((Family, fs), out var typeface))
      {
        // A family ending in .ttf is treated as a font file. It is first looked up in the resource
        // manager by name without the extension, so "MyFont.ttf" becomes "MyFont", and the entry
        // must be a byte array. Errors there are ignored.
        if (Family.EndsWith(".ttf"))
        {
          if (Diagram.ResourceManager != null)
          {
            try
            {
              var face = Family.Substring(0, Family.Length - 4);
              if (Diagram.ResourceManager.GetObject(face, System.Globalization.CultureInfo.CurrentCulture) is byte[] arr)
                using (var s = new System.IO.MemoryStream(arr)) { if (s != null) typeface = SkiaSharp.SKTypeface.FromStream(s); }
            }
            catch { }
          }
          // Falls back to a manifest resource in the entry assembly named after the assembly;
          // assembly "App" with "MyFont.ttf" reads "App.MyFont.ttf".
          if (typeface == null)
          {
            try
            {
              var asm = System.Reflection.Assembly.GetEntryAssembly();
              using (var stream = asm.GetManifestResourceStream(asm.GetName().Name + "." + Family))
              {
                if (stream != null) typeface = SkiaSharp.SKTypeface.FromStream(stream);
              }
            }
            catch { Trace.Warn("Failed to load embedded font: " + Family + "."); }
          }
        }
        // Families without .ttf, and font files that failed to load, go to system lookup. In debug
        // mode a returned family name that differs from the request signals a substitute.
        if (typeface == null)
        {
          typeface = SkiaSharp.SKTypeface.FromFamilyName(Family, fs);
          if (Diagram.Debug && typeface.FamilyName != Family) Trace.Warn("Unable to find font: " + Family + ".");
        }
        // Substituted typefaces are cached too, so the lookup and any warning happen once per
        // family and style.
        _TypefaceCache.Add((Family, fs), typeface);
      }
      return typeface;
    }

    /// <summary>
    /// Built lazily in pixel units with the same point-to-pixel conversion. Only Bold maps to a
    /// weight, so Light becomes Regular.
    /// </summary>
    internal System.Drawing.Font SysFont
    {
      get
      {
        if (_SysFont == null)
        {
          System.Drawing.Font font;
          try
          {
            var sz = Unit == FontUnit.Point ? Size * 96f / 72f : Size;
            var style = System.Drawing.FontStyle.Regular;
            if (Weight == FontWeight.Bold) style |= System.Drawing.FontStyle.Bold;
            if (IsItalic) style |= System.Drawing.FontStyle.Italic;
            font = new System.Drawing.Font(Family, sz, style, System.Drawing.GraphicsUnit.Pixel);
            // A name differing from the requested one means a different family was substituted.
            if (font.Name != font.OriginalFontName) Trace.Warn("Unknown font: '" + font.OriginalFontName + "', using generic sans serif.");
          }
          catch (ArgumentException e)
          {
            Trace.Warn(e.Message);
            // On ArgumentException the font becomes generic sans serif at 13 pixels, and that
            // fallback is cached like any other result.
            font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 13, System.Drawing.GraphicsUnit.Pixel);
          }
          _SysFont = font;
        }
        return _SysFont;
      }
    }

    /// <summary>
    /// Expects the five fields family;size;unit;style;weight written by Stringify, such as
    /// "Arial;12;Point;Italic;Bold". Blank or null input gives the default font, and fewer than
    /// five fields throws.
    /// </summary>
    public static Font Parse(string str)
    {
      if (string.IsNullOrWhiteSpace(str)) return new Font();
      var vals = str.Split(';');
      var family = vals[0];
      // Invariant culture matches Stringify, so "12.5" parses the same under any locale.
      var size = float.Parse(vals[1], System.Globalization.CultureInfo.InvariantCulture);
      var unit = (FontUnit)Enum.Parse(typeof(FontUnit), vals[2]);
      var style = (FontStyle)Enum.Parse(typeof(FontStyle), vals[3]);
      var weight = (FontWeight)Enum.Parse(typeof(FontWeight), vals[4]);
      return new Font(family, size, style, unit, weight);
    }
    public static object Parse(object str) { return Font.Parse((string)str); }
    /// <summary>
    /// Field order and invariant formatting must stay in step with Parse for values to round-trip.
    /// </summary>
    public static string Stringify(Font val) { return val.Family + ";" + val.Size.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" + val.Unit.ToString() + ";" + val.Style.ToString() + ";" + val.Weight.ToString(); }
    public static object Stringify(object val) { return Font.Stringify((Font)val); }
    public override string ToString() { return "Font(" + Font.Stringify(this) + ")"; }
  }

  /// <summary>
  /// Stores a font in JSON as a single string value, not as an object with properties.
  /// </summary>
  internal class FontJsonConverter : System.Text.Json.Serialization.JsonConverter<Font>
  {
    public override Font Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
      // A JSON null yields a null string, which Parse turns into a default Font.
      return Font.Parse(reader.GetString());
    }

    public override void Write(Utf8JsonWriter writer, Font value, JsonSerializerOptions options)
    {
      writer.WriteStringValue(Font.Stringify(value));
    }
  }

  /// <summary>
  /// A class used to manage displaying images in the diagram.
  /// </summary>
  public class ImageElement
  {
    /// <summary>
    /// Records the source and starts with _CannotDraw set. When an image is given, it keeps both
    /// the SkiaSharp copy and the original, copies the pixel size and notifies Picture that the
    /// image loaded. IsLoaded and IsComplete are left unset here, and a null image sets only Src.
    /// </summary>
    public ImageElement(string uri, System.Drawing.Image img)
    {
      _Init(uri);
      if (img != null)
      {
        Image = img.AsSKImage();
        PlatformImage = img;
        Width = img.Width;
        Height = img.Height;
        Picture.ImageLoaded(this, "loaded");
      }
    }

    #region properties

    public SkiaSharp.SKImage Image { get; internal set; }
    public SkiaSharp.Extended.Svg.SKSvg Svg { get; internal set; }
    public System.Drawing.Image PlatformImage { get; internal set; }
    public string Src { get; internal set; }
    public double Width { get; internal set; }
    public double Height { get; internal set; }
    public bool IsLoaded { get; internal set; }
    public bool IsComplete { get; internal set; }
    #endregion properties

    #region internal properties

    internal HashSet<Diagram> _Diagrams { get; set; }
    internal double _Ratio { get; set; }
    internal object _SavedErrorEvent { get; set; }
    internal object _SavedSuccessEvent { get; set; }
    internal bool _AttachedEvents { get; set; }
    #endregion internal properties

    #region public methods
    internal void AttachEvents()
    {
    }
    #endregion public methods

    #region private methods

    void _Init(string uri)
    {
      Src = uri;
      // Set to true for every new element, including one built with an image.
      _CannotDraw = true;
    }
    #endregion private methods

    #region internal computed properties

    /// <summary>
    /// Virtual so derived image types can decide for themselves whether drawing is possible.
    /// </summary>
    internal virtual bool _CannotDraw { get; set; }
    #endregion internal computed properties
  }
}
