/*
 * Tests group membership, collapse and expand, cascading removal, ungroup permission and the
 * initial layout of unplaced nodes. Each test builds its parts with two helpers, adds them to a
 * diagram and calls DoUpdate(true) before it reads bounds or visibility. Groups carry a
 * Placeholder padded by 10, so placeholder bounds are expected 10 outside their members. Diagram
 * listeners collect event names or counts so that both firing and order can be checked.
 */
using System.Collections.Generic;
using System.Linq;
using Northwoods.Go.WinForms;
using Xunit;

namespace Northwoods.Go.Tests
{
    public class GroupTests
    {
        /// <summary>
        /// Builds a node with one 40x30 shape; a NaN x leaves Location unset and y is then ignored,
        /// so the layout test can make nodes the layout must place.
        /// </summary>
        private static Node MakeNode(double x, double y)
        {
            var node = new Node();
            node.Add(new Shape { Fill = new Brush("lightblue"), Width = 40, Height = 30 });
            if (!double.IsNaN(x)) node.Location = new Point(x, y);
            return node;
        }

        /// <summary>
        /// The padded Placeholder is the group's only element, so its document bounds should be the
        /// members' union grown by 10 on each side.
        /// </summary>
        private static Group MakeGroup()
        {
            return new Group().Add(new Placeholder { Padding = new Margin(10), Background = new Brush("lightgray") });
        }

        /// <summary>
        /// Passes o's coordinates first and r's second to Rect.Contains, so Inside(ph,
        /// a.ActualBounds) asks whether a's bounds lie within ph.
        /// </summary>
        private static bool Inside(Rect o, Rect r) => Rect.Contains(o.X, o.Y, o.Width, o.Height, r.X, r.Y, r.Width, r.Height);

        // a group's placeholder sizes around its members; collapse hides them and expand shows them
        [Fact]
        public void PlaceholderContainsMembersAndCollapseExpandHidesShows()
        {
            using var control = new DiagramControl();
            var diagram = control.Diagram;
            var group = MakeGroup();
            var a = MakeNode(0, 0);
            var b = MakeNode(100, 60);
            diagram.Add(group);
            diagram.Add(a);
            diagram.Add(b);
            // Returns true here because no MemberValidation refuses either node.
            Assert.True(group.AddMembers(new Part[] { a, b }, true));
            diagram.DoUpdate(true);

            Rect ph = group.Placeholder.GetDocumentBounds();
            Assert.True(Inside(ph, a.ActualBounds) && Inside(ph, b.ActualBounds));
            // Padding of 10 puts the left edge 10 before a and the right edge 10 past b; the
            // trailing 3 is the decimal precision of the comparison.
            Assert.Equal(a.ActualBounds.X - 10, ph.X, 3);
            Assert.Equal(b.ActualBounds.Right + 10, ph.Right, 3);

            var events = new List<DiagramEventName>();
            // Both listeners append to one list, so the final check proves each event fired once
            // and collapse came before expand.
            diagram.AddDiagramListener(DiagramEventName.SubGraphCollapsed, e => events.Add(e.Name));
            diagram.AddDiagramListener(DiagramEventName.SubGraphExpanded, e => events.Add(e.Name));
            // Collapsing through the property and expanding through ExpandSubGraph both drive
            // member visibility, while the group stays visible.
            group.IsSubGraphExpanded = false;
            diagram.DoUpdate(true);
            Assert.False(a.IsVisible());
            Assert.False(b.IsVisible());
            Assert.True(group.IsVisible());

            group.ExpandSubGraph();
            diagram.DoUpdate(true);
            Assert.True(a.IsVisible() && b.IsVisible());
            Assert.True(group.IsSubGraphExpanded);
            Assert.Equal(new[] { DiagramEventName.SubGraphCollapsed, DiagramEventName.SubGraphExpanded }, events.ToArray());

            // moving the group moves its members
            group.Move(group.Position.Offset(50, 0));
            diagram.DoUpdate(true);
            // b was placed at x 100, so offsetting the group's position by 50 carries b to 150,
            // and the placeholder still ends 10 past it.
            Assert.Equal(150, b.Location.X, 3);
            Assert.Equal(b.ActualBounds.Right + 10, group.Placeholder.GetDocumentBounds().Right, 3);
        }

