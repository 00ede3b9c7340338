/*
 * Resolves an image source string into a SkiaSharp raster image or SVG picture and attaches it to
 * an ImageElement. GetImageForURI tries sources in a fixed order and stops at the first that
 * yields an image. Strings ending in ".svg" go only to GetSvg; any other string tries the
 * diagram's resource manager, then an embedded resource of the entry assembly, a file path, an
 * HTTP GET, and finally base64 bytes. Failures at each step are mostly swallowed so that the next
 * source is tried, and if nothing loads the element is reported as errored. All instances share
 * one static HttpClient.
 */
using System.Net.Http;
using System.Resources;

using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Desktop;

namespace Northwoods.Go.WinForms;

internal class ImageManager : IImageManager
{
  static readonly HttpClient _Client = new HttpClient();
  readonly Dictionary<string, ImageElement> _PictureMap = new Dictionary<string, ImageElement>();

  public ImageManager()
  {
    // The header is added to the shared static client, so it applies to requests made by every
    // instance.
    _Client.DefaultRequestHeaders.Add("User-Agent", "GoDiagram Image Getter");
  }

  public Dictionary<string, ImageElement> PictureMap
  {
    get => _PictureMap;
  }

  public async Task GetImageForURI(string uri, ImageElement pic)
  {
    SKImage? img = null;
    // first check to see if it is an SVG
    if (uri.EndsWith(".svg"))
    {
      // If GetSvg returns null, the raster sources below are skipped and control falls through to
      // the error report.
      SKSvg? svg = await GetSvg(uri);
      if (svg != null)
      {
        SetImage(pic, svg);
        return;
      }
    }
    else
    {
      // then test for resource name:
      if (Diagram.ResourceManager != null)
      {
        try
        {
          // Only MissingManifestResourceException is caught here, so any other exception from the
          // lookup or from converting the resource leaves this method.
          object? resource = Diagram.ResourceManager.GetObject(uri, System.Globalization.CultureInfo.CurrentCulture);
          img = ConvertObjectToImage(resource);
        }
        catch (MissingManifestResourceException)
        {
        }
      }
      if (img != null)
      {
        SetImage(pic, img);
        return;
      }
      // then test if the string names an embedded resource file:
      try
      {
        System.Reflection.Assembly? asm = System.Reflection.Assembly.GetEntryAssembly();
        // The resource name is the assembly name, a dot, then the string; for example, assembly
        // "App" and "pic.png" give "App.pic.png". A null entry assembly throws, and the catch
        // below handles it.
        using (Stream? stm = asm!.GetManifestResourceStream(asm.GetName().Name + "." + uri))
        {
          if (stm != null)
          {
            using (var image = System.Drawing.Image.FromStream(stm)) img = image.AsSKImage();
          }
        }
      }
      catch (Exception)
      {
      }
      if (img != null)
      {
        SetImage(pic, img);
        return;
      }
      // then test if string names an existent file:
      try
      {
        // Any failure here, such as a missing file or an unreadable format, leaves img null so
        // that the URL attempt runs.
        using (var image = System.Drawing.Image.FromFile(uri)) img = image.AsSKImage();
      }
      catch (Exception)
      {
      }
      if (img != null)
      {
        SetImage(pic, img);
        return;
      }
      // then test if string names an existent URL:
      try
      {
        using (HttpResponseMessage response = await _Client.GetAsync(uri))
        {
          // A non-success status leaves img null without throwing.
          if (response.IsSuccessStatusCode)
          {
            using (Stream? stm = await response.Content.ReadAsStreamAsync())
            {
              if (stm != null)
              {
                using (var image = System.Drawing.Image.FromStream(stm)) img = image.AsSKImage();
              }
            }
          }
        }
      }
      catch (Exception)
      {
      }
      if (img != null)
      {
        SetImage(pic, img);
        return;
      }
      // then test for base64 encoded bytes for an image:
      try
      {
        // A string that is not valid base64 throws FormatException, which is swallowed before the
        // error report.
        byte[] bytes = Convert.FromBase64String(uri);
        img = bytes.AsSKImage();
      }
      catch (Exception)
      {
      }
      if (img != null)
      {
        SetImage(pic, img);
        return;
      }
    }
    // Reached only when every attempt for the string has failed.
    Picture.ImageError(pic, "errored");
    Trace.Warn("Unable to load image " + uri);
  }


