using Northwoods.Go.Models;
using System;
using System.Collections.Generic;

namespace Northwoods.Go
{

  /// <summary>
  /// This simple <see cref="GraphObject"/> class is used to display an image
  /// specified by its source.
  /// </summary>
  /// <remarks>
  /// Normally you set the <see cref="Source"/> property to be the string URL of the image file to display.
  /// Loaded images are cached by source, so Pictures with the same source share the same <see cref="ImageElement"/>.
  /// You normally should not be setting the <see cref="Element"/> property explicitly, unless you want multiple Picture objects
  /// to display the exact same <see cref="ImageElement"/> object.
  /// </remarks>
  /// @category Panel
  /// @category Element
  /// @category Canvas
  public class Picture : GraphObject
  {
    private ImageElement _Element;
    private string _Source = "";
    private Rect _SourceRect = Rect.NoRect;

    private ImageStretch _ImageStretch = ImageStretch.Fill;
    private Flip _Flip;
    private Spot _ImageAlignment = Spot.Center;

    private Action<Picture, object> _ErrorFunction;
    private Action<Picture, object> _SuccessFunction;

    internal bool _Loaded;
    private bool _FirstError = true;

    /// <summary>
    /// Construct an empty Picture that has no specified source.
    /// </summary>
    public Picture() : base() { }

    /// <summary>
    /// Construct a Picture that shows the specific source.
    /// </summary>
    /// <param name="src">URL to an image</param>
    public Picture(string src) : this()
    {
      Source = src;
    }


    [Undocumented]
    public override string ToString()
    {
      return "Picture(" + this.Source + ")#" + this.GetHashCode();
    }

    /// <summary>
    /// Clear and remove all of the settings in the image cache.
    /// </summary>
    /// <param name="source">Optional, default "" value will empty all cached data from the image cache. Set to a specified <see cref="Picture.Source"/> value to remove a specific item.</param>
    [Undocumented]
    public static void ClearCache(string source = "")
    {
      var manager = Diagram._ImageManager;
      if (manager == null)
        return;
      var cache = manager.PictureMap;

      lock (cache)
      {
        if (source != "")
        {
          // Removes only the entry for this source; Pictures that already hold that ImageElement
          // keep it until their Source is set again.
          if (Diagram._ImageManager.PictureMap.TryGetValue(source, out _))
            cache.Remove(source);
        } //remove one item.
        else
        {
          // An empty source is the signal to drop every cached element, so a Picture whose Source
          // is "" can never clear just its own entry here.
          cache.Clear(); // clear the cache.
        }
      }
    }

    /// <summary>
    /// Queues this Picture for invalidation once its element has loaded; does nothing while no
    /// element is set, the element is still loading, or the Picture is not in a diagram.
    /// </summary>
    internal void CheckLoadStatus()
    {
      var e = this._Element;
      if (e == null)
        return;
      if (e.IsLoaded)
      {
        var d = this.Diagram;
        if (d != null)
        {
          d._PicturesToInvalidate.Add(this);
        }
      }
    }

