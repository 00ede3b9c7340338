/*
 * Spreads the ends of links that meet one port of a node along that port's sides. GetLinkInfos
 * gathers the visible links whose spot at this port names sides and picks a side for each from the
 * direction to the link's other end. It then sorts them by side and angle, numbers them within
 * each side, and fills in each link's point on its side and its end segment length. The results
 * are cached in MySortedLinks: FindLinkInfo rebuilds the cache only when it is empty, and
 * Invalidate empties it to force a rebuild. MyRespreading keeps GetLinkInfos from starting a
 * second rebuild while one is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Northwoods.Go
{
    /// <summary>
    /// Per-port record of the links spread along the sides of Port on Node.
    /// </summary>
    internal class Knot
    {
        public Node Node;

        public GraphObject Port;

        /// <summary>
        /// LinkInfos for the side-spot links at Port, kept sorted by side and then angle so each
        /// side's entries are contiguous; empty means not yet computed, invalidated, or no link
        /// qualified.
        /// </summary>
        public List<LinkInfo> MySortedLinks;

        /// <summary>
        /// True while GetLinkInfos is rebuilding; a nested call then returns the list as it stands
        /// instead of rebuilding again.
        /// </summary>
        public bool MyRespreading;

        public Knot()
        {
            this.Node = null;
            this.Port = null;
            this.MySortedLinks = new List<LinkInfo>();
            this.MyRespreading = false;
        }


        /// <summary>
        /// Lists the node, the number of entries and each non-null LinkInfo on its own line; Node
        /// must be set.
        /// </summary>
        public override string? ToString()
        {
            var myinfos = this.MySortedLinks;
            var mystr = this.Node.ToString() + " " + myinfos.Count + ":";
            for (int i = 0; i < myinfos.Count; i++)
            {
                var info = myinfos[i];
                if (info != null) mystr += "\n  " + info.ToString();
            }
            return mystr;
        }

        /// <summary>
        /// Given a Spot that expresses one or more sides, decide on which side a link should connect.
        /// The result is 0 (right), 90 (bottom), 180 (left) or 270 (top).
        /// </summary>
        /// <param name="rect">the bounds of the port</param>
        /// <param name="spot">a Spot that expresses sides</param>
        /// <param name="generalangle">direction from the center of the port towards the other end of the link</param>
        /// <param name="ortho">whether the link is orthogonal</param>
        public double GetSideAngle(Rect rect, Spot spot, double generalangle, bool ortho)
        {
            // OffsetY of a side spot holds side bits, as the returns below show: 1 top, 2 left, 4
            // right, 8 bottom, ORed together for combinations, so 3 is top plus left and 15 is all
            // four.
            var sy = spot.OffsetY;
            // directly on side
            if (sy == 8) return 90.0;   // bottom
            if (sy == 2) return 180.0;  // left
            if (sy == 1) return 270.0;  // top
            if (sy == 4) return 0.0;    // right
            var angle = generalangle;
            // two opposite sides
            if (sy == 9)
            {
                // Top plus bottom: angles are measured with +Y pointing down, so above 180 the
                // other end lies above the port; 200 gives top and 100 gives bottom.
                if (angle > 180) return 270.0;
                else return 90.0;
            }
            // Left plus right: angles in (90, 270] point leftward, so 180 gives left and 45 gives
            // right.
            if (sy == 6)
            {
                if (angle > 90 && angle <= 270) return 180.0;
                else return 0.0;
            }
            // decide top or bottom
            var topbottomangle = System.Math.Atan2(rect.Height, rect.Width) * 180.0 / System.Math.PI;
            // two adjacent sides, decide which side, depending on angle
            if (sy == 3)
            {
                // topbottomangle is the direction from the center to the bottom-right corner, 45
                // for a square and about 26.57 for a 200 by 100 rect. Top plus left splits along
                // the diagonal from top-left to bottom-right, so on a square 100 gives left and 10
                // gives top.
                if (angle > topbottomangle && angle <= 180 + topbottomangle) return 180.0;  // left side
                else return 270.0;  // top
            }
            // Top plus right splits along the other diagonal: on a square (135, 315] gives top, so
            // 200 gives top and 30 gives right.
            if (sy == 5)
            {
                if (angle > 180 - topbottomangle && angle <= 360 - topbottomangle) return 270.0;  // top
                else return 0.0;   // right side
            }
            // Bottom plus right uses the same split as top plus left: on a square 100 gives bottom
            // and 300 gives right.
            if (sy == 12)
            {
                if (angle > topbottomangle && angle <= 180 + topbottomangle) return 90.0;     // bottom
                else return 0.0;  // right side
            }
            if (sy == 10)
            {
                if (angle > 180 - topbottomangle && angle <= 360 - topbottomangle) return 180.0; // left
                else return 90.0;  // bottom
            }
            // three sides
            if (sy == 7)
            {
                // Three sides: the missing side's range is shared by its neighbors; here straight
                // down (90) is not above 90, so it falls to right.
                if (angle > 90 && angle <= 180 + topbottomangle) return 180.0;   // left side
                if (angle > 180 + topbottomangle && angle <= 360 - topbottomangle) return 270.0;  // top
                return 0.0;  // right side
            }
            if (sy == 13)
            {
                if (angle > 180 && angle <= 360 - topbottomangle) return 270.0;   // top
                if (angle > topbottomangle && angle <= 180) return 90.0;     // bottom
                return 0.0;  // right side
            }
            if (sy == 14)
            {
                if (angle > topbottomangle && angle <= 180 - topbottomangle) return 90.0;  // bottom
                if (angle > 180 - topbottomangle && angle <= 270.0) return 180.0;  // left side
                return 0.0;   // right side
            }
            if (sy == 11)
            {
                if (angle > 180 - topbottomangle && angle <= 180 + topbottomangle) return 180.0;  // left
                if (angle > 180 + topbottomangle) return 270.0;   // top
                return 90.0;  // bottom
            }
            // Any other value, such as all four sides (15), falls through to a four-way split by
            // the diagonals. For orthogonal links other than 15, the angle is first turned back 15
            // degrees, so on a square 50 becomes 35 and picks right instead of bottom.
            if (ortho && sy != 15)
            {  // only adjust orthogonal angles if link is orthogonal
                angle -= 15.0;
                // Wraps back into [0, 360), so 10 becomes 355.
                if (angle < 0)
                {
                    angle += 360;
                }
            }
            // other kinds of Spots that specify sides
            if (angle > topbottomangle && angle < 180 - topbottomangle) return 90.0;
            else if (angle >= 180 - topbottomangle && angle <= 180 + topbottomangle) return 180.0;
            else if (angle > 180 + topbottomangle && angle < 360 - topbottomangle) return 270.0;
            else return 0.0;
        }


        /// <summary>
        /// Drops the cached LinkInfos so the next FindLinkInfo rebuilds them.
        /// </summary>
        public void Invalidate()
        {
            this.MySortedLinks.Clear();
        }


        /// <summary>
        /// Linear search by reference, rebuilding the cache first if it is empty. Returns null for
        /// links that have no entry, such as hidden, reflexive or non-side-spot links. When no link
        /// qualifies, the cache stays empty and every call rebuilds.
        /// </summary>
        public LinkInfo? FindLinkInfo(Link link)
        {
            var myinfos = this.MySortedLinks;
            if (myinfos.Count == 0)
            {
                this.GetLinkInfos();
                myinfos = this.MySortedLinks;
            }

            for (int i = 0; i < myinfos.Count; i++)
            {
                var info = myinfos[i];
                if (info != null && info.Link == link) return info;
            }
            return null;
        }


        public List<LinkInfo> GetLinkInfos()
        {
            // Reentrancy guard: a call made during a rebuild returns the list unchanged; the
            // earlier flag value is restored at both exits below.
            if (!this.MyRespreading)
            {
                var wasrespreading = this.MyRespreading;
                this.MyRespreading = true;

                //
                // find links connected
                //

                IEnumerable<Link> links;

                Group? group = null;
                var node = this.Node;
                // A collapsed group spreads the links that cross its boundary; if its bounds are
                // not real, the current list is returned without rebuilding.
                if (node is Group g && !g.IsSubGraphExpanded)
                {
                    if (!g.ActualBounds.IsReal())
                    {
                        this.MyRespreading = wasrespreading;
                        return this.MySortedLinks;
                    }
                    group = g;
                    links = group.FindExternalLinksConnected();  // only if collapsed!
                }
                else
                {
                    // A node whose tree children are collapsed uses only its external tree links;
                    // otherwise it uses all links at this port's PortId.
                    if (!node.IsTreeExpanded)
                        links = node.FindExternalTreeLinksConnected();  // only if child links is collapsed!
                    else
                        links = node.FindLinksConnected(this.Port.PortId);  // includes child links
                }

                //
                // sort links connected
                //

                this.MySortedLinks.Clear();
                // Entries are written from index 0 upward in enumeration order and sorted
                // afterwards.
                int sortedindex = 0;
                // get shape of the port by computing the corners
                Point tl = this.Port.GetDocumentPoint(Spot.TopLeft);
                Point br = this.Port.GetDocumentPoint(Spot.BottomRight);
                // Unioning the document-space top-left and bottom-right corners gives a rect
                // whatever order the points come in; its center is where directions are measured
                // from.
                var portrect = new Rect(tl.X, tl.Y, 0, 0);
                portrect = portrect.Union(br);
                Point portcenter = new Point(portrect.X + portrect.Width / 2.0, portrect.Y + portrect.Height / 2.0);
                // The port's rotation is subtracted from each direction so sides are chosen in the
                // port's own frame.
                double portangle = this.Port.GetDocumentAngle();

                foreach (var link in links)
                {
                    if (!link.IsVisible()) continue;
                    if (link.FromPort == link.ToPort) continue;  // ignore reflexive links
                    // Decides which end of the link lies at this knot; for a collapsed group, a
                    // FromNode inside the group also counts as this end.
                    bool fromport = link.FromPort == this.Port || (link.FromNode != null && link.FromNode.IsMemberOf(group));
                    Spot spot = link.ComputeSpot(fromport, this.Port);
                    // Only side spots are spread; links with other spots get no entry.
                    if (spot.IsSide())
                    {
                        GraphObject? other = fromport ? link.ToPort : link.FromPort;
                        if (other != null)
                        {
                            if (other.Part is Node n)
                            {  // deal with links to/from Ports, too
                                // if link is connected with a collapsed node, put it on the collapsed node
                                var vis = n.FindVisibleNode();
                                // If the other node lies inside a collapsed node, the link aims at
                                // the visible node that contains it, and at that node's Port.
                                if (vis != null && vis != n)
                                {
                                    n = vis;
                                    other = vis.Port;
                                }
                                Point otherpoint = link.ComputeOtherPoint(n, other);
                                // use the direction from the center of the portrect to the otherpos
                                // this +Y axis is pointing down.
                                double a = portcenter.Direction(otherpoint);
                                // A direction of 30 on a port rotated 90 gives -60, which wraps to
                                // 300.
                                a -= portangle;
                                if (a < 0)
                                {
                                    a += 360;
                                }
                                else if (a >= 360)
                                {
                                    a -= 360;
                                }

                                var newangle = this.GetSideAngle(portrect, spot, a, link.IsOrthogonal);
                                // Side bits match GetSideAngle's spot bits. The angle is shifted
                                // so each side's range is continuous for sorting: on the right 350
                                // becomes -10 and sorts before 10, and on top 5 becomes 365 and
                                // sorts after 300. This orders every side clockwise from corner to
                                // corner.
                                var side = 0;
                                if (newangle == 0)
                                {
                                    side = 4;  // right
                                    if (a > 180) a -= 360;
                                }
                                else if (newangle == 90)
                                {
                                    side = 8;  // bottom
                                    if (a > 270) a -= 360;
                                }
                                else if (newangle == 180)
                                {
                                    side = 2;  // left
                                }
                                else
                                {
                                    side = 1;  // top
                                    if (a < 90) a += 360;
                                }

                                var info = this.MySortedLinks.ElementAtOrDefault(sortedindex);
                                if (info == null)
                                {
                                    info = new LinkInfo(link, a, side);
                                    this.MySortedLinks.Insert(sortedindex, info);
                                }
                                else
                                {
                                    info.Link = link;
                                    info.Angle = a;
                                    info.Side = side;
                                }
                                // OtherPoint is kept for ComputeEndSegmentLength.
                                info.OtherPoint = otherpoint;
                                sortedindex++;
                            }
                        }
                    }
                }

                // Sorting makes each side's entries contiguous, in the order top, left, right,
                // bottom by bit value. The counting passes and AssignLinkPoints depend on that
                // order.
                this.SortLinkInfos();

                // count the number of links for each of the four sides
                var count = this.MySortedLinks.Count;
                // The forward pass numbers each entry within its run of equal Side, starting at 0.
                var lastside = -1;
                var countonside = 0;
                for (int i = 0; i < count; i++)
                {
                    var info = this.MySortedLinks.ElementAtOrDefault(i);
                    if (info != null)
                    {
                        if (info.Side != lastside)
                        {
                            lastside = info.Side;
                            countonside = 0;
                        }
                        info.IndexOnSide = countonside;
                        countonside++;
                    }
                }
                lastside = -1;
                countonside = 0;
                // The backward pass meets each run's last entry first, takes its IndexOnSide + 1
                // as the run length and copies it across the run; sides 1, 1, 4 give indexes 0, 1,
                // 0 and counts 2, 2, 1.
                for (int i = count - 1; i >= 0; i--)
                {
                    var info = this.MySortedLinks.ElementAtOrDefault(i);
                    if (info != null)
                    {
                        if (info.Side != lastside)
                        {
                            lastside = info.Side;
                            countonside = info.IndexOnSide + 1;
                        }
                        info.CountOnSide = countonside;
                    }
                }

                // Points must be assigned before end segment lengths, which compare LinkPoint with
                // OtherPoint.
                this.AssignLinkPoints(this.MySortedLinks);
                this.AssignEndSegmentLengths(this.MySortedLinks);

                this.MyRespreading = wasrespreading;
            }
            return this.MySortedLinks;
        }


        /// <summary>
        ///  Compares two LinkInfos based on their Side and then their Angle.
        ///  </summary>
        public static int MyComparer(LinkInfo a, LinkInfo b)
        {
            // Nulls sort first; then entries sort by side bit value, then by angle.
            if (a == b) return 0;
            if (a == null) return -1;
            if (b == null) return 1;
            if (a.Side < b.Side) return -1;
            if (a.Side > b.Side) return 1;
            if (a.Angle < b.Angle) return -1;
            if (a.Angle > b.Angle) return 1;
            return 0;
        }


        /// <summary>
        /// List.Sort is not stable, so entries with equal side and angle may come out in any order.
        /// </summary>
        public void SortLinkInfos() => this.MySortedLinks.Sort(MyComparer);


        /// <summary>
        /// Places each entry's LinkPoint along its side, walking each side clockwise from corner to
        /// corner to match the sort order. Packed puts the links side by side in a band centered on
        /// the side's middle, and Evenly spaces them at equal fractions.
        /// </summary>
        public void AssignLinkPoints(List<LinkInfo> linkinfos)
        {
            GraphObject port = this.Port;
            PortSpreading spreading = this.Node.PortSpreading;
            Point tl = port.GetDocumentPoint(Spot.TopLeft);
            Point tr = port.GetDocumentPoint(Spot.TopRight);
            Point br = port.GetDocumentPoint(Spot.BottomRight);
            Point bl = port.GetDocumentPoint(Spot.BottomLeft);

            double topwidth = 0, rightwidth = 0, bottomwidth = 0, leftwidth = 0;
            // Packed needs each side's total link thickness up front; any side other than top,
            // bottom or left counts as right.
            if (spreading == PortSpreading.Packed)
            {
                for (int i = 0; i < linkinfos.Count; i++)
                {
                    var info = linkinfos[i];
                    if (info != null)
                    {
                        var thickness = info.Link.ComputeThickness();
                        switch (info.Side)
                        {
                            case 1: topwidth += thickness; break;
                            case 8: bottomwidth += thickness; break;
                            case 2: leftwidth += thickness; break;
                            default: rightwidth += thickness; break;
                        }
                    }
                }
            }

            // assign link points for links equally spaced
            int lastside = 0;
            // lastside starts at 0, which matches no side, so the first entry sets up its side.
            // accum and scale reset only when the side changes, which works because each side's
            // entries are contiguous.
            var accum = 0.0;
            var scale = 1.0;
            Point start = default(Point), end;
            var wSide = 0.0;
            var hSide = 0.0;
            for (int i = 0; i < linkinfos.Count; i++)
            {
                var info = linkinfos[i];
                if (info != null)
                {
                    if (lastside != info.Side)
                    {
                        lastside = info.Side;
                        switch (lastside)
                        {
                            // Corners are taken in clockwise order: right runs from top-right to
                            // bottom-right, bottom from bottom-right to bottom-left, and so on.
                            case 8: start = br; end = bl; break;
                            case 2: start = bl; end = tl; break;
                            case 1: start = tl; end = tr; break;
                            default: start = tr; end = br; break;
                        }
                        wSide = end.X - start.X;
                        hSide = end.Y - start.Y;
                        switch (lastside)
                        {
                            case 8:
                                // When the links are thicker than the side, each thickness is
                                // scaled to fit and the total is capped at the side length; 20 of
                                // thickness on a side 10 long gives scale 0.5.
                                if (bottomwidth > Math.Abs(wSide))
                                {
                                    scale = Math.Abs(wSide) / bottomwidth;
                                    bottomwidth = Math.Abs(wSide);
                                }
                                else scale = 1.0;
                                break;
                            case 2:
                                if (leftwidth > Math.Abs(hSide))
                                {
                                    scale = Math.Abs(hSide) / leftwidth;
                                    leftwidth = Math.Abs(hSide);
                                }
                                else scale = 1.0;
                                break;
                            case 1:
                                if (topwidth > Math.Abs(wSide))
                                {
                                    scale = Math.Abs(wSide) / topwidth;
                                    topwidth = Math.Abs(wSide);
                                }
                                else scale = 1.0;
                                break;
                            default:
                                if (rightwidth > Math.Abs(hSide))
                                {
                                    scale = Math.Abs(hSide) / rightwidth;
                                    rightwidth = Math.Abs(hSide);
                                }
                                else scale = 1.0;
                                break;
                        } // switch
                        accum = 0.0;
                    }

                    var pos = info.LinkPoint;

                    if (spreading == PortSpreading.Packed)
                    {
                        var thickness = info.Link.ComputeThickness();
                        thickness *= scale;
                        // pos starts at the start corner, so the coordinate across the side stays
                        // on it. With a bottom side 100 wide and three links of thickness 2, the
                        // band is 6 wide and the links sit at middle +2, 0 and -2 in X.
                        pos = start;
                        switch (lastside)
                        {
                            case 8: pos.X = start.X + wSide / 2 + bottomwidth / 2 - accum - thickness / 2; break;
                            case 2: pos.Y = start.Y + hSide / 2 + leftwidth / 2 - accum - thickness / 2; break;
                            case 1: pos.X = start.X + wSide / 2 - topwidth / 2 + accum + thickness / 2; break;
                            default: pos.Y = start.Y + hSide / 2 - rightwidth / 2 + accum + thickness / 2; break;
                        }
                        accum += thickness;
                    }
                    else
                    {
                        // Any spreading other than Packed or Evenly puts every link at the side's
                        // middle.
                        var fraction = 0.5;
                        if (spreading == PortSpreading.Evenly)
                        {
                            // IndexOnSide 0 to n-1 maps to fractions 1/(n+1) through n/(n+1), so
                            // three links sit at 1/4, 1/2 and 3/4 of the side.
                            fraction = ((double)info.IndexOnSide + 1) / (info.CountOnSide + 1);
                        }
                        pos.X = start.X + (wSide * fraction);
                        pos.Y = start.Y + (hSide * fraction);
                    }

                    info.LinkPoint = pos;
                }
            }
        }


        /// <summary>
        /// Needs IndexOnSide, CountOnSide, LinkPoint and OtherPoint to be set already on each
        /// entry.
        /// </summary>
        public void AssignEndSegmentLengths(List<LinkInfo> linkinfos)
        {
            for (int i = 0; i < linkinfos.Count; i++)
            {
                var info = linkinfos[i];
                if (info != null) info.EndSegmentLength = this.ComputeEndSegmentLength(info);
            }
        }


        /// <summary>
        /// Staggers the end segment lengths of orthogonal links that share a side by multiples of
        /// Link._EndSegmentStep; all other cases keep the link's own length.
        /// </summary>
        public double ComputeEndSegmentLength(LinkInfo info)
        {
            Link link = info.Link;
            // Here only FromPort identity decides which end lies at this port.
            bool fromport = link.FromPort == this.Port;
            double length = link.ComputeEndSegmentLength(this.Node, this.Port, Spot.None, fromport);
            var index = info.IndexOnSide;
            if (index < 0) return length;  // no need to do the dance; it should be a good connection
            var count = info.CountOnSide;
            if (count <= 1) return length;  // similarly, if there is only one seg of this side, no conflicts
            if (!link.IsOrthogonal) return length;
            Point otherpoint = info.OtherPoint;
            Point port = info.LinkPoint;
            // For left and bottom the clockwise index is reversed, so the index grows with Y or X
            // on every side; on a bottom side with 3 links, clockwise index 0 becomes 2.
            if (info.Side == 2 || info.Side == 8) index = count - 1 - index;
            var ss = Link._EndSegmentStep;  // how much to increase or decrease the end segment length
            var isvertside = info.Side == 2 || info.Side == 4;
            // If the other end lies before this point along the side, higher indexes get longer
            // segments; if it lies after, lower ones do; if it is level, the base length is kept.
            // With count 3, index 2 heading toward lower coordinates gets length + 2 steps, and
            // index 0 gets the base length.
            if ((isvertside) ? otherpoint.Y < port.Y : otherpoint.X < port.X)
            {
                return length + index * ss;
            }
            else if ((isvertside) ? otherpoint.Y == port.Y : otherpoint.X == port.X)
            {
                return length;
            }
            else
            {
                return length + (count - 1 - index) * ss;
            }
        }
    }
}