        [Fact]
        public void MemberValidationRefusesPart()
        {
            var diagram = new Diagram();
            var group = MakeGroup();
            var a = MakeNode(0, 0);
            var b = MakeNode(100, 0);
            diagram.Add(group);
            diagram.Add(a);
            diagram.Add(b);
            var added = new List<Part>();
            group.MemberAdded = (g, p, isAdded) => { if (isAdded) added.Add(p); };
            group.MemberValidation = (g, p) => p != b;

            // A set with one refused part makes CanAddMembers false, yet AddMembers still adds the
            // accepted a before returning false, which is why a joins, b does not and added holds
            // only a.
            Assert.False(group.CanAddMembers(new Part[] { a, b }));
            Assert.False(group.AddMembers(new Part[] { a, b }, true));
            Assert.Same(group, a.ContainingGroup);
            Assert.Null(b.ContainingGroup);
            Assert.Equal(new Part[] { a }, added);
            // a group cannot become a member of one of its own members
            var inner = MakeGroup();
            diagram.Add(inner);
            // inner is now a member of group, so group may not become a member of inner.
            inner.ContainingGroup = group;
            Assert.False(diagram.CommandHandler.IsValidMember(inner, group));

            // removing the group removes its members, but not the refused part
            diagram.Remove(group);
            // Removing the group also removes a and the nested inner group, while b, never a
            // member, stays.
            Assert.Null(a.Diagram);
            Assert.Null(inner.Diagram);
            Assert.Same(diagram, b.Diagram);
        }

        [Fact]
        public void LinkToCollapsedMemberEndsOnGroup()
        {
            var diagram = new Diagram();
            // A Table panel puts a title TextBlock in row 0 above the padded placeholder in row 1.
            var group = new Group("Table").Add(new TextBlock { Text = "Group", Row = 0 }, new Placeholder { Row = 1, Padding = new Margin(10) });
            var a = MakeNode(0, 0);
            var outside = MakeNode(300, 0);
            diagram.Add(group);
            diagram.Add(a);
            diagram.Add(outside);
            a.ContainingGroup = group;
            var link = new Link { FromNode = outside, ToNode = a };
            link.Add(new Shape());
            diagram.Add(link);
            diagram.DoUpdate(true);
            // The link counts as external because it reaches member a from outside the group, and
            // a is the only subgraph part.
            Assert.Equal(new Link[] { link }, group.FindExternalLinksConnected());
            Assert.Equal(new Node[] { outside }, group.FindExternalNodesConnected());
            Assert.Equal(new Part[] { a }, group.FindSubGraphParts());

            group.CollapseSubGraph();
            diagram.DoUpdate(true);
            Rect gb = group.ActualBounds;
            // With a hidden by the collapse, the link's last point must lie on the group's edge:
            // inside the bounds grown by 1, but not inside them shrunk by 1.
            Point end = link.Points.Last();
            Assert.True(Rect.Contains(gb.X - 1, gb.Y - 1, gb.Width + 2, gb.Height + 2, end.X, end.Y));
            Assert.False(Rect.Contains(gb.X + 1, gb.Y + 1, gb.Width - 2, gb.Height - 2, end.X, end.Y));
        }

        [Fact]
        public void CanUngroupNeedsUngroupableAndAllowUngroup()
        {
            var diagram = new Diagram();
            var group = MakeGroup();
            diagram.Add(group);
            // CanUngroup needs Ungroupable plus AllowUngroup on both the layer and the diagram;
            // switching off either permission refuses it.
            Assert.False(group.CanUngroup());
            group.Ungroupable = true;
            Assert.True(group.CanUngroup());
            group.Layer.AllowUngroup = false;
            Assert.False(group.CanUngroup());
            group.Layer.AllowUngroup = true;
            diagram.AllowUngroup = false;
            Assert.False(group.CanUngroup());
        }

        [Fact]
        public void LayoutPlacesUnlocatedNodesInARow()
        {
            var diagram = new Diagram();
            var located = MakeNode(0, 0);
            // These three have no location, so the layout must place them, while located stays at
            // the origin.
            var nodes = new[] { MakeNode(double.NaN, 0), MakeNode(double.NaN, 0), MakeNode(double.NaN, 0) };
            diagram.Add(located);
            foreach (var n in nodes) diagram.Add(n);
            var completed = 0;
            diagram.AddDiagramListener(DiagramEventName.InitialLayoutCompleted, e => completed++);
            diagram.DoUpdate(true);

            Assert.True(diagram.IsInitialLayoutCompleted);
            Assert.Equal(1, completed);
            Assert.Equal(new Point(0, 0), located.Location);
            for (int i = 0; i < nodes.Length; i++)
            {
                // Together these checks require a left-to-right row: shared top, no overlap with
                // located, each starting at or past the previous right edge.
                Assert.True(nodes[i].Location.IsReal());
                Assert.False(nodes[i].ActualBounds.Intersects(located.ActualBounds));
                if (i > 0)
                {
                    Assert.Equal(nodes[0].ActualBounds.Y, nodes[i].ActualBounds.Y, 3);
                    Assert.True(nodes[i].ActualBounds.X >= nodes[i - 1].ActualBounds.Right);
                }
            }

            // a node added later is placed when the layout runs again
            var late = MakeNode(double.NaN, 0);
            // A later DoUpdate also places the new node, so placement is not limited to the
            // initial layout.
            diagram.Add(late);
            diagram.DoUpdate(true);
            Assert.True(late.Location.IsReal());
        }
    }
}
