/*
 * Implements the drawing context on SkiaSharp by keeping canvas-style state in fields and applying
 * it at each draw call. Style strings become SKColors. One fill paint and one stroke paint are
 * reused, and _Ready gives each its final colour and alpha just before it is drawn. Fill, Stroke
 * and Clip all act on the current path, which BeginPath replaces. Gradients are registered first
 * by their geometry and get a shader only when AddColorStops supplies the stops. Drawing calls
 * need the canvas that only exists between BeginDraw and EndDraw, and BeginDraw sizes the
 * recording from the Width and Height that Resize last set.
 */
using System.Drawing;
using SkiaSharp;
using SkiaSharp.Views.Desktop;

namespace Northwoods.Go.WinForms
{
    /// <summary>
    /// SkiaSharp drawing context: each frame, between BeginDraw and EndDraw, is recorded into an SKPicture
    /// (<see cref="_Picture"/>) that the control replays over <see cref="_BackColor"/>. Scale, Translate
    /// and Transform only change the cached matrix, which reaches the canvas when CommitTransform runs.
    /// </summary>
    internal partial class ContextSkiaSharp : ContextSkiaSharpBase, IDrawingContext
    {
        #region fields
        /// <summary>
        /// ClearRect also paints with this colour, so cleared areas match the background the
        /// picture is replayed over.
        /// </summary>
        internal SKColor _BackColor;
        /// <summary>
        /// The last finished frame; EndDraw replaces it and disposes the one before.
        /// </summary>
        internal SKPicture _Picture;
        /// <summary>
        /// Non-null only between BeginDraw and EndDraw.
        /// </summary>
        private SKPictureRecorder _Recorder;
        /// <summary>
        /// Null outside a frame; CommitTransform checks for that, while the other drawing calls use
        /// it directly.
        /// </summary>
        private SKCanvas _Canvas;
        /// <summary>
        /// Shared by Fill, Stroke and Clip, so one path can be filled, then stroked, then used as a
        /// clip.
        /// </summary>
        private SKPath _Path = new SKPath();
        /// <summary>
        /// The paint's shader and (for the stroke paint) its width and dash effect persist across
        /// draws until a style setter, ClearContextCache or SetLineDash changes them; its colour is
        /// rewritten by _Ready on every draw.
        /// </summary>
        private readonly SKPaint _FillPaint = new SKPaint { Style = SKPaintStyle.Fill, IsAntialias = true, Color = SKColors.Black };
        private readonly SKPaint _StrokePaint = new SKPaint { Style = SKPaintStyle.Stroke, IsAntialias = true, Color = SKColors.Black, StrokeWidth = 1, StrokeMiter = 10 };
        /// <summary>
        /// The colour parsed from the style string, kept apart from the paint colour because _Ready
        /// overwrites the paint colour with the alpha-scaled one.
        /// </summary>
        private SKColor _FillColor = SKColors.Black;
        private SKColor _StrokeColor = SKColors.Black;
        /// <summary>
        /// Either the trimmed style string or, after SetGradientFill/SetGradientStroke, the
        /// gradient's ToString text.
        /// </summary>
        private string _FillStyle;
        private string _StrokeStyle;
        private Font _Font = new Font();
        /// <summary>
        /// The pattern as the caller passed it, before an odd pattern is doubled, so EnableDash can
        /// compare it directly with the next request.
        /// </summary>
        private float[] _CurrentLineDash;
        private float _LineDashOffset;
        // the gradients by UID: their geometry, and the shader once the colour stops are known
        private readonly List<(bool radial, SKPoint p0, float r0, SKPoint p1, float r1)> _GradientDefs = new List<(bool, SKPoint, float, SKPoint, float)>();
        /// <summary>
        /// Parallel to _GradientDefs by index; an entry stays null until AddColorStops builds its
        /// shader.
        /// </summary>
        private readonly List<SKShader> _Shaders = new List<SKShader>();
        #endregion

        /// <summary>Creates a context that paints over the given background colour.</summary>
        public ContextSkiaSharp(Color backColor)
        {
            // ToSKColor keeps the colour's alpha, so a translucent background stays translucent.
            _BackColor = backColor.ToSKColor();
        }