    /// <summary> Get or set the image element. </summary>
    /// <remarks>
    /// This property provides
    /// direct access to an <see cref="ImageElement"/> object. This is normally created automatically by the
    /// source setter, but it can be set explicitly.
    /// </remarks> 
    public ImageElement Element
    {
      get
      {
        return this._Element;
      }
      set
      {
        var old = this._Element;
        // Reference comparison, so assigning the same ImageElement again raises no change event
        // and fires no callbacks.
        if (old != value)
        {
          var diagram = this.Diagram;
          // The diagram indexes Pictures by element, so the old registration must be dropped
          // before the field changes and the new one added after.
          if (diagram != null)
            diagram.ForgetPicture(this);
          this._Element = value;
          if (value != null)
          {
            if (diagram != null)
            {
              diagram.RememberPicture(this);
            }

            // A complete element will raise no more load events, so its saved outcome is replayed
            // here to this Picture's callbacks instead.
            if (value.IsComplete)
            {
              if (value._SavedErrorEvent != null && this._ErrorFunction != null)
              {
                this._ErrorFunction(this, value._SavedErrorEvent);
              }

              // Success is replayed only when no error was saved, so a Picture never gets both
              // callbacks from the same element.
              if (value.IsLoaded && value._SavedErrorEvent == null && this._SuccessFunction != null)
              {
                this._SuccessFunction(this, value._SavedSuccessEvent);
              }

              value.IsLoaded = true;
              // Without a real DesiredSize the natural size comes from the image, so measuring
              // must run again now that its width and height are known.
              if (!this.DesiredSize.IsReal())
              {
                this.InvalidMeasure = false;
                this.InvalidateMeasure(false);
              }
            }
            else
            {
              // Event handlers are attached once per element, however many Pictures share it; the
              // flag keeps later Pictures from attaching them again.
              if (!value._AttachedEvents)
              {
                value.AttachEvents();
                value._AttachedEvents = true;
              }
            }
          }
          this.RaiseChanged("Element", old, value);
          this.InvalidateDraw();
        }
      }
    }

    /// <summary>
    /// Get or set the URL of an image file.
    /// </summary>
    public string Source
    {
      get
      {
        return this._Source;
      }
      set
      {
        var old = this._Source;
        // Setting the same string again is a no-op and does not reload; ReloadSource clears the
        // cache and goes through "" to force a fresh load.
        if (old != value)
        {
          this._Source = value;
          // The element is resolved before InvalidateMeasure, so the next measure sees the new
          // element rather than the old one.
          SetPictureElementFromSource(Diagram, value);
          this.InvalidateMeasure(false);
          this.InvalidateDraw();
          this.RaiseChanged("Source", old, value);
        }
      }
    }

    internal void SetPictureElementFromSource(Diagram diagram, string uri)
    {
      // An empty source leaves the current Element untouched, so clearing Source does not detach
      // the image already shown.
      if (uri == "") return;
      var manager = Diagram._ImageManager;
      // Cache hit: Pictures with the same source share one ImageElement and the image is fetched
      // only once.
      if (!manager.PictureMap.TryGetValue(uri, out var element))
      {
        element = new ImageElement(uri, null);
        // The element is cached before the fetch starts, so a second Picture asking for the same
        // uri during loading gets the same element and does not start another fetch.
        manager.PictureMap[uri] = element;
        manager.GetImageForURI(uri, element);
      }
      this.Element = element;
    }

    /// <summary>
    /// Runs once when a shared element finishes loading; it fans the result out to every Picture
    /// with this source in each diagram that registered interest.
    /// </summary>
    internal static void ImageLoaded(ImageElement img, object e)
    {
      img.IsLoaded = true;
      img.IsComplete = true;
      img._CannotDraw = false;
      // A load that succeeds after an earlier failure clears the saved error, so DrawProtected
      // will draw the image again.
      img._SavedErrorEvent = null;

      if (img._Diagrams == null) return;

      foreach (var diag in img._Diagrams)
      {
        diag.InvalidateDraw();
        var src = img.Src;
        List<Picture> pics = null;
        diag._PicturesMap.TryGetValue(src, out pics);
        if (pics != null)
        {
          // A copy is iterated because a success callback may change the Picture, for example its
          // Source, which would modify the diagram's list during enumeration.
          foreach (Picture pic in new List<Picture>(pics))
          {
            diag._PicturesToInvalidate.Add(pic);
            diag.RequestUpdate();
            // remember the first success event for Pictures that get this element later
            if (img._SavedSuccessEvent == null)
              img._SavedSuccessEvent = e;
            var success = pic._SuccessFunction;
            if (success != null)
              success(pic, e);
          }
        }
      }
      // The diagram list is dropped after notifying; Pictures that take this element later are
      // served by the replay in the Element setter.
      img._Diagrams = null;
    }

