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
            bool first = true;
            foreach (var ch in children)
            {
                if (!ch.Visible) continue;
                ch.Measure(double.PositiveInfinity, double.PositiveInfinity);
                var r = _MarginBox(ch);
                union = first ? r : union.Union(r);
                first = false;
            }
            if (first) union = new Rect(0, 0, 0, 0);
        }

        /// <summary>Arranges each child at its Position, shifted so that the union's corner meets the panel's padding.</summary>
        public virtual void Arrange(Panel panel, IList<GraphObject> children, Rect union)
        {
            var pad = panel.Padding;
            foreach (var ch in children)
            {
                if (!ch.Visible) continue;
                var r = _MarginBox(ch);
                var m = ch.Margin;
                var mb = ch.MeasuredBounds;
                ch.Arrange(r.X + m.Left - union.X + pad.Left, r.Y + m.Top - union.Y + pad.Top, mb.Width, mb.Height);
            }
        }

        // the child's measured bounds at its Position, grown by its margin
        private static Rect _MarginBox(GraphObject ch)
        {
            var p = ch.Position;
            var m = ch.Margin;
            var mb = ch.MeasuredBounds;
            double x = Util.IsFinite(p.X) ? p.X : 0;
            double y = Util.IsFinite(p.Y) ? p.Y : 0;
            return new Rect(x - m.Left, y - m.Top, Math.Max(mb.Width + m.Left + m.Right, 0), Math.Max(mb.Height + m.Top + m.Bottom, 0));
        }
    }
}