        #region surface
        /// <summary>
        /// Pixel sizes, changed only by Resize.
        /// </summary>
        public int Width { get; private set; }
        public int Height { get; private set; }
        /// <summary>
        /// The same brush at the same width and height gets the same GradientRef, and so the same
        /// shader; entries are never removed here.
        /// </summary>
        private Dictionary<(Brush b, double w, double h), GradientRef> ConstructedGradients { get; } = new Dictionary<(Brush b, double w, double h), GradientRef>();
        /// <summary>
        /// Reset by BeginDraw at the start of each frame.
        /// </summary>
        public Transform _CachedTransform { get; } = new Transform();

        /// <summary>
        /// The casts truncate, so a logical width of 300.7 compares as 300. Example with equal
        /// sizes: Resize(300, 200, 300, 200) on a new context sets 300 x 200 and returns true, and
        /// the same call again returns false.
        /// </summary>
        public bool Resize(double pixelWidth, double pixelHeight, double width, double height)
        {
            // as in the GDI+ context: compared with the logical size, set from the pixel size
            if (Width != (int)width || Height != (int)height)
            {
                Width = (int)pixelWidth;
                Height = (int)pixelHeight;
                return true;
            }
            return false;
        }

        public void BeginDraw()
        {
            // Disposes a recorder left by a BeginDraw that had no matching EndDraw.
            _Recorder?.Dispose();
            _Recorder = new SKPictureRecorder();
            // The Math.Max calls keep the recording bounds at least 1 x 1 before the first Resize,
            // when Width and Height are still 0.
            _Canvas = _Recorder.BeginRecording(new SKRect(0, 0, Math.Max(Width, 1), Math.Max(Height, 1)));
            // each frame is a new canvas, so it starts untransformed
            _CachedTransform.Reset();
        }

        public void EndDraw()
        {
            // EndDraw without BeginDraw does nothing.
            if (_Recorder == null) return;
            var old = _Picture;
            _Picture = _Recorder.EndRecording();
            // The old picture is disposed only after the new one has taken its place.
            old?.Dispose();
            _Recorder.Dispose();
            _Recorder = null;
            _Canvas = null;
        }

        public void ClearRect(double x, double y, double width, double height)
        {
            // Applies the cached transform first, so x, y, width and height are taken in the
            // current coordinates.
            CommitTransform();
            // Src blend mode replaces the pixels, alpha included, instead of blending over them,
            // so a translucent background colour really clears what was there.
            using (var p = new SKPaint { Color = _BackColor, BlendMode = SKBlendMode.Src })
            {
                _Canvas.DrawRect(new SKRect((float)x, (float)y, (float)(x + width), (float)(y + height)), p);
            }
        }

        /// <summary>
        /// Dashes, GlobalAlpha, TextAlign and the transform are left as they are; the font is
        /// replaced only when clearFont is true.
        /// </summary>
        public void ClearContextCache(bool clearFont)
        {
            if (clearFont) _Font = new Font();
            _FillStyle = null;
            _StrokeStyle = null;
            _FillColor = SKColors.Black;
            _StrokeColor = SKColors.Black;
            _FillPaint.Shader = null;
            _StrokePaint.Shader = null;
            _StrokePaint.StrokeWidth = 1;
        }
        #endregion

        #region styles
        public string FillStyle
        {
            get => _FillStyle;
            set
            {
                _FillStyle = value?.Trim();
                _FillColor = PlatformConverters.StringToColor(_FillStyle);
                // A colour string drops any gradient shader, so a later fill uses _FillColor
                // again.
                _FillPaint.Shader = null;
            }
        }

        public string StrokeStyle
        {
            get => _StrokeStyle;
            set
            {
                _StrokeStyle = value?.Trim();
                _StrokeColor = PlatformConverters.StringToColor(_StrokeStyle);
                _StrokePaint.Shader = null;
            }
        }

        public Font Font
        {
            get => _Font;
            // A null font becomes a new default Font, so _Font is never null.
            set => _Font = value ?? new Font();
        }

