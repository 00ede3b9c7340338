using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Panel = Northwoods.Go.Panel;
using Northwoods.Go;
using Northwoods.Go.Models;
using Northwoods.Go.WinForms;

namespace Example
{
    // The library's start: a diagram, a palette to drag parts from, and an overview of the diagram.
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            var form = new Form { Text = "Diagram example", Width = 1000, Height = 700 };
            var diagramControl = new DiagramControl { Dock = DockStyle.Fill };
            var side = new System.Windows.Forms.Panel { Dock = DockStyle.Left, Width = 220 };
            var paletteControl = new PaletteControl { Dock = DockStyle.Fill };
            var overviewControl = new OverviewControl { Dock = DockStyle.Bottom, Height = 180 };
            side.Controls.Add(paletteControl);
            side.Controls.Add(overviewControl);
            form.Controls.Add(diagramControl);
            form.Controls.Add(side);

            var diagram = diagramControl.Diagram;
            var alpha = MakeNode("Alpha", "lightblue", new Point(60, 60));
            var beta = MakeNode("Beta", "lightgreen", new Point(320, 60));
            var gamma = MakeTableNode(new Point(60, 260));
            var data = new Dictionary<string, object> { ["text"] = "Bound to data", ["color"] = "gold" };
            var delta = MakeNode("", "white", new Point(320, 260));
            var deltaShape = (Shape)delta.FindElement("SHAPE");
            deltaShape.Bind("Fill", "color", v => new Brush((string)v));
            ((TextBlock)delta.FindElement("TEXT")).Bind("Text", "text", (SimpleConversion)null, (SimpleConversion)(v => v));
            delta.Data = data;
            foreach (var n in new[] { alpha, beta, gamma, delta }) diagram.Add(n);

            var picture = new Node("Spot") { Location = new Point(560, 80) };
            picture.Add(new Picture("logo.svg") { Width = 48, Height = 48 });
            diagram.Add(picture);

            diagram.Add(MakeLink(alpha, beta, false, "Standard", "next"));
            diagram.Add(MakeLink(alpha, gamma, true, "None", null));
            diagram.Add(MakeLink(beta, delta, false, "None", null));
            diagram.Add(MakeLink(beta, delta, false, "None", null));

            var group = new Group("Spot");
            group.Add(
                new Placeholder { Padding = new Margin(10) },
                new Shape { Fill = new Brush("rgba(128,128,128,0.15)"), Stroke = new Brush("gray"), Stretch = Stretch.Fill });
            diagram.Add(group);
            var member1 = MakeNode("Member 1", "pink", new Point(600, 260));
            var member2 = MakeNode("Member 2", "orange", new Point(600, 340));
            diagram.Add(member1);
            diagram.Add(member2);
            member1.ContainingGroup = group;
            member2.ContainingGroup = group;

            var palette = paletteControl.Diagram;
            palette.Add(MakeNode("Red", "tomato", new Point(double.NaN, double.NaN)));
            palette.Add(MakeNode("Blue", "skyblue", new Point(double.NaN, double.NaN)));

            ((Overview)overviewControl.Diagram).Observed = diagram;
            Application.Run(form);
        }

        // A node whose text sits on a rounded rectangle; its text can be edited in place.
        private static Node MakeNode(string text, string color, Point location)
        {
            var node = new Node("Spot") { Location = location };
            node.Add(
                new Shape("RoundedRectangle") { Name = "SHAPE", Fill = new Brush(color), Width = 120, Height = 50 },
                new TextBlock(text) { Name = "TEXT", Editable = true, IsMultiline = false, Margin = new Margin(6) });
            return node;
        }

        // A node that holds a small table with a header row.
        private static Node MakeTableNode(Point location)
        {
            var node = new Node("Spot") { Location = location };
            var table = new Panel("Table") { Background = new Brush("white") };
            table.Add(
                new TextBlock("Table") { Row = 0, Column = 0, ColumnSpan = 2, Margin = new Margin(4) },
                new TextBlock("left") { Row = 1, Column = 0, Margin = new Margin(4) },
                new TextBlock("right") { Row = 1, Column = 1, Margin = new Margin(4) });
            node.Add(new Shape { Fill = new Brush("lavender") }, table);
            return node;
        }

        private static Link MakeLink(Node from, Node to, bool orthogonal, string arrow, string label)
        {
            var link = new Link { FromNode = from, ToNode = to, Orthogonal = orthogonal };
            link.Add(new Shape { Stroke = new Brush("black") });
            if (arrow != "None") link.Add(new Shape { ToArrow = arrow, Fill = new Brush("black") });
            if (label != null) link.Add(new TextBlock(label) { SegmentFraction = 0.5, Background = new Brush("white") });
            return link;
        }
    }
}