    internal static void ImageError(ImageElement img, object e)
    {
      // Saved before notifying, so Pictures that take this element later still get their error
      // callback through the Element setter.
      img._SavedErrorEvent = e;
      img.IsComplete = true;

      if (img._Diagrams == null) return;

      foreach (var diag in img._Diagrams)
      {
        var src = img.Src;
        List<Picture> pics = null;
        diag._PicturesMap.TryGetValue(src, out pics);
        if (pics != null)
        {
          // A copy is iterated because an error callback may change the Picture, for example its
          // Source, which would modify the diagram's list during enumeration.
          foreach (Picture pic in new List<Picture>(pics))
          {
            var error = pic.ErrorFunction;
            if (error != null)
            {
              error(pic, e);
            }
          }
        }
      }
      img._Diagrams = null;
    }

    /// <summary>
    /// Reloads the Picture .
    /// </summary>
    /// <remarks>
    /// This clears the cached image for the <see cref="Source"/>, sets the <see cref="Source"/> to an empty string
    /// and then sets it back, thus making it reload the image.
    /// </remarks>
    public void ReloadSource()
    {
      if (this.Source == "")
        return;
      // The cache entry must be removed first, otherwise setting Source back would find the same
      // element and not fetch again.
      Picture.ClearCache(this.Source);
      var src = this.Source;
      // Going through "" makes the second assignment count as a change; without it the Source
      // setter would see the same string and do nothing.
      this.Source = "";
      this.Source = src;
    }

    /// <summary>
    /// This just invalidates the shape, thus causing it to be drawn again.
    /// </summary>
    /// <remarks>
    /// You do not normally need to explicitly call this method.
    /// </remarks>
    public void Redraw()
    {
      this.InvalidateDraw();
    }

    /// <summary>
    /// Specify a rectangular part of the image to display.
    /// </summary>
    public Rect SourceRect
    {
      get
      {
        return this._SourceRect;
      }
      set
      {
        var old = this._SourceRect;
        if (!old.Equals(value))
        {
          this._SourceRect = value;
          this.InvalidateDraw();
          this.RaiseChanged("SourceRect", old, value);
        }
      }
    }

    /// <summary>
    /// Get or set how the image is stretched.
    /// </summary>
    /// <remarks>
    /// The default value is <see cref="ImageStretch.Fill"/>.
    /// </remarks>
    public ImageStretch ImageStretch
    {
      get
      {
        return this._ImageStretch;
      }
      set
      {
        var old = this._ImageStretch;
        if (old != value)
        {
          this._ImageStretch = value;
          this.InvalidateDraw();
          this.RaiseChanged("ImageStretch", old, value);
        }
      }
    }

    /// <summary>
    /// Get or set how the image is flipped.
    /// </summary>
    /// <remarks>
    /// The default value is <see cref="Flip.None"/>.
    /// Even if the flip value is not `'None'`, the image will not actually
    /// be flipped unless the <see cref="Element"/> property's source has been loaded.
    /// </remarks>
    public Flip Flip
    {
      get
      {
        return this._Flip;
      }
      set
      {
        var old = this._Flip;
        if (old != value)
        {
          this._Flip = value;
          this.InvalidateDraw();
          this.RaiseChanged("Flip", old, value);
        }
      }
    }

    /// <summary>
    /// Gets or sets how the image is aligned within the
    /// area the Picture occupies.
    /// </summary>
    /// <remarks>
    /// The default value is <see cref="Spot.Center"/>.
    /// </remarks>
    public Spot ImageAlignment
    {
      get
      {
        return this._ImageAlignment;
      }
      set
      {
        var old = this._ImageAlignment;
        if (!old.Equals(value))
        {
          this._ImageAlignment = value;
          this.InvalidateDraw();
          this.RaiseChanged("ImageAlignment", old, value);
        }
      }
    }

    /// <summary>
    /// Get or set the function that is called when there was an exception trying to load the picture.
    /// </summary>
    /// <remarks>
    /// The function takes two arguments, the picture and an exception object.
    /// The default value is null, which does nothing.
    /// </remarks>
    public Action<Picture, object> ErrorFunction
    {
      get
      {
        return this._ErrorFunction;
      }
      set
      {
        var old = this._ErrorFunction;
        if (old != value)
        {
          this._ErrorFunction = value;
          this.RaiseChanged("ErrorFunction", old, value);
        }
      }
    }