        public TextAlign TextAlign { get; set; }

        public double LineWidth
        {
            get => _StrokePaint.StrokeWidth;
            // Stored in the stroke paint itself, so the width ClearContextCache sets back to 1 is
            // what this returns.
            set => _StrokePaint.StrokeWidth = (float)value;
        }
        /// <summary>
        /// Takes effect only through _Ready, clamped there to 0..1.
        /// </summary>
        public double GlobalAlpha { get; set; } = 1;
        // the paint as it is drawn now: its colour (white under a shader) times the global alpha
        private SKPaint _Ready(SKPaint paint, SKColor color)
        {
            // Under a shader the paint is white, so the shader's colours pass through and only the
            // alpha is scaled.
            var c = paint.Shader != null ? SKColors.White : color;
            // Example: colour alpha 255 with GlobalAlpha 0.5 gives Math.Round(127.5) = 128; a
            // GlobalAlpha of 2 is clamped to 1 and of -1 to 0.
            paint.Color = c.WithAlpha((byte)Math.Round(c.Alpha * Math.Max(0, Math.Min(1, GlobalAlpha))));
            return paint;
        }
        #endregion

        #region paths and painting
        public void BeginPath()
        {
            // The old path is disposed and not reused, so nothing from it carries over.
            _Path.Dispose();
            _Path = new SKPath();
        }

        public void ClosePath() => _Path.Close();

        public void MoveTo(double x, double y) => _Path.MoveTo((float)x, (float)y);

        public void LineTo(double x, double y) => _Path.LineTo((float)x, (float)y);

        public void BezierCurveTo(double cp1X, double cp1Y, double cp2X, double cp2Y, double x, double y)
            => _Path.CubicTo((float)cp1X, (float)cp1Y, (float)cp2X, (float)cp2Y, (float)x, (float)y);

        public void Rect(double x, double y, double width, double height)
            => _Path.AddRect(new SKRect((float)x, (float)y, (float)(x + width), (float)(y + height)));

        public void Fill()
        {
            _Canvas.DrawPath(_Path, _Ready(_FillPaint, _FillColor));
        }

        public void Stroke()
        {
            _Canvas.DrawPath(_Path, _Ready(_StrokePaint, _StrokeColor));
        }

