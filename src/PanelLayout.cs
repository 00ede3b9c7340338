namespace Northwoods.Go
{
    /// <summary>
    /// Measures and arranges the elements of a <see cref="Panel"/>. The base class is the "Position" layout:
    /// each element sits at its <see cref="GraphObject.Position"/> (0, 0 where it has none), and the panel
    /// covers the union of their bounds with their margins.
    /// </summary>
    public partial class PanelLayout
    {
        /// <summary>Measures the children and writes the union of their bounds (in the panel's coordinates, without padding) into union.</summary>
        public virtual void Measure(Panel panel, double width, double height, IList<GraphObject> children, ref Rect union, double minw, double minh)
        {
            union = Rect.NoRect;
            foreach (var ch in children)
            {
                if (!ch.Visible) continue;
                ch.Measure(double.PositiveInfinity, double.PositiveInfinity);
                var p = _PositionOf(ch);
                var m = ch.Margin;
                var mb = ch.MeasuredBounds;
                union = union.Union(new Rect(p.X - m.Left, p.Y - m.Top, Math.Max(mb.Width + m.Left + m.Right, 0), Math.Max(mb.Height + m.Top + m.Bottom, 0)));
            }
            if (!union.IsReal()) union = new Rect(0, 0, 0, 0);
        }

        /// <summary>Arranges each child at its Position, shifted so that the union's corner meets the panel's padding.</summary>
        public virtual void Arrange(Panel panel, IList<GraphObject> children, Rect union)
        {
            var pad = panel.Padding;
            foreach (var ch in children)
            {
                if (!ch.Visible) continue;
                var p = _PositionOf(ch);
                var mb = ch.MeasuredBounds;
                ch.Arrange(p.X - union.X + pad.Left, p.Y - union.Y + pad.Top, mb.Width, mb.Height);
            }
        }

        // the child's Position, 0 where it has none
        private static Point _PositionOf(GraphObject ch)
        {
            var p = ch.Position;
            return new Point(Util.IsFinite(p.X) ? p.X : 0, Util.IsFinite(p.Y) ? p.Y : 0);
        }
    }
}