    /// <summary>
    /// Get or set the function that is called when the picture is loaded.
    /// </summary>
    /// <remarks>
    /// The function takes two arguments, the picture and an event object.
    /// The default value is null, which does nothing.
    /// </remarks>
    public Action<Picture, object> SuccessFunction
    {
      get
      {
        return this._SuccessFunction;
      }
      set
      {
        var old = this._SuccessFunction;
        if (old != value)
        {
          this._SuccessFunction = value;
          this.RaiseChanged("SuccessFunction", old, value);
        }
      }
    }

    internal override void DrawProtected(IDrawingContext context, Diagram diagram)
    {
      var image = this._Element;
      if (image == null) return;

      // Nothing is drawn until the element is loaded; an element with a saved load error is also
      // skipped.
      if (image._CannotDraw) return;
      if (image._SavedErrorEvent != null) return;  // more efficient: if error occurred, do not draw

      var b = this.NaturalBounds;
      double sx = 0;
      double sy = 0;
      double sw = image.Width;
      double sh = image.Height;
      // A zero image dimension falls back to the Picture's own bounds; if that is also zero there
      // is nothing to draw.
      if (sw == 0) sw = b.Width;
      if (sh == 0) sh = b.Height;
      if (sw == 0 || sh == 0) return;

      // A real SourceRect replaces the whole image as the source region, in image pixels.
      if (this.SourceRect.IsReal())
      {
        sx = this._SourceRect.X;
        sy = this._SourceRect.Y;
        sw = this._SourceRect.Width;
        sh = this._SourceRect.Height;
      }

      var calcw = sw;
      var calch = sh;

      var im = this._ImageStretch;
      var align = this._ImageAlignment;
      // With no stretch the image keeps its pixel size; when it is larger than the bounds, the
      // visible window is moved by the alignment. For example, a 200-wide image in 100-wide bounds
      // aligned at X 0.5 gives sx = 200*0.5 - 100*0.5 = 50.
      if (im == ImageStretch.None)
      {
        // With a SourceRect set, the source region is not cropped or moved here.
        if (!SourceRect.IsReal())
        {
          if (calcw >= b.Width) sx = sx + align.OffsetX + (calcw * align.X - b.Width * align.X);
          if (calch >= b.Height) sy = sy + align.OffsetY + (calch * align.Y - b.Height * align.Y);
          sw = Math.Min(b.Width, calcw);
          sh = Math.Min(b.Height, calch);
        }
      }
      else if (im == ImageStretch.Fill)
      {
        calcw = b.Width;
        calch = b.Height;
      }
      else if (im == ImageStretch.Uniform || im == ImageStretch.UniformToFill)
      {
        double f = 0;
        if (im == ImageStretch.Uniform)
          f = Math.Min(b.Height / calch, b.Width / calcw);
        else if (im == ImageStretch.UniformToFill)
          f = Math.Max(b.Height / calch, b.Width / calcw);
        calcw *= f;
        calch *= f;

        // UniformToFill overflows on one axis, so that axis is cropped in source space: the
        // alignment picks the window, and sw/sh shrink so the scaled result exactly fills the
        // bounds.
        if (im == ImageStretch.UniformToFill)
        {
          if (calcw >= b.Width) sx = (sx + align.OffsetX + (calcw * align.X - b.Width * align.X) / calcw) * sw;
          if (calch >= b.Height) sy = (sy + align.OffsetY + (calch * align.Y - b.Height * align.Y) / calch) * sh;
          sw *= 1 / (calcw / b.Width);
          sh *= 1 / (calch / b.Height);
          calcw = b.Width;
          calch = b.Height;
        }
      }
      // else something has gone wrong, don't change defaults

      double offx = 0;
      // When the drawn image is smaller than the bounds on an axis, the alignment moves it inside
      // the empty space. For example, a 60-wide image in 100-wide bounds at X 0.5 gives offx =
      // 100*0.5 - 60*0.5 = 20.
      if (calcw < b.Width) offx = align.OffsetX + (b.Width * align.X - calcw * align.X);
      double offy = 0;
      if (calch < b.Height) offy = align.OffsetY + (b.Height * align.Y - calch * align.Y);

      // Flip mirrors around the drawn area: a translate by the drawn size, then a negative scale,
      // keeps the image in the same place.
      switch (this.Flip)
      {
        case Flip.Horizontal:
          context.Translate(Math.Min(b.Width, calcw), 0);
          context.Scale(-1, 1);
          break;
        case Flip.Vertical:
          context.Translate(0, Math.Min(b.Height, calch));
          context.Scale(1, -1);
          break;
        case Flip.Both:
          context.Translate(Math.Min(b.Width, calcw), Math.Min(b.Height, calch));
          context.Scale(-1, -1);
          break;
      }

      context.CommitTransform();
      try
      {
        // A failed draw is logged only the first time per Picture, so it does not flood the trace
        // on every repaint; the transform is still undone below.
        context.DrawImage(image, sx, sy, sw, sh, offx, offy, Math.Min(b.Width, calcw), Math.Min(b.Height, calch));
      }
      catch (Exception exc)
      {
        if (this._FirstError)
          Trace.Debug(exc.ToString());
        this._FirstError = false;
      }

      // Reverses the flip in the opposite order so the context is left as it was for the drawing
      // that follows.
      switch (this.Flip)
      {
        case Flip.Horizontal:
          context.Scale(-1, 1);
          context.Translate(-Math.Min(b.Width, calcw), 0);
          break;
        case Flip.Vertical:
          context.Scale(1, -1);
          context.Translate(0, -Math.Min(b.Height, calch));
          break;
        case Flip.Both:
          context.Scale(-1, -1);
          context.Translate(-Math.Min(b.Width, calcw), -Math.Min(b.Height, calch));
          break;
        case Flip.None:
          break;
      }
    }