        /// <summary>
        /// Intersects with the current clip, antialiased; only a Restore after a matching Save
        /// undoes it.
        /// </summary>
        public void Clip() => _Canvas.ClipPath(_Path, SKClipOperation.Intersect, true);
        public void FillRect(double x, double y, double width, double height)
            => _Canvas.DrawRect(new SKRect((float)x, (float)y, (float)(x + width), (float)(y + height)), _Ready(_FillPaint, _FillColor));
        public void FillText(string text, double x, double y, double baselineY, double? maxWidth = null)
        {
            var font = _Font.SkFont;
            float w = _TextWidth(font, text);
            // Example: a width of 80 with Center moves x = 100 to 60; Left and Start leave x as it
            // is.
            switch (TextAlign)
            {
                case TextAlign.Center: x -= w / 2; break;
                case TextAlign.Right:
                case TextAlign.End: x -= w; break;
            }
            // A null maxWidth never clips; text wider than maxWidth is cut off, not squeezed.
            bool clips = maxWidth != null && w > maxWidth.Value;
            if (clips)
            {
                _Canvas.Save();
                // The clip spans maxWidth from the shifted x, and vertically one font size above y
                // down to one font size below the baseline.
                _Canvas.ClipRect(new SKRect((float)x, (float)y - font.Size, (float)(x + maxWidth.Value), (float)baselineY + font.Size));
            }
            _Canvas.DrawText(text, (float)x, (float)baselineY, font, _Ready(_FillPaint, _FillColor));
            // Restoring also drops the clip, so it does not affect later draws.
            if (clips) _Canvas.Restore();
        }
        public void DrawImage(ImageElement pictureElement, double sx, double sy, double? sw, double? sh, double? dx, double? dy, double? dw, double? dh)
        {
            // a bitmap image, or else the picture of an SVG document
            var img = pictureElement.Image;
            var svg = pictureElement.Svg?.Picture;
            if (img == null && svg == null) return;
            // An SVG has no pixel size of its own, so the element's Width and Height stand in for
            // the image size.
            double iw = img?.Width ?? pictureElement.Width, ih = img?.Height ?? pictureElement.Height;
            // Null source sizes take the rest of the image. Example: an image 200 wide with sx =
            // 50 and sw null gives a source from 50 to 250.
            var src = new SKRect((float)sx, (float)sy, (float)(sx + (sw ?? iw)), (float)(sy + (sh ?? ih)));
            double x = dx ?? 0, y = dy ?? 0;
            // Null destination values put the image at (0, 0) at the source's size, so it is drawn
            // unscaled.
            var dest = new SKRect((float)x, (float)y, (float)(x + (dw ?? src.Width)), (float)(y + (dh ?? src.Height)));
            // An empty source draws nothing; this also guards the division in the SVG scale below.
            if (src.Width <= 0 || src.Height <= 0) return;
            using (var p = new SKPaint { FilterQuality = SKFilterQuality.High })
            {
                // With white as the colour, only GlobalAlpha reaches the image.
                _Ready(p, SKColors.White);
                if (img != null)
                {
                    _Canvas.DrawImage(img, src, dest, p);
                }
                else
                {
                    // the SVG's source rectangle (relative to its canvas) is mapped onto dest and clipped to it
                    _Canvas.Save();
                    _Canvas.ClipRect(dest);
                    _Canvas.Translate(dest.Left, dest.Top);
                    _Canvas.Scale(dest.Width / src.Width, dest.Height / src.Height);
                    // Canvas calls apply in reverse order to the picture's points: first the
                    // source and cull-rect origin are subtracted, then the result is scaled, then
                    // moved to dest. Example: a 200 x 100 source into a 100 x 50 dest scales by
                    // 0.5.
                    _Canvas.Translate(-src.Left - svg.CullRect.Left, -src.Top - svg.CullRect.Top);
                    _Canvas.DrawPicture(svg, p);
                    _Canvas.Restore();
                }
            }
        }
        #endregion

        #region dashes
        public void DisableDash()
        {
            // The effect is rebuilt only when a dash is set; the offset is cleared either way.
            if (_CurrentLineDash != null) SetLineDash(null);
            _LineDashOffset = 0;
        }

        public void EnableDash(float[] segments, float strokeDashOffset, float strokeWidth)
        {
            // A null pattern is ignored here and does not turn dashing off. The same pattern with
            // the same offset keeps the existing path effect.
            if (segments != null && (_CurrentLineDash == null || !_CurrentLineDash.SequenceEqual(segments) || strokeDashOffset != _LineDashOffset))
            {
                // Set before SetLineDash because SetLineDash builds the effect from
                // _LineDashOffset.
                _LineDashOffset = strokeDashOffset;
                SetLineDash(segments);
            }
        }

        private void SetLineDash(float[] segments)
        {
            _StrokePaint.PathEffect?.Dispose();
            // Skia wants an even number of intervals; an odd pattern is repeated, as a canvas does
            float[] iv = segments;
            // Example: [5, 3, 2] becomes [5, 3, 2, 5, 3, 2].
            if (iv != null && iv.Length % 2 == 1) iv = iv.Concat(iv).ToArray();
            // An empty pattern removes the dash effect, like null.
            _StrokePaint.PathEffect = iv == null || iv.Length == 0 ? null : SKPathEffect.CreateDash(iv, _LineDashOffset);
            _CurrentLineDash = segments;
        }
        #endregion

        #region gradients
        public GradientRef CreateLinearGradient(Brush b, double w, double h, double x0, double y0, double x1, double y1)
        {
            // Found by brush and size alone, so the coordinates of a later call with the same key
            // are ignored.
            if (ConstructedGradients.TryGetValue((b, w, h), out var gr)) return gr;
            return _NewGradient(b, w, h, (false, new SKPoint((float)x0, (float)y0), 0, new SKPoint((float)x1, (float)y1), 0));
        }

