namespace Northwoods.Go
{
    public partial class GraphObject
    {
        #region port and link-label settings

        private string _PortId = null;
        // settings for an element that is a port (or for a Link itself); null until one is set
        internal LinkSettings _LinkSettings = null;
        // settings for an element of a Link panel (a label or an arrowhead); null until one is set
        internal LinkElementSettings _LinkElementSettings = null;

        // A setter writes into a fresh copy of the settings, so a copy of this element (which shares
        // the settings objects) keeps its own values.
        private LinkSettings LinkSettingsForWrite => _LinkSettings = _LinkSettings?.Copy() ?? new LinkSettings();
        private LinkElementSettings LinkElementSettingsForWrite => _LinkElementSettings = _LinkElementSettings?.Copy() ?? new LinkElementSettings();

        // a port setting changed: the links whose routes use it must be routed again
        private void InvalidateLinkRoutes()
        {
            if (this is Link link) link.InvalidateRoute();
            else if (Part is Node node) node.InvalidateConnectedLinks();
        }

        // a label or arrowhead setting changed: the link panel has to arrange its elements again
        private void InvalidateLinkElement()
        {
            if (Panel is Link) InvalidateMeasure(true);
        }

        /// <summary>
        /// Gets or sets the identifier that makes this element a port of its node; null means it is not a port.
        /// A node is its own main port, "", unless given another identifier.
        /// </summary>
        public string PortId
        {
            get { return _PortId ?? (this is Node ? "" : null); }
            set
            {
                string old = _PortId;
                if (old != value)
                {
                    _PortId = value;
                    RaiseChanged(nameof(PortId), old, value);
                    if (Part is Node node) node.InvalidateConnectedLinks();
                }
            }
        }

        /// <summary>Gets or sets where links leave this port (or, on a Link, where it leaves its port); Spot.Default leaves it to the port.</summary>
        public Spot FromSpot
        {
            get { return _LinkSettings != null ? _LinkSettings._FromSpot : Spot.Default; }
            set
            {
                Spot old = FromSpot;
                if (old != value)
                {
                    LinkSettingsForWrite._FromSpot = value;
                    RaiseChanged(nameof(FromSpot), old, value);
                    InvalidateLinkRoutes();
                }
            }
        }

        /// <summary>Gets or sets where links arrive at this port (or, on a Link, where it arrives at its port); Spot.Default leaves it to the port.</summary>
        public Spot ToSpot
        {
            get { return _LinkSettings != null ? _LinkSettings._ToSpot : Spot.Default; }
            set
            {
                Spot old = ToSpot;
                if (old != value)
                {
                    LinkSettingsForWrite._ToSpot = value;
                    RaiseChanged(nameof(ToSpot), old, value);
                    InvalidateLinkRoutes();
                }
            }
        }

        /// <summary>Gets or sets the length of the first segment of a link leaving at a spot; NaN means the default.</summary>
        public double FromEndSegmentLength
        {
            get { return _LinkSettings != null ? _LinkSettings._FromEndSegmentLength : double.NaN; }
            set
            {
                double old = FromEndSegmentLength;
                if (!old.Equals(value))
                {
                    if (value < 0) Trace.RangeError(value, ">= 0", GetType(), nameof(FromEndSegmentLength));
                    LinkSettingsForWrite._FromEndSegmentLength = value;
                    RaiseChanged(nameof(FromEndSegmentLength), old, value);
                    InvalidateLinkRoutes();
                }
            }
        }

        /// <summary>Gets or sets the length of the last segment of a link arriving at a spot; NaN means the default.</summary>
        public double ToEndSegmentLength
        {
            get { return _LinkSettings != null ? _LinkSettings._ToEndSegmentLength : double.NaN; }
            set
            {
                double old = ToEndSegmentLength;
                if (!old.Equals(value))
                {
                    if (value < 0) Trace.RangeError(value, ">= 0", GetType(), nameof(ToEndSegmentLength));
                    LinkSettingsForWrite._ToEndSegmentLength = value;
                    RaiseChanged(nameof(ToEndSegmentLength), old, value);
                    InvalidateLinkRoutes();
                }
            }
        }

