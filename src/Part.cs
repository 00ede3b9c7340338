namespace Northwoods.Go
{
    /// <summary>
    /// A Part is a top-level panel of a diagram: it sits in a Layer and has a document Position and Location.
    /// </summary>
    public partial class Part : Panel
    {
        #region fields
        private bool _IsSelected;
        private bool _Selectable = true;
        private string _LayerName = "";
        private string _Category = "";
        private Spot _LocationSpot = Spot.TopLeft;
        private bool _IsAnimated = true;
        internal GraphObject _LocationElement;
        // while EnsureBounds measures this part, and the Location set meanwhile
        private bool _Measuring;
        private Point _MeasureLocation = new Point(double.NaN, double.NaN);
        // the Adornment that shows this part is selected, while it is
        internal Adornment _SelectionAdornment;
        // the selection adornment's rectangle lies this far outside the part's bounds
        private const double SelectionGap = 1;
        private const double SelectionStrokeWidth = 2;
        #endregion

        /// <summary>Creates a part with the default panel layout.</summary>
        public Part() { }
        /// <summary>Creates a part with the panel layout of the given name.</summary>
        public Part(string type) : base(type) { }
        /// <summary>Creates a part with the given panel layout.</summary>
        public Part(PanelLayout type) : base(type) { }

        #region properties
        /// <summary>Gets the layer that holds this part, or null when it is in no diagram.</summary>
        public Layer Layer { get; internal set; }

        /// <summary>Gets or sets the name of the layer that this part goes in; "" is the default layer.</summary>
        public string LayerName
        {
            get { return _LayerName; }
            set
            {
                var old = _LayerName;
                if (old == value) return;
                _LayerName = value ?? "";
                RaiseChanged(nameof(LayerName), old, value);
                Layer?.Diagram?.Add(this);
            }
        }

        /// <summary>Gets or sets the category that names this kind of part, such as "Selection" for selection adornments.</summary>
        public string Category
        {
            get { return _Category; }
            set
            {
                var old = _Category;
                if (old == value) return;
                _Category = value ?? "";
                RaiseChanged(nameof(Category), old, value);
            }
        }

        /// <summary>Gets or sets whether this part is in its diagram's selection.</summary>
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                if (_IsSelected == value) return;
                _IsSelected = value;
                Diagram?.SetSelected(this, value);
                RaiseChanged(nameof(IsSelected), !value, value);
                UpdateAdornments();
            }
        }

        /// <summary>Gets or sets whether the user may select this part.</summary>
        public bool Selectable
        {
            get { return _Selectable; }
            set
            {
                if (_Selectable == value) return;
                _Selectable = value;
                RaiseChanged(nameof(Selectable), !value, value);
                if (!value) IsSelected = false;
            }
        }

        /// <summary>Gets or sets whether the diagram's default animations move this part.</summary>
        public bool IsAnimated
        {
            get { return _IsAnimated; }
            set
            {
                if (_IsAnimated == value) return;
                _IsAnimated = value;
                RaiseChanged(nameof(IsAnimated), !value, value);
            }
        }

        /// <summary>Gets or sets the spot of the location element that <see cref="Location"/> names.</summary>
        public Spot LocationSpot
        {
            get { return _LocationSpot; }
            set
            {
                var old = _LocationSpot;
                if (old == value) return;
                _LocationSpot = value;
                RaiseChanged(nameof(LocationSpot), old, value);
            }
        }

        /// <summary>
        /// Gets or sets the document point of the <see cref="LocationSpot"/> of the location element;
        /// setting it moves the part.
        /// </summary>
        public Point Location
        {
            get
            {
                if (_Measuring && _MeasureLocation.IsReal()) return _MeasureLocation;
                var pos = Position;
                if (!pos.IsReal()) return pos;
                var off = LocationOffset();
                return new Point(pos.X + off.X, pos.Y + off.Y);
            }
            set
            {
                // set while measuring (by a group's Placeholder): kept, and reached once arranged,
                // without moving the group's members
                if (_Measuring) { _MeasureLocation = value; return; }
                Move(value, true);
            }
        }

        /// <summary>Gets the element that a resizing changes; the part itself.</summary>
        public GraphObject ResizeElement => this;
        #endregion

        #region position and bounds
        // where the location point lies from the part's top-left corner
        private Point LocationOffset()
        {
            var elt = _LocationElement ?? this;
            var spot = _LocationSpot.IsSpot() ? _LocationSpot : Spot.TopLeft;
            if (elt == this && spot.Equals(Spot.TopLeft)) return new Point(0, 0);
            if (!_Measuring && (InvalidMeasure || !ActualBounds.IsReal())) EnsureBounds();
            var ab = ActualBounds;
            var p = elt.GetDocumentPoint(spot);
            return new Point(p.X - ab.X, p.Y - ab.Y);
        }

        /// <summary>Moves the part so that its Position, or its Location when useLocation is true, is newpos.</summary>
        public virtual void Move(Point newpos, bool useLocation = false)
        {
            if (useLocation && newpos.IsReal())
            {
                var off = LocationOffset();
                newpos = new Point(newpos.X - off.X, newpos.Y - off.Y);
            }
            var oldpos = Position;
            if (oldpos == newpos) return;
            var oldloc = Location;
            Position = newpos;
            RaiseChanged(nameof(Location), oldloc, Location);
        }

        /// <summary>Measures this part (in unlimited room) and arranges it at its Position, where they are invalid.</summary>
        public virtual void EnsureBounds()
        {
            if (InvalidMeasure)
            {
                _Measuring = true;
                Measure(double.PositiveInfinity, double.PositiveInfinity);
                _Measuring = false;
            }
            if (!InvalidArrange && ActualBounds.IsReal()) return;
            var old = ActualBounds;
            var pos = Position;
            var mb = MeasuredBounds;
            Arrange(pos.IsReal() ? pos.X : 0, pos.IsReal() ? pos.Y : 0, mb.Width, mb.Height);
            var want = _MeasureLocation;
            if (want.IsReal())
            {
                // the Location set while measuring, now that the location element has its place
                _MeasureLocation = new Point(double.NaN, double.NaN);
                var off = LocationOffset();
                var np = new Point(want.X - off.X, want.Y - off.Y);
                if (np != ActualBounds.Position)
                {
                    Position = np;
                    Arrange(np.X, np.Y, mb.Width, mb.Height);
                }
            }
            if (old != ActualBounds) OnBoundsChanged(old, ActualBounds);
        }

        /// <summary>Called when EnsureBounds gives this part new bounds: its group, adornments and document follow.</summary>
        private protected virtual void OnBoundsChanged(Rect oldb, Rect newb)
        {
            InvalidateContainingGroup();
            if (_IsSelected) UpdateAdornments();
            Diagram?.InvalidateDocumentBounds();
        }

        internal virtual bool IsReadyToMeasureArrange()
        {
            return true;
        }

        /// <summary>Whether this part is shown: it is Visible and no containing group is collapsed or hidden.</summary>
        public bool IsVisible()
        {
            if (!Visible) return false;
            var g = ContainingGroup;
            return g == null || (g.IsSubGraphExpanded && g.IsVisible());
        }

        /// <summary>Called when a containing group shows (val true) or hides this part.</summary>
        internal virtual void MadeVisible(bool val)
        {
            if (val) UpdateAdornments(); else ClearAdornments();
            InvalidateMeasure(true);
        }

        internal bool IsLinkLike()
        {
            return this is Link || (this is Adornment a && a.AdornedElement?.Part is Link);
        }

        internal bool IsNodeLike()
        {
            return !IsLinkLike();
        }

        /// <summary>Receives the changes of this part and its elements; a change of the part's Visible shows or hides it.</summary>
        internal virtual void RaisePartChangedEvent(ChangeType change, string propertyname, object obj, object? oldval, object? newval, object? oldparam = null, object? newparam = null)
        {
            if (change == ChangeType.Property && obj == this && propertyname == "Visible" && newval is bool v) MadeVisible(v);
        }
        #endregion

        #region adornments
        /// <summary>Removes the adornments that this part shows.</summary>
        public void ClearAdornments()
        {
            var ad = _SelectionAdornment;
            if (ad == null) return;
            _SelectionAdornment = null;
            ad.Layer?.Diagram?.Remove(ad);
        }

        /// <summary>Shows a selection adornment, a rectangle around the part, while it is selected and visible; else removes it.</summary>
        public void UpdateAdornments()
        {
            var diagram = Diagram;
            if (this is Adornment || !_IsSelected || diagram == null || !IsVisible())
            {
                ClearAdornments();
                return;
            }
            var ad = _SelectionAdornment;
            if (ad == null)
            {
                ad = new Adornment { Category = "Selection", AdornedElement = this, Pickable = false };
                ad.Add(new Shape { Fill = null, Stroke = new Brush("dodgerblue"), StrokeWidth = SelectionStrokeWidth });
                _SelectionAdornment = ad;
            }
            var b = ActualBounds;
            if (b.IsReal())
            {
                const double d = SelectionGap + SelectionStrokeWidth / 2;
                ((Shape)ad.Elements.First()).DesiredSize = new Size(b.Width + 2 * SelectionGap, b.Height + 2 * SelectionGap);
                ad.Move(new Point(b.X - d, b.Y - d));
            }
            if (ad.Layer == null) diagram.Add(ad);
        }
        #endregion

        #region copying
        /// <summary>A copy is in no diagram and is not selected.</summary>
        protected override void CloneProtected(GraphObject c)
        {
            base.CloneProtected(c);
            var p = (Part)c;
            p.Layer = null;
            p._IsSelected = false;
            p._SelectionAdornment = null;
        }
        #endregion
    }
}
