namespace Northwoods.Go
{
  /// <summary>
  /// LinkInfo act as if they are Link started or ending at the given Node.
  /// </summary>
  internal class LinkInfo
  {
    /// <summary>
    /// Link
    /// </summary>
    public Link Link;
    /// <summary>
    /// Angle
    /// </summary>
    public double Angle;
    /// <summary>
    /// Side
    /// </summary>
    public int Side;
    /// <summary>
    /// OtherPoint
    /// </summary>
    public Point OtherPoint;
    // optional information about where on the Node side these connect
    /// <summary>
    /// IndexOnSide
    /// </summary>
    public int IndexOnSide;
    /// <summary>
    /// CountOnSide
    /// </summary>
    public int CountOnSide;
    // the other end of the Link to the nearest available Spot
    /// <summary>
    /// LinkPoint
    /// </summary>
    public Point LinkPoint;
    // estimate of the length of the final segment
    /// <summary>
    /// EndSegmentLength
    /// </summary>
    public double EndSegmentLength;

    /// <summary>
    /// Constructor
    /// </summary>
    public LinkInfo(Link l, double a, int s)
    {
      // Only the link, angle and side are known at construction; position fields start at the
      // default Point and counts and length at zero.
      this.Link = l;
      this.Angle = a;
      this.Side = s;
      this.OtherPoint = default(Point);
      this.IndexOnSide = 0;
      this.CountOnSide = 0;
      this.LinkPoint = default(Point);
      this.EndSegmentLength = 0;
    }

    /// <summary>
    /// ToString
    /// </summary>
    [Undocumented]
    public override string ToString()
    {
      // Format is link, angle, side:index/count, then link point, end segment length and other
      // point, e.g. "... 90 2:1/3 ..." is index 1 of 3 on side 2.
      return this.Link.ToString() + " " + Angle.ToString() + " " + Side.ToString() + ":" + IndexOnSide.ToString() + "/" + CountOnSide.ToString()
      + " " + LinkPoint.ToString() + " " + EndSegmentLength.ToString() + " " + OtherPoint.ToString();
    }
  }
}
