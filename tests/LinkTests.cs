using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Northwoods.Go.Tests
{
    public class LinkTests
    {
        private static Node MakeNode(Diagram diagram, double x, double y, double w = 40, double h = 40)
        {
            var node = new Node();
            node.Add(new Shape { Fill = new Brush("lightblue"), Width = w, Height = h, StrokeWidth = 0 });
            node.Position = new Point(x, y);
            diagram.Add(node);
            return node;
        }

        private static Link MakeLink(Diagram diagram, Node from, Node to, params GraphObject[] extras)
        {
            var link = new Link { FromNode = from, ToNode = to };
            link.Add(new Shape());
            foreach (var e in extras) link.Add(e);
            diagram.Add(link);
            return link;
        }

        private static bool OnBoundary(Rect r, Point p)
        {
            const double e = 1e-6;
            bool inside = p.X >= r.Left - e && p.X <= r.Right + e && p.Y >= r.Top - e && p.Y <= r.Bottom + e;
            bool onEdge = Math.Abs(p.X - r.Left) < e || Math.Abs(p.X - r.Right) < e || Math.Abs(p.Y - r.Top) < e || Math.Abs(p.Y - r.Bottom) < e;
            return inside && onEdge;
        }

        // a link between two nodes ends on their boundaries, drawn by its path, arrowhead and label
        [Fact]
        public void LinkEndsOnNodeBoundariesWithArrowheadAndLabel()
        {
            var diagram = new Diagram();
            var a = MakeNode(diagram, 0, 0);
            var b = MakeNode(diagram, 200, 100);
            var arrow = new Shape { ToArrow = "Standard" };
            var label = new TextBlock { Text = "label" };
            var link = MakeLink(diagram, a, b, arrow, label);
            diagram.DoUpdate(true);

            var pts = link.Points.ToList();
            Assert.True(link.ValidRoute);
            Assert.True(OnBoundary(a.ActualBounds, pts.First()));
            Assert.True(OnBoundary(b.ActualBounds, pts.Last()));
            // the straight line between the centers (20,20) and (220,120) leaves a at its right side
            Assert.Equal(40, pts.First().X, 6);
            Assert.Equal(30, pts.First().Y, 6);

            // the path shape draws the route, the arrowhead is a closed triangle at the end
            var path = (Shape)link.Elements.First();
            Assert.Equal(pts.Count, path._Path.Count);
            Assert.True(arrow._PathClosed);
            Assert.Equal(3, arrow._Path.Count);
            Assert.True(arrow.GetDocumentBounds().Contains(pts.Last()));
            // the label is centered on the middle of the route
            var lb = label.GetDocumentBounds();
            Assert.Equal(120, lb.X + lb.Width / 2, 6);
            Assert.Equal(70, lb.Y + lb.Height / 2, 6);
            Assert.True(link.ActualBounds.Contains(pts.First()) && link.ActualBounds.Contains(pts.Last()));
            // an unknown arrowhead name is refused
            arrow.ToArrow = "Bogus";
            Assert.Equal("Standard", arrow.ToArrow);
        }

        // a link's port ids pick the elements it connects; FindLinksConnected(pid) finds it by them
        [Fact]
        public void PortIdsChooseTheConnectedElements()
        {
            var diagram = new Diagram();
            var a = new Node();
            var input = new Shape { Width = 40, Height = 40, StrokeWidth = 0, PortId = "in", Position = new Point(0, 0) };
            var output = new Shape { Width = 20, Height = 20, StrokeWidth = 0, PortId = "out", Position = new Point(60, 10) };
            a.Add(input, output);
            a.Position = new Point(0, 0);
            diagram.Add(a);
            var b = MakeNode(diagram, 200, 0);
            var link = MakeLink(diagram, a, b);
            link.FromPortId = "out";
            diagram.DoUpdate(true);

            Assert.Same(output, link.FromPort);
            Assert.Same(b, link.ToPort);
            Assert.Equal(new Point(80, 20), link.Points.First());
            Assert.Contains(link, a.FindLinksConnected("out"));
            Assert.Empty(a.FindLinksConnected("in"));
            Assert.Same(a, a.Port);
            // the node as its own main port counts only the links at that port
            Assert.DoesNotContain(link, a.FindLinksConnected(a.Port.PortId));
        }

        // moving a node reroutes its links to the node's new place
        [Fact]
        public void MovingNodeReroutesLink()
        {
            var diagram = new Diagram();
            var a = MakeNode(diagram, 0, 0);
            var b = MakeNode(diagram, 200, 0);
            var link = MakeLink(diagram, a, b);
            diagram.DoUpdate(true);
            Assert.Equal(new Point(200, 20), link.Points.Last());

            b.Position = new Point(0, 200);
            diagram.DoUpdate(true);
            Assert.True(link.ValidRoute);
            Assert.Equal(new Point(20, 40), link.Points.First());
            Assert.Equal(new Point(20, 200), link.Points.Last());
            Assert.True(link.ActualBounds.Contains(new Point(20, 120)));
        }

        // several links between the same two nodes, either way, form a bundle of separate routes
        [Fact]
        public void BundledLinksGetDifferentRoutes()
        {
            var diagram = new Diagram();
            var a = MakeNode(diagram, 0, 0);
            var b = MakeNode(diagram, 200, 0);
            var l1 = MakeLink(diagram, a, b);
            var l2 = MakeLink(diagram, b, a);
            diagram.DoUpdate(true);
            Assert.Same(l1._Bundle, l2._Bundle);

            // each curves through a point 8 to one side of the middle of the straight line y = 20
            var p1 = l1.Points.ToList();
            var p2 = l2.Points.ToList();
            Assert.Equal(9, p1.Count);
            Assert.Equal(9, p2.Count);
            Assert.Equal(new Point(120, 12), p1[4]);
            Assert.Equal(new Point(120, 28), p2[4]);

            // removing one link leaves the other straight
            diagram.Remove(l2);
            diagram.DoUpdate(true);
            Assert.Null(l1._Bundle);
            Assert.Equal(2, l1.Points.Count());
            Assert.DoesNotContain(l2, a.LinksConnected);
        }

        // links meeting a side spot are spread along that side, evenly or packed
        [Fact]
        public void SideSpotLinksAreSpread()
        {
            var diagram = new Diagram();
            var target = MakeNode(diagram, 200, 0, 40, 120);
            target.Port.ToSpot = Spot.LeftSide;
            var links = new List<Link>();
            for (int i = 0; i < 3; i++) links.Add(MakeLink(diagram, MakeNode(diagram, 0, i * 60 - 30), target));
            diagram.DoUpdate(true);

            // Evenly: at 1/4, 2/4 and 3/4 of the left side, in the order of the other ends
            var ends = links.Select(l => l.Points.Last()).ToList();
            Assert.All(ends, p => Assert.Equal(200, p.X, 6));
            Assert.Equal(new[] { 30.0, 60.0, 90.0 }, ends.Select(p => Math.Round(p.Y, 6)));
            // each link arrives along an end segment perpendicular to the side
            Assert.All(links, l => Assert.Equal(l.Points.Last().Y, l.Points.ElementAt(l.Points.Count() - 2).Y, 6));

            // Packed: side by side around the middle, each as wide as its stroke
            target.PortSpreading = PortSpreading.Packed;
            diagram.DoUpdate(true);
            Assert.Equal(new[] { 59.0, 60.0, 61.0 }, links.Select(l => Math.Round(l.Points.Last().Y, 6)));
        }

        // orthogonal routes have only horizontal and vertical segments, and they end on the ports
        [Fact]
        public void OrthogonalRoutesHaveRightAngles()
        {
            var diagram = new Diagram();
            var a = MakeNode(diagram, 0, 0);
            var b = MakeNode(diagram, 200, 100);
            var c = MakeNode(diagram, 20, 200);
            var l1 = MakeLink(diagram, a, b);
            var l2 = MakeLink(diagram, a, c);
            l1.Orthogonal = true;
            l2.Orthogonal = true;
            b.Port.ToSpot = Spot.Top;
            diagram.DoUpdate(true);

            foreach (var link in new[] { l1, l2 })
            {
                var pts = link.Points.ToList();
                Assert.True(pts.Count >= 3);
                for (int i = 0; i + 1 < pts.Count; i++)
                {
                    Assert.True(pts[i].X == pts[i + 1].X || pts[i].Y == pts[i + 1].Y, link + " segment " + i);
                }
            }
            // a leaves at its right side; b is entered at its fixed Top spot from above
            Assert.Equal(new Point(40, 20), l1.Points.First());
            Assert.Equal(new Point(220, 100), l1.Points.Last());
            Assert.Equal(new Point(220, 90), l1.Points.ElementAt(l1.Points.Count() - 2));
            // c lies below a: that link leaves a at its bottom
            Assert.Equal(new Point(20, 40), l2.Points.First());
        }
    }
}
