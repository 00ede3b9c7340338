/*
 * Groups six settings: segment index, fraction, offset and orientation, plus from- and to-arrow
 * names. Copy returns a new instance with every one of those fields assigned from this one.
 */
namespace Northwoods.Go
{
  internal class LinkElementSettings
  {
    /// <summary>
    /// Negative infinity is the default index until a real segment index is assigned.
    /// </summary>
    public double _SegmentIndex = double.NegativeInfinity;
    public double _SegmentFraction;
    public Point _SegmentOffset = Point._Origin;
    public Orientation _SegmentOrientation;
    public string _ToArrow = "None";
    public string _FromArrow = "None";

    public LinkElementSettings Copy()
    {
      var ls = new LinkElementSettings();
      ls._SegmentIndex = _SegmentIndex;
      ls._SegmentFraction = _SegmentFraction;
      ls._SegmentOffset = _SegmentOffset;
      ls._SegmentOrientation = _SegmentOrientation;
      ls._ToArrow = _ToArrow;
      ls._FromArrow = _FromArrow;
      return ls;
    }
  }
}
