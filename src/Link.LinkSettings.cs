/*
 * Groups paired from/to settings: end-segment lengths, short lengths, max link counts, spots and
 * nullable linkable flags. Copy returns a new instance with all ten fields assigned from this one.
 */
namespace Northwoods.Go
{
  internal class LinkSettings
  {
    /// <summary>
    /// NaN marks a length as unset; any comparison with NaN is false, so it must be tested with
    /// double.IsNaN.
    /// </summary>
    public double _FromEndSegmentLength = double.NaN;
    public double _ToEndSegmentLength = double.NaN;
    public double _FromShortLength = double.NaN;
    public double _ToShortLength = double.NaN;
    /// <summary>
    /// With positive infinity as the default, any finite link count stays below the limit.
    /// </summary>
    public double _FromMaxLinks = double.PositiveInfinity;
    public double _ToMaxLinks = double.PositiveInfinity;
    public Spot _FromSpot = Spot.Default;
    public Spot _ToSpot = Spot.Default;
    /// <summary>
    /// Null is a third state, separate from an explicit true or false.
    /// </summary>
    public bool? _FromLinkable = null;
    public bool? _ToLinkable = null;

    public LinkSettings Copy()
    {
      var ls = new LinkSettings();
      ls._FromSpot = _FromSpot;
      ls._ToSpot = _ToSpot;
      ls._FromEndSegmentLength = _FromEndSegmentLength;
      ls._ToEndSegmentLength = _ToEndSegmentLength;
      ls._FromShortLength = _FromShortLength;
      ls._ToShortLength = _ToShortLength;
      ls._FromLinkable = _FromLinkable;
      ls._ToLinkable = _ToLinkable;
      ls._FromMaxLinks = _FromMaxLinks;
      ls._ToMaxLinks = _ToMaxLinks;
      return ls;
    }
  }
}
