namespace Northwoods.Go.Layouts
{
    /// <summary>
    /// A Layout positions the parts of a <see cref="Diagram"/> or the members of a <see cref="Group"/>.
    /// This base layout places the parts that have no real <see cref="Part.Location"/> in rows,
    /// left to right, wrapping at <see cref="WrappingWidth"/>, below the parts that already have one.
    /// </summary>
    public class Layout
    {
        private Diagram? _Diagram = null;
        private Group? _Group = null;
        private bool _IsValidLayout = false;
        private Size _Spacing = new Size(10, 10);
        private double _WrappingWidth = double.NaN;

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
            copy._Group = null;
            copy._IsValidLayout = false;
            return copy;
        }

        #region properties

        /// <summary>
        /// Gets or sets the diagram that this layout works in; a group's layout falls back to its group's diagram.
        /// </summary>
        public Diagram Diagram
        {
            get { return _Diagram ?? _Group?.Diagram; }
            set { _Diagram = value; }
        }

        /// <summary>
        /// Gets or sets the group whose members this layout places, or null for the diagram's layout.
        /// </summary>
        public Group Group
        {
            get { return _Group; }
            set { _Group = value; }
        }

        /// <summary>
        /// Gets or sets whether this layout has been performed since it was last invalidated.
        /// </summary>
        public bool IsValidLayout
        {
            get { return _IsValidLayout; }
            set { _IsValidLayout = value; }
        }

        /// <summary>
        /// Gets or sets the space between parts in a row and between rows; the default is 10x10.
        /// </summary>
        public Size Spacing
        {
            get { return _Spacing; }
            set
            {
                if (_Spacing != value)
                {
                    _Spacing = value;
                    InvalidateLayout();
                }
            }
        }

        /// <summary>
        /// Gets or sets the width at which a row wraps; NaN (the default) uses the diagram's viewport width.
        /// </summary>
        public double WrappingWidth
        {
            get { return _WrappingWidth; }
            set
            {
                if (!_WrappingWidth.Equals(value))
                {
                    _WrappingWidth = value;
                    InvalidateLayout();
                }
            }
        }

        #endregion

        #region performing the layout

        /// <summary>
        /// Marks this layout invalid, so that the diagram performs it at its next update.
        /// </summary>
        public void InvalidateLayout()
        {
            _IsValidLayout = false;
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
                    Rect b = part.ActualBounds;
                    occupied = occupied.IsReal() ? occupied.Union(b) : b;
                }
            }
            _IsValidLayout = true;
            if (unlocated.Count == 0) return;

            // start at the left edge, below the located parts; a group's members otherwise start
            // at the group's location, or at the origin when the group has none yet
            double startx = 0, starty = 0;
            Group? group = _Group;
            if (occupied.IsReal())
            {
                startx = occupied.X;
                starty = occupied.Bottom + _Spacing.Height;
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

            double wrap = _WrappingWidth;
            if (double.IsNaN(wrap))
            {
                Diagram? diagram = Diagram;
                Rect vb = diagram != null && diagram.Control != null ? diagram.ViewportBounds : default(Rect);
                wrap = vb.Width > 0 ? vb.Width : double.PositiveInfinity;
            }

            double x = startx, y = starty, rowh = 0;
            foreach (Part part in unlocated)
            {
                Rect b = part.ActualBounds;
                double w = Util.IsFinite(b.Width) ? b.Width : 0;
                double h = Util.IsFinite(b.Height) ? b.Height : 0;
                if (x > startx && x + w > startx + wrap)
                {
                    x = startx;
                    y += rowh + _Spacing.Height;
                    rowh = 0;
                }
                part.Move(new Point(x, y));
                if (part is Group pg) pg.NeedsLocation = false;
                x += w + _Spacing.Width;
                rowh = Math.Max(rowh, h);
            }
        }

        #endregion
    }
}
