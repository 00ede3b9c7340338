namespace Northwoods.Go
{
    /// <summary>
    /// An Overview shows the whole of another diagram, scaled to fit, with a rectangle for that diagram's viewport.
    /// </summary>
    public partial class Overview : Diagram
    {
        private Diagram _Observed;

        /// <summary>Creates an overview that observes no diagram yet.</summary>
        public Overview()
        {
            AutoScale = AutoScale.Uniform;
            HasHorizontalScrollbar = false;
            HasVerticalScrollbar = false;
            IsReadOnly = true;
        }

        /// <summary>Gets or sets the diagram that this overview shows; null shows nothing.</summary>
        public Diagram Observed
        {
            get { return _Observed; }
            set
            {
                var old = _Observed;
                if (old == value) return;
                if (value is Overview) { Trace.Error("An Overview cannot observe another Overview"); return; }
                old?._Overviews.Remove(this);
                _Observed = value;
                value?._Overviews.Add(this);
                RequestUpdate();
            }
        }

        // the observed diagram's document
        internal override Rect ComputeDocumentBounds()
        {
            var d = _Observed;
            if (d == null) return base.ComputeDocumentBounds();
            if (d.Control == null)
            {
                // no control updates that diagram, so its parts are validated here
                d.ValidateParts();
                d.UpdateDocumentBounds();
            }
            return d.DocumentBounds;
        }

        // the observed diagram's parts (without its temporary ones), then the box of its viewport
        internal override void DrawContent(IDrawingContext ctx, double scale, bool showTemporary, HashSet<Part> only)
        {
            var d = _Observed;
            if (d == null) return;
            d.DrawContent(ctx, scale, false, only);
            var vb = d.ViewportBounds;
            if (!vb.IsReal() || vb.Width <= 0 || vb.Height <= 0) return;
            ctx.StrokeStyle = "magenta";
            ctx.LineWidth = 2 / scale;
            ctx.BeginPath();
            ctx.Rect(vb.X, vb.Y, vb.Width, vb.Height);
            ctx.Stroke();
        }
    }
}
