/*
 * Implements a canvas-style drawing context on top of GDI+, drawing into an offscreen bitmap whose
 * Graphics is created by Resize. Style setters keep a cached System.Drawing pen, brush and font in
 * step with canvas-like state, and path methods build a GraphicsPath while tracking the current
 * point themselves. Fill and Stroke draw that path, with an optional shadow drawn first. Rotate,
 * Scale, Translate, SetTransform and Transform only change _CachedTransform, which reaches the
 * Graphics when CommitTransform runs, as ClearRect does first. Gradient brushes are made once per
 * (brush, width, height) key, kept in _GradientArr at the index held by their GradientRef, and
 * receive their colours later through AddColorStops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace Northwoods.Go.WinForms {
  internal class ContextGdiPlus : IDrawingContext {
    /// <summary>
    /// Stays null until the first Resize to a non-zero size, so every drawing call needs a Resize
    /// first.
    /// </summary>
    internal Graphics Graphics;
    internal Bitmap UnderlyingBitmap;
    internal Color BackColor;
    /// <summary>
    /// These quality settings are copied onto each Graphics that NewBitmap creates.
    /// </summary>
    SmoothingMode _SmoothingMode = SmoothingMode.HighQuality;
    TextRenderingHint _TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
    InterpolationMode _InterpolationMode = InterpolationMode.HighQualityBicubic;
    CompositingQuality _CompositingQuality = CompositingQuality.AssumeLinear;
    PixelOffsetMode _PixelOffsetMode = PixelOffsetMode.HighQuality;
    /// <summary>
    /// Holds one saved state only: a second Save replaces the first, and Restore clears the slot.
    /// </summary>
    private GraphicsState _SavedState = null;
    private global::System.Drawing.Font _CurrentFont { get; set; } = new global::System.Drawing.Font(FontFamily.GenericSansSerif, 13, GraphicsUnit.Pixel);
    private Pen _CurrentPen { get; set; } = new Pen(Color.Black);
    private global::System.Drawing.Brush _CurrentBrush { get; set; } = new SolidBrush(Color.Black);
    private SolidBrush _BackgroundBrush { get; set; } = new SolidBrush(Color.White);
    /// <summary>
    /// Maps a (brush, width, height) key to the GradientRef whose UID indexes _GradientArr.
    /// </summary>
    public Dictionary<(Brush b, double w, double h), GradientRef> ConstructedGradients { get; } = new Dictionary<(Brush b, double w, double h), GradientRef>();
    /// <summary>
    /// Owns every gradient brush; style setters check membership here so that they never dispose a
    /// gradient brush that a GradientRef can still select.
    /// </summary>
    List<global::System.Drawing.Brush> _GradientArr = new List<global::System.Drawing.Brush>();
    public Transform _CachedTransform { get; } = new Transform();
    private double _LineWidth = 1;
    private LineCap _LineCap;
    private LineJoin _LineJoin;
    private double _MiterLimit = 10;
    private double _GlobalAlpha = 1;
    /// <summary>
    /// Null until BeginPath; every path method except Rect dereferences it.
    /// </summary>
    private GraphicsPath _CurrentPath;
    /// <summary>
    /// GDI+ path methods need both endpoints, so the start of each segment comes from here.
    /// </summary>
    private PointF _CurrPt;
    /// <summary>
    /// Each gradient creation adds one brush and increments this, so it always equals
    /// _GradientArr.Count and doubles as the next UID.
    /// </summary>
    private int _GradientIdx;
    private string _FillStyle;
    private string _StrokeStyle;
    private Font _Font;
    private TextAlign _TextAlign;
    private float _ShadowBlur;
    private string _ShadowColor;
    private float _ShadowOffsetX;
    private float _ShadowOffsetY;
    private bool HasShadowsOn;
    /// <summary>
    /// Shadow offsets are divided by this so that they keep their size whatever the document scale.
    /// </summary>
    private double _DocumentScale = 1.0;

    public ContextGdiPlus(Color bgColor) {
      BackColor = bgColor;
    }

    void NewBitmap(int width, int height) {
      // A zero width or height keeps the current bitmap, because the Bitmap constructor throws on
      // a zero size.
      if (width == 0 || height == 0) return;
      // The replaced bitmap and its Graphics are released, not left to the finalizer.
      Graphics?.Dispose();
      UnderlyingBitmap?.Dispose();
      var PixelFudge = 0;
      UnderlyingBitmap = new Bitmap(width + PixelFudge, height + PixelFudge);
      var g = global::System.Drawing.Graphics.FromImage(UnderlyingBitmap);
      // Pixel units make one untransformed unit equal one bitmap pixel.
      g.PageUnit = GraphicsUnit.Pixel;
      g.SmoothingMode = _SmoothingMode;
      g.TextRenderingHint = _TextRenderingHint;
      g.InterpolationMode = _InterpolationMode;
      g.CompositingQuality = _CompositingQuality;
      g.PixelOffsetMode = _PixelOffsetMode;
      Graphics = g;
    }

    public int Width { get; private set; } = 0;
    public int Height { get; private set; } = 0;

    public bool ClipInsteadOfFill { get; set; } = false;

    public string FillStyle {
      get => _FillStyle;
      set {
        // Trimming before the comparison makes " red" and "red" count as the same style, so the
        // brush is kept.
        value = value.Trim();
        if (_FillStyle != value) {
          _FillStyle = value;
          // Gradient brushes are shared from _GradientArr and stay alive. Any other brush belongs
          // to this context and is disposed.
          if (_CurrentBrush != null && !_GradientArr.Contains(_CurrentBrush)) _CurrentBrush.Dispose();
          // Global alpha is applied when the brush is built, so a later GlobalAlpha change does
          // not affect this brush until the style changes.
          _CurrentBrush = new SolidBrush(ApplyGlobalAlpha(value.StringToSDColor()));
        }
      }
    }

    public string StrokeStyle {
      get => _StrokeStyle;
      set {
        value = value.Trim();
        if (_StrokeStyle != value) {
          _StrokeStyle = value;
          if (_CurrentPen != null) _CurrentPen.Dispose();
          // Replacing the pen drops its width, caps, join, miter limit and dash, so the cached
          // values are reset to match the fresh pen.
          _CurrentPen = new Pen(ApplyGlobalAlpha(value.StringToSDColor()));
          ResetCurrentPen();
        }
      }
    }

    Color ApplyGlobalAlpha(Color orig) {
      if (_GlobalAlpha == 1.0) {
        return orig;
      }
      else {
        // Global alpha multiplies the colour's own alpha; 0.5 on an opaque colour gives 127.
        return Color.FromArgb((int)(orig.A * _GlobalAlpha), orig);
      }
    }

    public Font Font {
      get => _Font;
      set {
        // Fonts are compared by reference, so an equal but separate Font object still replaces
        // _CurrentFont.
        if (!object.ReferenceEquals(_Font, value)) {
          _Font = value;
          _CurrentFont = value.SysFont;
        }
      }
    }

    public TextAlign TextAlign {
      get => _TextAlign;
      set {
        if (_TextAlign == value) return;
        _TextAlign = value;
      }
    }

    public TextBaseline TextBaseline {
      get => throw new NotImplementedException();
      set => throw new NotImplementedException();
    }

    public double LineWidth {
      get => _LineWidth;
      set {
        // The early return depends on _LineWidth matching the pen, which ResetCurrentPen restores
        // whenever the pen is replaced.
        if (_LineWidth == value) return;
        _LineWidth = value;
        _CurrentPen.Width = (float)value;
      }
    }

    public LineCap LineCap {
      get => _LineCap;
      set {
        if (_LineCap == value) return;
        _LineCap = value;
        // Canvas "butt" corresponds to GDI+ Flat. Any unlisted value also becomes Flat.
        var lc = global::System.Drawing.Drawing2D.LineCap.Flat;
        switch (_LineCap) {
          case Go.LineCap.Butt: lc = global::System.Drawing.Drawing2D.LineCap.Flat; break;
          case Go.LineCap.Round: lc = global::System.Drawing.Drawing2D.LineCap.Round; break;
          case Go.LineCap.Square: lc = global::System.Drawing.Drawing2D.LineCap.Square; break;
        }
        _CurrentPen.StartCap = lc;
        _CurrentPen.EndCap = lc;
      }
    }

    public LineJoin LineJoin {
      get => _LineJoin;
      set {
        if (_LineJoin == value) return;
        _LineJoin = value;
        var lj = global::System.Drawing.Drawing2D.LineJoin.Miter;
        switch (_LineJoin) {
          case Go.LineJoin.Miter: lj = global::System.Drawing.Drawing2D.LineJoin.Miter; break;
          case Go.LineJoin.Bevel: lj = global::System.Drawing.Drawing2D.LineJoin.Bevel; break;
          case Go.LineJoin.Round: lj = global::System.Drawing.Drawing2D.LineJoin.Round; break;
        }
        _CurrentPen.LineJoin = lj;
      }
    }

    public double MiterLimit {
      get => _MiterLimit;
      set {
        if (_MiterLimit == value) return;
        _MiterLimit = value;
        _CurrentPen.MiterLimit = (float)value;
      }
    }

    public double GlobalAlpha {
      get => _GlobalAlpha;
      set {
        if (_GlobalAlpha == value) return;
        // Only stored here. ApplyGlobalAlpha reads it when brushes, pens, gradient stops and
        // shadows are built, and DrawImage reads it when drawing.
        _GlobalAlpha = value;
      }
    }

    public CompositeOperation GlobalCompositeOperation {
      get => throw new NotImplementedException();
      set => throw new NotImplementedException();
    }

    public bool ImageSmoothingEnabled {
      get => throw new NotImplementedException();
      set => throw new NotImplementedException();
    }

    public float ShadowBlur {
      get => _ShadowBlur;
      set {
        if (_ShadowBlur == value) return;
        _ShadowBlur = value;
      }
    }

    public string ShadowColor {
      get => _ShadowColor;
      set {
        if (_ShadowColor == value) return;
        _ShadowColor = value;
      }
    }

    public float ShadowOffsetX {
      get => _ShadowOffsetX;
      set {
        if (_ShadowOffsetX == value) return;
        _ShadowOffsetX = value;
      }
    }

    public float ShadowOffsetY {
      get => _ShadowOffsetY;
      set {
        if (_ShadowOffsetY == value) return;
        _ShadowOffsetY = value;
      }
    }


    /// <summary>
    /// SetClip with a path replaces the existing clip rather than intersecting with it.
    /// </summary>
    public void Clip() => Graphics.SetClip(_CurrentPath);

    public void Fill() {
      // The shadow is drawn before the shape so that the shape covers it.
      MaybeShadow(true);
      // A PathGradientBrush paints only inside its own ellipse, so the rest of the path is first
      // filled with the first interpolation colour. Because AddColorStops reverses the stops, that
      // colour is the outermost stop's.
      if (_CurrentBrush is global::System.Drawing.Drawing2D.PathGradientBrush pgb &&
          pgb.InterpolationColors != null &&
          _RadialEllipse != null) {
        using (var sb = new SolidBrush(pgb.InterpolationColors.Colors.First())) {
          using (var r = new Region(_CurrentPath)) {
            r.Exclude(_RadialEllipse);
            Graphics.FillRegion(sb, r);
          }
        }
      }
      Graphics.FillPath(_CurrentBrush, _CurrentPath);
    }

    /// <summary>
    /// In clip mode a fill pass becomes a clip call.
    /// </summary>
    public void FillContext(Brush areaBackground) => FillOrClip();

    private void FillOrClip() {
      if (ClipInsteadOfFill) Clip(); else Fill();
    }

    public void FillRect(double x, double y, double width, double height) => FillRect((float)x, (float)y, (float)width, (float)height);

    /// <summary>
    /// Fills straight from the arguments, without the current path and without a shadow.
    /// </summary>
    public void FillRect(float x, float y, float width, float height) => Graphics.FillRectangle(_CurrentBrush, new RectangleF(x, y, width, height));

    public void FillText(string text, double x, double y, double baselineY, double? maxWidth = null) => FillText(text, (float)x, (float)y, (float?)maxWidth);

    public void FillText(string text, float x, float y, float? maxWidth = null) {
      using var sf = new StringFormat();
      // Start and any unlisted value align near, and End aligns far like Right.
      switch (TextAlign) {
        case TextAlign.Right:
        case TextAlign.End:
          sf.Alignment = StringAlignment.Far;
          break;
        case TextAlign.Center:
          sf.Alignment = StringAlignment.Center;
          break;
        case TextAlign.Start:
        default:
          sf.Alignment = StringAlignment.Near;
          break;
      }
      // Without maxWidth the text is anchored at a point and is not wrapped. With it, the text is
      // laid out in a rectangle of that width.
      if (maxWidth == null) {
        Graphics.DrawString(text, _CurrentFont, _CurrentBrush, new PointF(x, y), sf);
      }
      else {
        Graphics.DrawString(text, _CurrentFont, _CurrentBrush, new RectangleF(x, y, maxWidth.Value, float.NaN), sf);
      }
    }

    public void Stroke() {
      MaybeShadow(false);
      Graphics.DrawPath(_CurrentPen, _CurrentPath);
    }

    public void StrokeContext() {
      // In clip mode strokes are skipped, so only the clip from the fill pass remains.
      if (ClipInsteadOfFill) return; Stroke();
    }

    public void BeginPath() {
      // Only the path is replaced; _CurrPt keeps its last value.
      _CurrentPath?.Dispose();
      _CurrentPath = new GraphicsPath();
    }

    public void ClosePath() => _CurrentPath.CloseFigure();

    /// <summary>
    /// Angles arrive in radians and are turned into degrees for AddArc. A zero radius adds nothing
    /// and leaves the current point.
    /// </summary>
    public void Arc(double x, double y, double radius, double startAngle, double endAngle, bool anticlockwise = false, double lastx = 0, double lasty = 0) {
      if (radius == 0) return;
      var degToRad = Math.PI / 180.0;
      var start = startAngle / degToRad;
      var sweep = (endAngle / degToRad) - start;
      var rec = new RectangleF((float)(x - radius), (float)(y - radius), (float)radius * 2, (float)radius * 2);
      _CurrentPath.AddArc(rec, (float)start, (float)sweep);
      // The current point becomes (lastx, lasty) rotated about the centre by the sweep. For
      // example, centre (0,0), last point (10,0) and a 90° sweep give c = 0 and s = -1, which
      // produces (0,10): a clockwise turn on a y-down screen, like AddArc's positive sweep.
      var rads = -sweep * degToRad;
      var c = Math.Cos(rads);
      var s = Math.Sin(rads);
      var newx = x + (lastx - x) * c - (-lasty + y) * s;
      var newy = -(-y + (lastx - x) * s + (-lasty + y) * c);
      _CurrPt = new PointF((float)newx, (float)newy);
    }

    public void BezierCurveTo(double cp1X, double cp1Y, double cp2X, double cp2Y, double x, double y) {
      // AddBezier needs an explicit start point, which comes from _CurrPt.
      _CurrentPath.AddBezier(_CurrPt.X, _CurrPt.Y, (float)cp1X, (float)cp1Y, (float)cp2X, (float)cp2Y, (float)x, (float)y);
      _CurrPt = new PointF((float)x, (float)y);
    }

    public void LineTo(double x, double y) {
      _CurrentPath.AddLine(_CurrPt.X, _CurrPt.Y, (float)x, (float)y);
      _CurrPt = new PointF((float)x, (float)y);
    }

    public void MoveTo(double x, double y) {
      _CurrentPath.StartFigure();
      // The zero-length segment puts the point into the new figure itself, so the figure starts
      // there even before another segment is added.
      _CurrentPath.AddLine((float)x, (float)y, (float)x, (float)y);
      _CurrPt = new PointF((float)x, (float)y);
    }

    public void QuadraticCurveTo(double cpx, double cpy, double x, double y) {
      // The quadratic is raised to a cubic with control points (P0 + 2C)/3 and (P + 2C)/3. For P0
      // (0,0), C (3,3) and P (6,0), the cubic controls are (2,2) and (4,2).
      _CurrentPath.AddBezier(_CurrPt.X, _CurrPt.Y,
                             (float)((_CurrPt.X + 2 * cpx) / 3), (float)((_CurrPt.Y + 2 * cpy) / 3),
                             (float)((x + 2 * cpx) / 3), (float)((y + 2 * cpy) / 3),
                             (float)x, (float)y);
      _CurrPt = new PointF((float)x, (float)y);
    }

    /// <summary>
    /// Adds a closed rectangle figure without moving _CurrPt, and does nothing when no path has
    /// been started.
    /// </summary>
    public void Rect(double x, double y, double width, double height) => _CurrentPath?.AddRectangle(new RectangleF((float)x, (float)y, (float)width, (float)height));

    public void DrawImage(ImageElement pictureElement, double sx, double sy, double? sw, double? sh, double? dx, double? dy, double? dw, double? dh) {
      var img = ImageConversions.GetPlatformImage(pictureElement);
      if (img == null) return;
      // sw, sh, dx, dy, dw and dh must all have values, because .Value throws otherwise.
      var src = new RectangleF((float)sx, (float)sy, (float)sw.Value, (float)sh.Value);
      // A destination rectangle, not three points: Mono's libgdiplus ignores Graphics.Transform for the
      // three-point form.
      var dest = new RectangleF((float)dx.Value, (float)dy.Value, (float)dw.Value, (float)dh.Value);
      if (_GlobalAlpha == 1.0) {
        Graphics.DrawImage(img, dest, src, GraphicsUnit.Pixel);
      }
      else {
        // Matrix33 scales the alpha channel, so a global alpha of 0.5 halves every pixel's alpha.
        var cm = new ColorMatrix() { Matrix33 = (float)_GlobalAlpha };
        using (var attr = new ImageAttributes()) {
          attr.SetColorMatrix(cm);
          // This overload takes an integer destination, so the rectangle is rounded.
          Graphics.DrawImage(img, Rectangle.Round(dest), src.X, src.Y, src.Width, src.Height, GraphicsUnit.Pixel, attr);
        }
      }
    }

    public void ClearContextCache(bool clearFont) {
      // The font returns to the 13 px sans-serif default only when asked. Pen and brush always
      // return to solid black.
      if (clearFont) {
        _Font = null;
        _CurrentFont = new global::System.Drawing.Font(FontFamily.GenericSansSerif, 13, GraphicsUnit.Pixel);
      }

      _StrokeStyle = null;
      if (_CurrentPen != null) _CurrentPen.Dispose();
      _CurrentPen = new Pen(Color.Black); ResetCurrentPen();

      _FillStyle = null;
      if (_CurrentBrush != null && !_GradientArr.Contains(_CurrentBrush)) _CurrentBrush.Dispose();
      _CurrentBrush = new SolidBrush(Color.Black);
    }

    public void ClearRect(double x, double y, double width, double height) {
      // Committing first means the cleared rectangle lies in the transformed coordinates.
      CommitTransform();
      // The background brush is rebuilt only when BackColor differs from its colour.
      if (_BackgroundBrush == null || _BackgroundBrush.Color != BackColor) {
        _BackgroundBrush?.Dispose();
        _BackgroundBrush = new SolidBrush(BackColor);
      }
      // Coordinates are truncated, so 1.7 becomes 1.
      Graphics.FillRectangle(_BackgroundBrush, new Rectangle((int)x, (int)y, (int)width, (int)height));
    }

    /// <summary>
    /// Brings the cached values back to a fresh Pen's defaults so that the setters' equality checks
    /// compare against the real pen.
    /// </summary>
    private void ResetCurrentPen() {
      _LineWidth = 1;
      _LineCap = LineCap.Butt;
      _LineJoin = LineJoin.Miter;
      _MiterLimit = 10;
      _CurrentLineDash = null;
      _LineDashOffset = 0;
    }

    public void Restore() {
      // With nothing saved this does nothing, so a second Restore after one Save is a no-op.
      if (_SavedState == null) return;
      Graphics.Restore(_SavedState);
      _SavedState = null;
    }

    public void Save() {
      _SavedState = Graphics.Save();
    }

    public bool Resize(double pixelWidth, double pixelHeight, double width, double height) {
      // Width and Height hold the pixel size, so the bitmap is in device pixels and is made again
      // only when that size changes.
      if (Width != (int)pixelWidth || Height != (int)pixelHeight) {
        Width = (int)pixelWidth;
        Height = (int)pixelHeight;
        NewBitmap(Width, Height);
        return true;
      }
      else return false;
    }

    /// <summary>
    /// Only the cached matrix changes; the Graphics sees it after CommitTransform.
    /// </summary>
    public void Rotate(double angle) => _CachedTransform.Rotate(angle);

    public void Scale(double x, double y) => _CachedTransform.Scale(x, y);

    public void Translate(double x, double y) => _CachedTransform.Translate(x, y);

    public void SetTransform(double m11, double m12, double m21, double m22, double dx, double dy) => _CachedTransform.Set(m11, m12, m21, m22, dx, dy);

    public void Transform(double m11, double m12, double m21, double m22, double dx, double dy) {
      // The identity matrix is skipped because composing with it changes nothing.
      if (m11 == 1 && m12 == 0 && m21 == 0 && m22 == 1 && dx == 0 && dy == 0) return;
      var t = _CachedTransform;
      // The new matrix is multiplied on the right, so it acts on points before the existing
      // transform. For example, with an existing translate of (10,0), a scale of 2 sends (1,0) to
      // (2,0) and then to (12,0).
      var nm11 = t.M11 * m11 + t.M21 * m12;
      var nm12 = t.M12 * m11 + t.M22 * m12;
      var nm21 = t.M11 * m21 + t.M21 * m22;
      var nm22 = t.M12 * m21 + t.M22 * m22;
      // Dx and Dy are computed before M11 to M22 are overwritten, because they need the old
      // values.
      t.Dx = (t.M11 * dx + t.M21 * dy) + t.Dx;
      t.Dy = (t.M12 * dx + t.M22 * dy) + t.Dy;
      t.M11 = nm11;
      t.M12 = nm12;
      t.M21 = nm21;
      t.M22 = nm22;
    }

    public void CommitTransform() {
      var ta = _CachedTransform;
      var m11 = ta.M11;
      var m12 = ta.M12;
      var m21 = ta.M21;
      var m22 = ta.M22;
      var dx = ta.Dx;
      var dy = ta.Dy;
      // NaN offsets are replaced with 0 before they reach the Matrix.
      using (var m = new Matrix((float)m11, (float)m12, (float)m21, (float)m22,
                                global::System.Double.IsNaN(dx) ? 0f : (float)dx,
                                global::System.Double.IsNaN(dy) ? 0f : (float)dy)) {
        Graphics.Transform = m;
      }
    }

    public GradientRef CreateLinearGradient(Brush b, double w, double h, double x0, double y0, double x1, double y1) {
      // On a cache hit the existing brush is returned and the new endpoints are ignored.
      if (ConstructedGradients.TryGetValue((b, w, h), out var gr) && gr.Width == w && gr.Height == h) return gr;
      // Starts as black to white; AddColorStops replaces these colours.
      _GradientArr.Add(new LinearGradientBrush(new PointF((float)x0, (float)y0),
                                               new PointF((float)x1, (float)y1),
                                               Color.Black, Color.White));
      var r = new GradientRef(_GradientIdx++, w, h);
      ConstructedGradients[(b, w, h)] = r;
      return r;
    }

    /// <summary>
    /// Holds the ellipse of the most recently created radial gradient. Fill uses it for any path
    /// gradient brush.
    /// </summary>
    private global::System.Drawing.Drawing2D.GraphicsPath _RadialEllipse;

    public GradientRef CreateRadialGradient(Brush b, double w, double h, double x0, double y0, double r0, double x1, double y1, double r1) {
      if (ConstructedGradients.TryGetValue((b, w, h), out var gr) && gr.Width == w && gr.Height == h) return gr;
      // The ellipse is the outer circle; a zero outer radius falls back to half the larger of width and height.
      var r = r1 == 0 ? Math.Max(w, h) / 2 : r1;
      var rec = new RectangleF((float)(x0 - r), (float)(y0 - r), (float)r * 2, (float)r * 2);
      var path = new global::System.Drawing.Drawing2D.GraphicsPath();
      path.AddEllipse(rec);
      var g = new global::System.Drawing.Drawing2D.PathGradientBrush(path);
      // The gradient is centred on (x0, y0), the centre of the ellipse.
      g.CenterPoint = new PointF(rec.X + rec.Width / 2, rec.Y + rec.Height / 2);
      g.CenterColor = Color.White;
      g.SurroundColors = new Color[] { Color.Black };
      _GradientArr.Add(g);
      var gradRef = new GradientRef(_GradientIdx++, w, h);
      ConstructedGradients[(b, w, h)] = gradRef;
      _RadialEllipse = path;
      return gradRef;
    }

    public void AddColorStops(GradientRef grad, IDictionary<float, string> stops) {
      var sds = new SortedDictionary<float, string>(stops);
      // At least one stop is required, because First throws on an empty set.
      var first = sds.First();
      var last = sds.Last();
      // Missing ends are padded with the nearest colour, so {0.3: red, 0.7: blue} becomes {0: red,
      // 0.3: red, 0.7: blue, 1: blue}.
      if (first.Key != 0) sds.Add(0, first.Value);
      if (last.Key != 1) sds.Add(1, last.Value);
      var uid = grad.UID;
      var brush = _GradientArr[uid];
      if (brush is LinearGradientBrush lgb) {
        var cb = new ColorBlend() {
          Colors = sds.Values.Select(s => ApplyGlobalAlpha(s.StringToSDColor())).ToArray(),
          Positions = sds.Keys.ToArray()
        };
        lgb.InterpolationColors = cb;
      }
      else if (brush is global::System.Drawing.Drawing2D.PathGradientBrush pgb) {
        // A path gradient measures its positions from the edge (0) to the centre (1), the opposite
        // of canvas offsets. Each offset k therefore becomes 1 - k and the order is reversed. The
        // padded example gives colours blue, blue, red, red at positions 0, 0.3, 0.7, 1.
        var cb = new ColorBlend() {
          Colors = sds.Values.Select(s => ApplyGlobalAlpha(s.StringToSDColor())).Reverse().ToArray(),
          Positions = sds.Keys.Select(k => 1 - k).Reverse().ToArray()
        };
        pgb.InterpolationColors = cb;
      }
    }

    public void SetGradientFill(GradientRef grad) {
      _FillStyle = grad.ToString();
      if (_CurrentBrush != null && !_GradientArr.Contains(_CurrentBrush)) _CurrentBrush.Dispose();
      // The brush is shared with _GradientArr, so later style changes will not dispose it.
      _CurrentBrush = _GradientArr[grad.UID];
    }

    public void SetGradientStroke(GradientRef grad) {
      _StrokeStyle = grad.ToString();
      if (_CurrentPen != null) _CurrentPen.Dispose();
      // The pen wraps the shared gradient brush. Disposing the pen on the next change leaves the
      // brush in _GradientArr.
      _CurrentPen = new Pen(_GradientArr[grad.UID]); ResetCurrentPen();
    }

    private void MaybeShadow(bool fill) {
      // A shadow needs shadows switched on and a non-null ShadowColor; any blur hands over to
      // DrawBlurredShadow.
      if (!HasShadowsOn) return;
      if (_ShadowColor != null) {
        if (_ShadowBlur != 0) {
          DrawBlurredShadow(fill);
        }
        else {
          // An offset of 4 at a document scale of 2 moves the shadow 2 units.
          var shadowOffsetx = (float)(_ShadowOffsetX / _DocumentScale);
          var shadowOffsety = (float)(_ShadowOffsetY / _DocumentScale);
          Graphics.TranslateTransform(shadowOffsetx, shadowOffsety);
          if (fill) {
            using (var sb = new SolidBrush(ApplyGlobalAlpha(_ShadowColor.StringToSDColor()))) {
              Graphics.FillPath(sb, _CurrentPath);
            }
          }
          else {
            using (var p = new Pen(ApplyGlobalAlpha(_ShadowColor.StringToSDColor()), _CurrentPen.Width)) {
              Graphics.DrawPath(p, _CurrentPath);
            }
          }
          // Translating back removes the offset so that the shape itself is drawn unshifted.
          Graphics.TranslateTransform(-shadowOffsetx, -shadowOffsety);
        }
      }
    }

    private void DrawBlurredShadow(bool fill) {
      var color = ApplyGlobalAlpha(_ShadowColor.StringToSDColor());
      var offsetx = (float)(_ShadowOffsetX / _DocumentScale);
      var offsety = (float)(_ShadowOffsetY / _DocumentScale);
      // A blur of 16 gives 4 rounds, and each layer's alpha is divided by 16, so 255 becomes 15.
      var rounds = Math.Min(Math.Sqrt(_ShadowBlur), 10); //just do 10 rounds max
      color = Color.FromArgb((int)(color.A / rounds / rounds), color);
      var w = _CurrentPath.GetBounds().Width;
      var h = _CurrentPath.GetBounds().Height;
      using (var sb = new SolidBrush(color)) {
        using (var p = new Pen(color, _CurrentPen.Width)) {
          Graphics.TranslateTransform(offsetx, offsety);
          // rounds is fractional, so a blur of 10 gives rounds of about 3.16: four layers (i = 0
          // to 3), each with alpha divided by 10.
          for (var i = 0; i < rounds; i++) {
            // Layer i is scaled by 1 + 0.05·i after shifting back by half the growth of the path
            // bounds. For i = 2 and a path 100 wide, the scale is 1.1 and the shift is 5.
            var scale = 1.0f + (i * 0.05f);
            var transx = ((w * scale) - w) / 2;
            var transy = ((h * scale) - h) / 2;
            Graphics.TranslateTransform(-transx, -transy);
            Graphics.ScaleTransform(scale, scale);
            if (fill) {
              Graphics.FillPath(sb, _CurrentPath);
            }
            else {
              Graphics.DrawPath(p, _CurrentPath);
            }
            // The scale and the shift are undone in reverse order so that the next layer starts
            // from the offset-only transform.
            Graphics.ScaleTransform(1 / scale, 1 / scale);
            Graphics.TranslateTransform(transx, transy);
          }
          Graphics.TranslateTransform(-offsetx, -offsety);
        }
      }
    }

    public void ShadowsOff() => HasShadowsOn = false;

    public void ShadowsOn(double documentScale) {
      HasShadowsOn = true;
      _DocumentScale = documentScale;
    }

    /// <summary>
    /// Keeps the document scale from the last ShadowsOn(double) call.
    /// </summary>
    public void ShadowsOn() => HasShadowsOn = true;

    public void ShadowsSet(float offsetX, float offsetY, float shadowBlur) {
      ShadowOffsetX = offsetX; ShadowOffsetY = offsetY; ShadowBlur = shadowBlur;
    }

    /// <summary>
    /// Kept as given, in absolute lengths, so that EnableDash can compare new segments against it.
    /// </summary>
    float[] _CurrentLineDash = null;
    float _LineDashOffset = 0;

    public void DisableDash() {
      if (_CurrentLineDash != null) SetLineDash(null);
      SetLineDashOffset(0);
    }

    public void EnableDash(float[] segments, float strokeDashOffset, float strokeWidth) {
      // A zero width is treated as 1 so that the divisions below cannot divide by zero.
      strokeWidth = (strokeWidth == 0f) ? 1f : strokeWidth;
      // Null segments leave the current dash untouched; only DisableDash returns to solid.
      if (segments != null) {
        if (_CurrentLineDash == null || !_CurrentLineDash.SequenceEqual(segments)) SetLineDash(segments, strokeWidth);
      }
      if (strokeDashOffset != _LineDashOffset) SetLineDashOffset(strokeDashOffset, strokeWidth);
    }

    public void SetLineDash(float[] segments, float strokeWidth = 1f) {
      if (segments == null) _CurrentPen.DashStyle = DashStyle.Solid;
      else _CurrentPen.DashPattern = segments.Select(x => x / strokeWidth).ToArray();
      _CurrentLineDash = segments;
    }

    private void SetLineDashOffset(float strokeDashOffset, float strokeWidth = 1f) {
      // The offset is scaled by the pen width in the same way as the dash pattern.
      _CurrentPen.DashOffset = strokeDashOffset / strokeWidth;
      _LineDashOffset = strokeDashOffset;
    }
    /// <summary>
    /// BeginDraw and EndDraw do nothing, because every call draws straight onto the Graphics.
    /// </summary>
    public void BeginDraw() { }

    public void EndDraw() { }
  }
}