    public override Rect NaturalBounds
    {
      get
      {
        return this._NaturalBounds;
      }
    }

    private protected override void MeasureProtected( double width,  double height, double minw = 0, double minh = 0)
    {
      var size = this.DesiredSize;
      var active = this.GetEffectiveStretch(true);
      var image = this._Element;
      // Latches once: after the element is complete, this Picture measures from the image size
      // even if the element is later replaced.
      if (!this._Loaded && image != null && image.IsComplete)
        this._Loaded = true;

      // With no element there is no natural size, so an infinite available size falls back to 0.
      if (image == null)
      {
        if (!Util.IsFinite(width)) width = 0;
        if (!Util.IsFinite(height)) height = 0;
      }

      // When the size is not given and not stretched on this axis, the loaded image or SourceRect
      // sets the width; until then the available width is kept.
      if (!Util.IsFinite(size.Width) && active != Stretch.Fill && active != Stretch.Horizontal)
      {
        if (image != null && this._Loaded)
        {
          if (SourceRect.IsReal())
            width = this._SourceRect.Width;
          else
            width = image.Width;
        }
      }
      else
      {
        if (!Util.IsFinite(width))
        {
          if (this.SourceRect.IsReal())
            width = this._SourceRect.Width;
          else
            width = image.Width;
        }
        // A fixed or stretched width ignores the incoming minimum; MinSize still applies below.
        minw = 0;
      }
      if (!Util.IsFinite(size.Height) && active != Stretch.Fill && active != Stretch.Vertical)
      {
        if (image != null && this._Loaded)
        {
          if (SourceRect.IsReal())
            height = this._SourceRect.Height;
          else
            height = image.Height;
        }
      }
      else
      {
        if (!Util.IsFinite(height))
        {
          if (this.SourceRect.IsReal())
            height = this._SourceRect.Height;
          else
            height = image.Height;
        }
        minh = 0;
      }

      // An explicit DesiredSize overrides anything taken from the image, but MinSize and MaxSize
      // still clamp it.
      if (Util.IsFinite(size.Width)) width = size.Width;
      if (Util.IsFinite(size.Height)) height = size.Height;

      var max = this.MaxSize;
      var min = this.MinSize;
      minw = Math.Max(minw, min.Width);
      minh = Math.Max(minh, min.Height);
      width = Math.Min(max.Width, width);
      height = Math.Min(max.Height, height);
      width = Math.Max(minw, width);
      height = Math.Max(minh, height);

      // Until loading is complete an infinite size is reduced to 0, so an unloaded image never
      // produces infinite bounds.
      if (image != null && !image.IsComplete)
      {
        if (!Util.IsFinite(width)) width = 0;
        if (!Util.IsFinite(height)) height = 0;
      }

      this._NaturalBounds.Width = width;
      this._NaturalBounds.Height = height;
      this._MeasureRect(0, 0, width, height);
    }