        /// <summary>Gets or sets how far the drawn path of a link stops short of its start; NaN means none.</summary>
        public double FromShortLength
        {
            get { return _LinkSettings != null ? _LinkSettings._FromShortLength : double.NaN; }
            set
            {
                double old = FromShortLength;
                if (!old.Equals(value))
                {
                    LinkSettingsForWrite._FromShortLength = value;
                    RaiseChanged(nameof(FromShortLength), old, value);
                    InvalidateLinkRoutes();
                }
            }
        }

        /// <summary>Gets or sets how far the drawn path of a link stops short of its end; NaN means none.</summary>
        public double ToShortLength
        {
            get { return _LinkSettings != null ? _LinkSettings._ToShortLength : double.NaN; }
            set
            {
                double old = ToShortLength;
                if (!old.Equals(value))
                {
                    LinkSettingsForWrite._ToShortLength = value;
                    RaiseChanged(nameof(ToShortLength), old, value);
                    InvalidateLinkRoutes();
                }
            }
        }

        /// <summary>Gets or sets the index of the route segment at which this link label sits; negative counts from the end, -Infinity means the middle of the route.</summary>
        public double SegmentIndex
        {
            get { return _LinkElementSettings != null ? _LinkElementSettings._SegmentIndex : double.NegativeInfinity; }
            set
            {
                double old = SegmentIndex;
                if (!old.Equals(value))
                {
                    if (double.IsNaN(value)) Trace.RangeError(value, "a number", GetType(), nameof(SegmentIndex));
                    LinkElementSettingsForWrite._SegmentIndex = value;
                    RaiseChanged(nameof(SegmentIndex), old, value);
                    InvalidateLinkElement();
                }
            }
        }

        /// <summary>Gets or sets the fraction (0 to 1) along the segment at SegmentIndex at which this link label sits.</summary>
        public double SegmentFraction
        {
            get { return _LinkElementSettings != null ? _LinkElementSettings._SegmentFraction : 0; }
            set
            {
                double old = SegmentFraction;
                if (!old.Equals(value))
                {
                    if (!(value >= 0 && value <= 1)) Trace.RangeError(value, "0 to 1", GetType(), nameof(SegmentFraction));
                    LinkElementSettingsForWrite._SegmentFraction = value;
                    RaiseChanged(nameof(SegmentFraction), old, value);
                    InvalidateLinkElement();
                }
            }
        }

        /// <summary>Gets or sets the offset of this link label from its point on the route: X along the segment, Y to its right.</summary>
        public Point SegmentOffset
        {
            get { return _LinkElementSettings != null ? _LinkElementSettings._SegmentOffset : Point._Origin; }
            set
            {
                Point old = SegmentOffset;
                if (old != value)
                {
                    LinkElementSettingsForWrite._SegmentOffset = value;
                    RaiseChanged(nameof(SegmentOffset), old, value);
                    InvalidateLinkElement();
                }
            }
        }

        /// <summary>Gets or sets the arrowhead this Shape draws at the end of its link: "None" or "Standard".</summary>
        public string ToArrow
        {
            get { return _LinkElementSettings != null ? _LinkElementSettings._ToArrow : "None"; }
            set
            {
                string old = ToArrow;
                if (old != value)
                {
                    if (!IsArrowName(value)) { Trace.Error("Unknown arrowhead name: " + value); return; }
                    LinkElementSettingsForWrite._ToArrow = value;
                    RaiseChanged(nameof(ToArrow), old, value);
                    InvalidateLinkElement();
                }
            }
        }

        /// <summary>Gets or sets the arrowhead this Shape draws at the start of its link: "None" or "Standard".</summary>
        public string FromArrow
        {
            get { return _LinkElementSettings != null ? _LinkElementSettings._FromArrow : "None"; }
            set
            {
                string old = FromArrow;
                if (old != value)
                {
                    if (!IsArrowName(value)) { Trace.Error("Unknown arrowhead name: " + value); return; }
                    LinkElementSettingsForWrite._FromArrow = value;
                    RaiseChanged(nameof(FromArrow), old, value);
                    InvalidateLinkElement();
                }
            }
        }

        private static bool IsArrowName(string name) => name == "None" || name == "Standard";

        #endregion
    }
}
