namespace Northwoods.Go
{
    /// <summary>
    /// A drawing surface with a canvas-like API; the diagram's drawing code talks only to this, whether
    /// SkiaSharp (ContextSkiaSharp) or GDI+ (ContextGdiPlus) draws.
    /// </summary>
    /// <remarks>
    /// Scale, Translate, Transform and SetTransform change <see cref="_CachedTransform"/>, which reaches
    /// the surface when <see cref="CommitTransform"/> runs. Save and Restore keep the surface's clip and
    /// committed transform.
    /// </remarks>
    public interface IDrawingContext
    {
        #region surface
        /// <summary>The width of the surface in pixels.</summary>
        int Width { get; }
        /// <summary>The height of the surface in pixels.</summary>
        int Height { get; }
        /// <summary>Makes the surface the given pixel size if the size changed; returns whether it did.</summary>
        bool Resize(double pixelWidth, double pixelHeight, double width, double height);
        /// <summary>Starts drawing a frame.</summary>
        void BeginDraw();
        /// <summary>Finishes drawing a frame.</summary>
        void EndDraw();
        /// <summary>Paints a rectangle with the background colour.</summary>
        void ClearRect(double x, double y, double width, double height);
        /// <summary>Forgets the fill and stroke styles (and the font if clearFont), so that they are made again.</summary>
        void ClearContextCache(bool clearFont);
        #endregion

        #region styles
        /// <summary>The CSS colour of fills and text.</summary>
        string FillStyle { get; set; }
        /// <summary>The CSS colour of strokes.</summary>
        string StrokeStyle { get; set; }
        /// <summary>The font of text.</summary>
        Font Font { get; set; }
        /// <summary>How FillText aligns text at its x.</summary>
        TextAlign TextAlign { get; set; }
        /// <summary>The width of strokes.</summary>
        double LineWidth { get; set; }
        /// <summary>The opacity (0 to 1) of what is drawn next.</summary>
        double GlobalAlpha { get; set; }
        #endregion

        #region paths and painting
        /// <summary>Starts a new path.</summary>
        void BeginPath();
        /// <summary>Closes the current figure of the path.</summary>
        void ClosePath();
        /// <summary>Starts a figure at a point.</summary>
        void MoveTo(double x, double y);
        /// <summary>Adds a line to a point.</summary>
        void LineTo(double x, double y);
        /// <summary>Adds a cubic Bezier curve.</summary>
        void BezierCurveTo(double cp1X, double cp1Y, double cp2X, double cp2Y, double x, double y);
        /// <summary>Adds a rectangle.</summary>
        void Rect(double x, double y, double width, double height);
        /// <summary>Fills the path.</summary>
        void Fill();
        /// <summary>Strokes the path.</summary>
        void Stroke();
        /// <summary>Clips further drawing to the path.</summary>
        void Clip();
        /// <summary>Fills a rectangle.</summary>
        void FillRect(double x, double y, double width, double height);
        /// <summary>Draws a line of text with its top at y (baseline at baselineY), anchored at x by TextAlign.</summary>
        void FillText(string text, double x, double y, double baselineY, double? maxWidth = null);
        /// <summary>Draws part (sx, sy, sw, sh) of an image into a rectangle.</summary>
        void DrawImage(ImageElement pictureElement, double sx, double sy, double? sw, double? sh, double? dx, double? dy, double? dw, double? dh);
        #endregion

        #region dashes
        /// <summary>Strokes are solid.</summary>
        void DisableDash();
        /// <summary>Strokes are dashed with the segments, starting strokeDashOffset into them.</summary>
        void EnableDash(float[] segments, float strokeDashOffset, float strokeWidth);
        #endregion

        #region gradients
        /// <summary>Makes (or finds) a linear gradient from (x0, y0) to (x1, y1) for a brush on a w by h area.</summary>
        GradientRef CreateLinearGradient(Brush b, double w, double h, double x0, double y0, double x1, double y1);
        /// <summary>Makes (or finds) a radial gradient for a brush on a w by h area.</summary>
        GradientRef CreateRadialGradient(Brush b, double w, double h, double x0, double y0, double r0, double x1, double y1, double r1);
        /// <summary>Gives a gradient its colours at offsets 0 to 1.</summary>
        void AddColorStops(GradientRef grad, IDictionary<float, string> stops);
        /// <summary>Fills with the gradient.</summary>
        void SetGradientFill(GradientRef grad);
        /// <summary>Strokes with the gradient.</summary>
        void SetGradientStroke(GradientRef grad);
        #endregion

        #region transform and state
        /// <summary>The transform that CommitTransform gives the surface.</summary>
        Transform _CachedTransform { get; }
        /// <summary>Scales.</summary>
        void Scale(double x, double y);
        /// <summary>Translates.</summary>
        void Translate(double x, double y);
        /// <summary>Replaces the transform.</summary>
        void SetTransform(double m11, double m12, double m21, double m22, double dx, double dy);
        /// <summary>Multiplies a matrix onto the transform (it applies first).</summary>
        void Transform(double m11, double m12, double m21, double m22, double dx, double dy);
        /// <summary>Gives the surface the cached transform.</summary>
        void CommitTransform();
        /// <summary>Saves the surface's clip and committed transform.</summary>
        void Save();
        /// <summary>Restores what Save saved.</summary>
        void Restore();
        #endregion
    }
}