    private protected override void ArrangeProtected(double fx, double fy, double fw, double fh)
    {
      CommonArrange(fx, fy, fw, fh);
    }

    [Undocumented]
    public new Picture Bind(params Binding[] bindings)
    {
      return base.Bind<Picture>(bindings);
    }
    [Undocumented]
    public new Picture Bind(IEnumerable<Binding> bindings)
    {
      return base.Bind<Picture>(bindings);
    }
    [Undocumented]
    public new Picture Bind(string prop, TargetConversion conv = default, BackConversion backconv = default)
    {
      return base.Bind<Picture>(prop, prop, conv, backconv);
    }
    [Undocumented]
    public new Picture Bind(string prop, TargetConversion conv, SimpleConversion backconv)
    {
      return base.Bind<Picture>(prop, prop, conv, backconv);
    }
    [Undocumented]
    public new Picture Bind(string prop, SimpleConversion conv, BackConversion backconv = default)
    {
      return base.Bind<Picture>(prop, prop, conv, backconv);
    }
    [Undocumented]
    public new Picture Bind(string prop, SimpleConversion conv, SimpleConversion backconv)
    {
      return base.Bind<Picture>(prop, prop, conv, backconv);
    }
    [Undocumented]
    public new Picture Bind(string targetprop, string sourceprop, TargetConversion conv = default, BackConversion backconv = default)
    {
      return base.Bind<Picture>(targetprop, sourceprop, conv, backconv);
    }
    [Undocumented]
    public new Picture Bind(string targetprop, string sourceprop, TargetConversion conv, SimpleConversion backconv)
    {
      return base.Bind<Picture>(targetprop, sourceprop, conv, backconv);
    }
    [Undocumented]
    public new Picture Bind(string targetprop, string sourceprop, SimpleConversion conv, BackConversion backconv = default)
    {
      return base.Bind<Picture>(targetprop, sourceprop, conv, backconv);
    }
    [Undocumented]
    public new Picture Bind(string targetprop, string sourceprop, SimpleConversion conv, SimpleConversion backconv)
    {
      return base.Bind<Picture>(targetprop, sourceprop, conv, backconv);
    }
    [Undocumented]
    public new Picture Set(string propertyname, object value)
    {
      return base.Set<Picture>(propertyname, value);
    }
    [Undocumented]
    public new Picture Set(Picture obj)
    {
      return base.Set<Picture>(obj);
    }
    [Undocumented]
    public new Picture Set(object props)
    {
      return base.Set<Picture>(props);
    }
    [Undocumented]
    public new Picture Apply(Action<Picture> func)
    {
      return base.Apply<Picture>(func);
    }
    [Undocumented]
    public new Picture Trigger(params AnimationTrigger[] triggers)
    {
      return base.Trigger<Picture>(triggers);
    }
    [Undocumented]
    public new Picture Trigger(IEnumerable<AnimationTrigger> triggers)
    {
      return base.Trigger<Picture>(triggers);
    }
    [Undocumented]
    public new Picture Trigger(string propertyName, (int? duration, Action<Animation>, EasingFunction)? animationSettings = default, StartCondition? startCondition = default)
    {
      return base.Trigger<Picture>(propertyName, animationSettings, startCondition);
    }
  }
}