        public GradientRef CreateRadialGradient(Brush b, double w, double h, double x0, double y0, double r0, double x1, double y1, double r1)
        {
            if (ConstructedGradients.TryGetValue((b, w, h), out var gr)) return gr;
            return _NewGradient(b, w, h, (true, new SKPoint((float)x0, (float)y0), (float)r0, new SKPoint((float)x1, (float)y1), (float)r1));
        }

        private GradientRef _NewGradient(Brush b, double w, double h, (bool, SKPoint, float, SKPoint, float) def)
        {
            // the UID is the index into the lists, so entries are never removed
            var r = new GradientRef(_GradientDefs.Count, w, h);
            _GradientDefs.Add(def);
            _Shaders.Add(null);
            ConstructedGradients[(b, w, h)] = r;
            return r;
        }

        public void AddColorStops(GradientRef grad, IDictionary<float, string> stops)
        {
            // The first non-empty stops win; later calls for the same gradient do nothing. Without
            // stops the shader stays null, and a gradient fill then paints _FillColor.
            if (_Shaders[grad.UID] != null || stops == null || stops.Count == 0) return;
            // Sorting by offset passes the positions to Skia in increasing order, with the colours
            // kept in the same order.
            var sorted = new SortedDictionary<float, string>(stops);
            var colors = sorted.Values.Select(PlatformConverters.StringToColor).ToArray();
            var pos = sorted.Keys.ToArray();
            var d = _GradientDefs[grad.UID];
            // The radial case uses both circles, as a canvas radial gradient does.
            _Shaders[grad.UID] = d.radial
                ? SKShader.CreateTwoPointConicalGradient(d.p0, d.r0, d.p1, d.r1, colors, pos, SKShaderTileMode.Clamp)
                : SKShader.CreateLinearGradient(d.p0, d.p1, colors, pos, SKShaderTileMode.Clamp);
        }

        public void SetGradientFill(GradientRef grad)
        {
            // _FillColor is kept, since _Ready paints white while a shader is set; a later
            // FillStyle assignment removes the shader again.
            _FillStyle = grad.ToString();
            _FillPaint.Shader = _Shaders[grad.UID];
        }

        public void SetGradientStroke(GradientRef grad)
        {
            _StrokeStyle = grad.ToString();
            _StrokePaint.Shader = _Shaders[grad.UID];
        }
        #endregion

        #region transform and state
        /// <summary>
        /// Scale, Translate, SetTransform and Transform only change _CachedTransform; the canvas
        /// sees nothing until CommitTransform.
        /// </summary>
        public void Scale(double x, double y) => _CachedTransform.Scale(x, y);

        public void Translate(double x, double y) => _CachedTransform.Translate(x, y);

        public void SetTransform(double m11, double m12, double m21, double m22, double dx, double dy) => _CachedTransform.Set(m11, m12, m21, m22, dx, dy);

        public void Transform(double m11, double m12, double m21, double m22, double dx, double dy)
        {
            // An identity matrix is skipped, since multiplying by it changes nothing.
            if (m11 == 1 && m12 == 0 && m21 == 0 && m22 == 1 && dx == 0 && dy == 0) return;
            _CachedTransform.Multiply(m11, m12, m21, m22, dx, dy);
        }

        public void CommitTransform()
        {
            if (_Canvas == null) return;
            var t = _CachedTransform;
            // a NaN offset becomes 0, as in the GDI+ context
            _Canvas.SetMatrix(new SKMatrix((float)t.M11, (float)t.M21, double.IsNaN(t.Dx) ? 0 : (float)t.Dx,
                                           (float)t.M12, (float)t.M22, double.IsNaN(t.Dy) ? 0 : (float)t.Dy,
                                           0, 0, 1));
        }

        /// <summary>
        /// Save and Restore act only on the canvas state, which includes the committed matrix;
        /// _CachedTransform keeps its value, so the next CommitTransform sets it again.
        /// </summary>
        public void Save() => _Canvas.Save();

        public void Restore() => _Canvas.Restore();
        #endregion
    }
}