  async Task<SKSvg?> GetSvg(string uri)
  {
    // One SKSvg is reused across attempts, and a non-null Picture after each attempt is what marks
    // success.
    SKSvg svg = new SKSvg();
    try
    {
      // test if the string names an embedded resource file:
      System.Reflection.Assembly? asm = System.Reflection.Assembly.GetEntryAssembly();
      using (Stream? stm = asm!.GetManifestResourceStream(asm.GetName().Name + "." + uri))
      {
        if (stm != null)
        {
          svg.Load(stm);
        }
      }
    }
    catch (Exception)
    {
    }
    if (svg.Picture != null)
    {
      return svg;
    }

    // then test if string names an existent file:
    try
    {
      svg.Load(uri);
    }
    catch (Exception)
    {
    }
    if (svg.Picture != null)
    {
      return svg;
    }

    // then test if string names an existent URL:
    try
    {
      using (HttpResponseMessage response = await _Client.GetAsync(uri))
      {
        if (response.IsSuccessStatusCode)
        {
          using (Stream? stm = await response.Content.ReadAsStreamAsync())
          {
            if (stm != null)
            {
              svg.Load(stm);
            }
          }
        }
      }
    }
    catch (Exception)
    {
    }
    if (svg.Picture != null)
    {
      return svg;
    }
    return null;
  }

  static void SetImage(ImageElement pic, SKImage img)
  {
    pic.Image = img;
    pic.Width = img.Width;
    pic.Height = img.Height;
    // Width and Height are set before ImageLoaded is called.
    Picture.ImageLoaded(pic, "loaded");
  }

  static void SetImage(ImageElement pic, SKSvg svg)
  {
    pic.Svg = svg;
    // An SVG's size comes from its canvas size, not from a rasterized image.
    pic.Width = svg.CanvasSize.Width;
    pic.Height = svg.CanvasSize.Height;
    Picture.ImageLoaded(pic, "loaded");
  }

  static SKImage? ConvertObjectToImage(object? obj)
  {
    // Types other than Image, Icon or byte[] yield null, so lookup moves on to the
    // embedded-resource attempt.
    if (obj == null) return null;
    if (obj is System.Drawing.Image image)
    {
      return image.AsSKImage();
    }
    else if (obj is System.Drawing.Icon icon)
    {
      return icon.AsSKImage();
    }
    else if (obj is byte[] bytes)
    {
      return bytes.AsSKImage();
    }
    return null;
  }
}

// see https://stackoverflow.com/questions/59794787/cannot-convert-from-system-drawing-image-to-skiasharp-skimage
internal static class BitmapExtensions
{
  public static SKImage AsSKImage(this System.Drawing.Image image)
  {
    // The image is copied into a new Bitmap, which is converted and then disposed.
    using var bitmap = new System.Drawing.Bitmap(image);
    return bitmap.ToSKImage();
  }

  public static SKImage AsSKImage(this System.Drawing.Icon icon)
  {
    using var bitmap = icon.ToBitmap();
    return bitmap.ToSKImage();
  }

  public static SKImage AsSKImage(this byte[] bytes)
  {
    using (var ms = new MemoryStream(bytes))
    {
      // If the bytes are not a readable image, the Bitmap constructor throws and the caller must
      // handle it.
      using (var bitmap = new System.Drawing.Bitmap(ms))
      {
        return bitmap.ToSKImage();
      }
    }
  }
}
