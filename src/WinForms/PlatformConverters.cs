using System.IO;
using SkiaSharp;

namespace Northwoods.Go.WinForms;

/// <summary>
/// A static class to allow creating platform-dependent objects from
/// strings that describe CSS or .NET attributes.
/// </summary>
internal static class PlatformConverters
{
  /// <summary>
  /// Created on the first AddCustomCursor call and null until then, so every lookup must allow for
  /// null.
  /// </summary>
  static private Dictionary<string, Cursor>? _CustomCursors;

  /// <summary>
  /// A static functions to convert a string to an SKColor object.
  /// </summary>
  public static SKColor StringToColor(string colorStr)
  {
    // The conversion leaves its result in the shared Colors._RGBA, so that value is read right
    // after the call.
    Colors._ColorToRgba(colorStr);
    // Alpha is a 0-1 fraction scaled to a byte; e.g. 0.5 * 255 = 127.5, which the cast truncates
    // to 127.
    return new ((byte)Colors._RGBA.R,
                (byte)Colors._RGBA.G,
                (byte)Colors._RGBA.B,
                (byte)(Colors._RGBA.A * 255));
  }

  /// <summary>
  /// A static functions to convert a string to a System.Drawing.Color object.
  /// </summary>
  public static System.Drawing.Color StringToSDColor(this string colorStr)
  {
    Colors._ColorToRgba(colorStr);
    return System.Drawing.Color.FromArgb((int)(Colors._RGBA.A*255),
                Colors._RGBA.R,
                Colors._RGBA.G,
                Colors._RGBA.B);
  }

  /// <summary>
  /// Built once from the embedded cursor bytes when this class is first initialized.
  /// </summary>
  private static readonly Cursor _CopyCursor = GetCursor(Properties.Resources.CopyCursor);

  private static Cursor? GetCursor(byte[] arr)
  {
    using var stream = new MemoryStream(arr);
    return new Cursor(stream);
  }

  /// <summary>
  /// Add a custom cursor with a given name.
  /// </summary>
  /// <remarks>
  /// The name is trimmed and compared case-insensitively.
  /// <see cref="StringToCursor"/> looks up custom cursors when the string is not one of the known cursor names.
  /// </remarks>
  public static void AddCustomCursor(string name, Cursor cursor)
  {
    // Keys compare case-insensitively and are trimmed below, matching how StringToCursor trims and
    // lowercases. A repeated name replaces the earlier cursor.
    _CustomCursors ??= new (StringComparer.OrdinalIgnoreCase);
    _CustomCursors[name.Trim()] = cursor;
  }

  /// <summary>
  /// A static function to convert a string into a <see cref="Cursor"/>.
  /// </summary>
  public static Cursor StringToCursor(string cursorStr)
  {
    // Normalizing first lets names match regardless of padding or case; e.g. " Pointer " becomes
    // "pointer".
    cursorStr = cursorStr.Trim().ToLowerInvariant();
    Cursor? result;
    switch (cursorStr)
    {
      // An empty or all-whitespace name gives the default cursor.
      case ""          : result = Cursors.Default; break;
      // CSS standard cursors, from https://www.w3schools.com/cssref/pr_class_cursor.php
      case "none"      : result = null; break;
      case "help"      : result = Cursors.Help; break;
      case "pointer"   : result = Cursors.Hand; break;
      case "progress"  : result = Cursors.WaitCursor; break;
      case "wait"      : result = Cursors.WaitCursor; break;
      case "crosshair" : result = Cursors.Cross; break;
      case "text"      : result = Cursors.IBeam; break;
      case "copy"      : result = _CopyCursor; break;
      case "move"      : result = Cursors.SizeAll; break;
      case "all-scroll": result = Cursors.SizeAll; break;
      case "no-drop"   : result = Cursors.No; break;
      case "not-allowed":result = Cursors.No; break;
      case "col-resize": result = Cursors.VSplit; break;
      case "row-resize": result = Cursors.HSplit; break;
      case "n-resize"  : result = Cursors.SizeNS; break;
      case "s-resize"  : result = Cursors.SizeNS; break;
      case "ns-resize" : result = Cursors.SizeNS; break;
      case "e-resize"  : result = Cursors.SizeWE; break;
      case "w-resize"  : result = Cursors.SizeWE; break;
      case "ew-resize" : result = Cursors.SizeWE; break;
      case "nw-resize" : result = Cursors.SizeNWSE; break;
      case "se-resize" : result = Cursors.SizeNWSE; break;
      case "nwse-resize" : result = Cursors.SizeNWSE; break;
      case "ne-resize" : result = Cursors.SizeNESW; break;
      case "sw-resize" : result = Cursors.SizeNESW; break;
      case "nesw-resize":result = Cursors.SizeNESW; break;
      // .NET system cursors, from https://learn.microsoft.com/en-us/dotnet/api/system.windows.forms.cursors
      case "appstarting":result = Cursors.AppStarting; break;
      case "arrow"     : result = Cursors.Arrow; break;
      case "cross"     : result = Cursors.Cross; break;
      case "default"   : result = Cursors.Default; break;
      case "hand"      : result = Cursors.Hand; break;
      case "hsplit"    : result = Cursors.HSplit; break;
      case "ibeam"     : result = Cursors.IBeam; break;
      case "no"        : result = Cursors.No; break;
      case "nomove2d"  : result = Cursors.NoMove2D; break;
      case "nomovehoriz": result = Cursors.NoMoveHoriz; break;
      case "nomovevert": result = Cursors.NoMoveVert; break;
      case "paneast"   : result = Cursors.PanEast; break;
      case "panne"     : result = Cursors.PanNE; break;
      case "pannorth"  : result = Cursors.PanNorth; break;
      case "pannw"     : result = Cursors.PanNW; break;
      case "panse"     : result = Cursors.PanSE; break;
      case "pansouth"  : result = Cursors.PanSouth; break;
      case "pansw"     : result = Cursors.PanSW; break;
      case "panwest"   : result = Cursors.PanWest; break;
      case "sizeall"   : result = Cursors.SizeAll; break;
      case "sizenesw"  : result = Cursors.SizeNESW; break;
      case "sizens"    : result = Cursors.SizeNS; break;
      case "sizenwse"  : result = Cursors.SizeNWSE; break;
      case "sizewe"    : result = Cursors.SizeWE; break;
      case "uparrow"   : result = Cursors.UpArrow; break;
      case "vsplit"    : result = Cursors.VSplit; break;
      case "waitcursor": result = Cursors.WaitCursor; break;
      // Unknown names get null here, then try the custom cursors, then fall back to Default, so
      // this method never returns null.
      default: result = null; break;
    }
    // try custom cursors:
    if (result == null)
    {
      // Only names with a null result above reach this lookup, so a custom cursor registered under
      // a built-in name other than "none" is never returned.
      _CustomCursors?.TryGetValue(cursorStr, out result);
    }
    // else use the Default cursor:
    return result ?? Cursors.Default;
  }
}
