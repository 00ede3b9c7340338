namespace Northwoods.Go.Layouts
{
    /// <summary>
    /// A Layout positions the parts of a <see cref="Diagram"/> or the members of a <see cref="Group"/>.
    /// This base layout places the parts that have no real <see cref="Part.Location"/> in rows,
    /// left to right, wrapping at the diagram's viewport width, below the parts that already have one.
    /// </summary>
    public class Layout
    {
        private Diagram? _Diagram = null;
        // the space between parts in a row and between rows
        private const double Spacing = 10;

        /// <summary>
        /// Constructs a Layout that places unlocated parts in rows.
        /// </summary>
        public Layout() { }

        /// <summary>
        /// Returns a copy of this layout that belongs to no diagram or group.
        /// </summary>
        public Layout Copy()
        {
            Layout copy = (Layout)MemberwiseClone();
            copy._Diagram = null;
            copy.Group = null;
            copy.IsValidLayout = false;
            return copy;
        }

        #region properties

        /// <summary>
        /// Gets or sets the diagram that this layout works in; a group's layout falls back to its group's diagram.
        /// </summary>
        public Diagram Diagram
        {
            get { return _Diagram ?? Group?.Diagram; }
            set { _Diagram = value; }
        }

        /// <summary>
        /// Gets or sets the group whose members this layout places, or null for the diagram's layout.
        /// </summary>
        public Group Group { get; set; }

        /// <summary>
        /// Gets whether this layout has been performed since it was last invalidated.
        /// </summary>
        public bool IsValidLayout { get; private set; }

        #endregion

        #region performing the layout

        /// <summary>
        /// Marks this layout invalid, so that the diagram performs it at its next update.
        /// </summary>
        public void InvalidateLayout()
        {
            IsValidLayout = false;
            Diagram? diagram = Diagram;
            if (diagram != null)
            {
                diagram._AnyLayoutInvalid = true;
                diagram.RequestUpdate();
            }
        }

        /// <summary>
        /// Places the given parts that have no real <see cref="Part.Location"/> in rows below those that do.
        /// Links and parts that are not visible are left alone.
        /// </summary>
        public virtual void DoLayout(IEnumerable<Part> parts)
        {
            List<Part> unlocated = new List<Part>();
            Rect occupied = new Rect(double.NaN, double.NaN, double.NaN, double.NaN);
            foreach (Part part in parts)
            {
                if (part is Link || !part.IsVisible()) continue;
                part.EnsureBounds();
                if (!part.Location.IsReal() || (part is Group g && g.NeedsLocation))
                {
                    unlocated.Add(part);
                }
                else
                {
                    occupied = occupied.Union(part.ActualBounds);
                }
            }
            IsValidLayout = true;
            if (unlocated.Count == 0) return;

            // start at the left edge, below the located parts; a group's members otherwise start
            // at the group's location, or at the origin when the group has none yet
            double startx = 0, starty = 0;
            Group? group = Group;
            if (occupied.IsReal())
            {
                startx = occupied.X;
                starty = occupied.Bottom + Spacing;
            }
            else if (group != null && group.Location.IsReal())
            {
                startx = group.Location.X;
                starty = group.Location.Y;
            }
            else if (group != null)
            {
                // the group gets placed with its members by the layout responsible for the group
                group.NeedsLocation = true;
            }

            Diagram? diagram = Diagram;
            Rect vb = diagram != null && diagram.Control != null ? diagram.ViewportBounds : default(Rect);
            double wrap = vb.Width > 0 ? vb.Width : double.PositiveInfinity;

            double x = startx, y = starty, rowh = 0;
            foreach (Part part in unlocated)
            {
                Rect b = part.ActualBounds;
                double w = Util.IsFinite(b.Width) ? b.Width : 0;
                double h = Util.IsFinite(b.Height) ? b.Height : 0;
                if (x > startx && x + w > startx + wrap)
                {
                    x = startx;
                    y += rowh + Spacing;
                    rowh = 0;
                }
                part.Move(new Point(x, y));
                if (part is Group pg) pg.NeedsLocation = false;
                x += w + Spacing;
                rowh = Math.Max(rowh, h);
            }
        }

        #endregion
    }
}
