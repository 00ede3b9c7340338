/*
 * Checks data binding between plain data objects and the properties of shapes, text blocks and row
 * definitions. It covers values flowing from data into the visual tree, in-place edits and back
 * conversions writing into the data, a binding added too late, copies of bound parts, and setting
 * properties by name. MakeBoundNode builds the node template the facts share. Collector captures
 * System.Diagnostics.Trace output only while it is registered, and each fact removes it in a
 * finally block. One fact shows a real form so that rendered pixels can be checked.
 */
using System.Collections.Generic;
using Application = System.Windows.Forms.Application;
using Form = System.Windows.Forms.Form;
using Northwoods.Go.Models;
using Northwoods.Go.WinForms;
using Xunit;

namespace Northwoods.Go.Tests
{
    public class BindingTests
    {
        public class Item
        {
            public string Name { get; set; }
            public string Color { get; set; }
        }

        // collects the library's Trace output
        private sealed class Collector : System.Diagnostics.TraceListener
        {
            /// <summary>
            /// Write and WriteLine both append, so a message is caught whichever one is called.
            /// </summary>
            public readonly List<string> Lines = new List<string>();
            public override void Write(string message) { Lines.Add(message); }
            public override void WriteLine(string message) { Lines.Add(message); }
        }

        /// <summary>
        /// Yields null when the brush is null or its paint is not a SolidPaint.
        /// </summary>
        private static string ColorOf(Brush brush) => (brush?.Paint as SolidPaint)?.Color;

        /// <summary>
        /// Fill follows Color one way. Text follows Name two ways because its Binding is given a
        /// back conversion, which the edit test relies on. Each call builds new objects.
        /// </summary>
        private static (Node node, Shape shape, TextBlock text) MakeBoundNode()
        {
            var shape = new Shape("RoundedRectangle") { Width = 80, Height = 40 };
            shape.Bind("Fill", "Color");
            var text = new TextBlock { Editable = true };
            text.Bind(new Binding("Text", "Name", (v, t) => v, (v, d) => v));
            var node = new Node("Spot") { Location = new Point(20, 20) };
            node.Add(shape, text);
            return (node, shape, text);
        }

        [Fact]
        public void BoundNodeShowsDataAndEditWritesBack()
        {
            using var form = new Form { ClientSize = new System.Drawing.Size(320, 220) };
            var control = new DiagramControl { Bounds = new System.Drawing.Rectangle(0, 0, 300, 200) };
            form.Controls.Add(control);
            form.Show();
            var diagram = control.Diagram;
            var (node, shape, text) = MakeBoundNode();
            var item = new Item { Name = "Alpha", Color = "red" };
            node.Data = item;
            diagram.Add(node);
            // The update and the message pump run before the bitmap is drawn, so the added node is
            // painted.
            diagram.DoUpdate(true);
            Application.DoEvents();

            Assert.Equal("Alpha", text.Text);
            Assert.Equal("red", ColorOf(shape.Fill));
            using (var bmp = new System.Drawing.Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(bmp, new System.Drawing.Rectangle(0, 0, control.Width, control.Height));
                // Document point (25,25) lies inside the red fill of the node placed at (20,20).
                // The cast below truncates the view coordinates to pixel indices.
                var v = diagram.TransformDocToView(new Point(25, 25));
                var c = bmp.GetPixel((int)v.X, (int)v.Y);
                Assert.True(c.R > 200 && c.G < 60 && c.B < 60);
            }

            // the text edited in place goes back into the data
            var tool = diagram.ToolManager.TextEditingTool;
            tool.TextBlock = text;
            diagram.CurrentTool = tool;
            tool.Editor.Text = "Beta";
            tool.AcceptText(Northwoods.Go.Tools.TextEditingAccept.Enter);
            Assert.Equal("Beta", text.Text);
            Assert.Equal("Beta", item.Name);
            // one-way bindings write nothing back
            shape.Fill = new Brush("blue");
            Assert.Equal("red", item.Color);
        }

        [Fact]
        public void ConversionsSeeValueTargetAndData()
        {
            var diagram = new DiagramControl().Diagram;
            var shape = new Shape();
            // The data value is a boxed int, so it is unboxed before widening: 21 becomes 42.
            shape.Bind("Width", "size", v => (double)(int)v * 2);
            shape.Bind("Stroke", "size", (v, t) => t is Shape ? "green" : "black");
            var text = new TextBlock();
            // The back conversion also receives the data object: "b" becomes "B" plus the
            // dictionary's 2 entries, giving "B2".
            text.Bind("Text", "name", v => v, (v, d) => ((string)v).ToUpper() + ((IDictionary<string, object>)d).Count);
            var other = new TextBlock();
            other.Bind("Text", "name");
            var node = new Node();
            node.Add(shape, text, other);
            var data = new Dictionary<string, object> { { "size", 21 }, { "name", "a" } };
            node.Data = data;
            diagram.Add(node);

            Assert.Equal(42, shape.Width);
            Assert.Equal("green", ColorOf(shape.Stroke));
            Assert.Equal("a", text.Text);
            text.Text = "b";
            Assert.Equal("B2", data["name"]);
            // the other binding of the same data property follows the written value
            Assert.Equal("B2", other.Text);
        }

        [Fact]
        public void RowDefinitionIsBoundThroughItsPanel()
        {
            var table = new Panel("Table");
            // The bound definition is added straight from the Bind call. Its Height is filled from
            // the node's data, 30, once Data is set.
            table.Add(new RowDefinition { Row = 1 }.Bind("Height", "h"));
            table.Add(new TextBlock("x") { Row = 1 });
            var node = new Node();
            node.Add(table);
            node.Data = new Dictionary<string, object> { { "h", 30 } };
            Assert.Equal(30, table.GetRowDefinition(1).Height);
        }

        [Fact]
        public void BindingOnFrozenPanelIsReportedAndRefused()
        {
            // Data is set before the extra binding below is added. That Bind call is therefore
            // reported as an error on a frozen panel, and the binding never takes effect, as the
            // later data change shows.
            var (node, shape, text) = MakeBoundNode();
            node.Data = new Item { Name = "A", Color = "red" };
            var collector = new Collector();
            System.Diagnostics.Trace.Listeners.Add(collector);
            try
            {
                text.Bind("Stroke", "Color");
            }
            finally
            {
                System.Diagnostics.Trace.Listeners.Remove(collector);
            }
            Assert.Contains(collector.Lines, l => l.Contains("Error") && l.Contains("frozen"));
            node.Data = new Item { Name = "B", Color = "blue" };
            Assert.Equal("B", text.Text);
            Assert.NotEqual("blue", ColorOf(text.Stroke));
        }

        [Fact]
        public void CopiedPartGetsItsOwnData()
        {
            var diagram = new DiagramControl().Diagram;
            var (node, shape, text) = MakeBoundNode();
            var item = new Item { Name = "A", Color = "red" };
            node.Data = item;
            // The copy is given a separate Item, so editing its text leaves the original data's
            // Name as "A".
            var copy = (Node)node.Copy();
            diagram.Add(copy);
            var copyText = (TextBlock)copy.FindInVisualTree(o => o is TextBlock);
            copyText.Text = "C";
            Assert.Equal("C", ((Item)copy.Data).Name);
            Assert.Equal("A", item.Name);
        }

        [Fact]
        public void SetConvertsByNameAndReportsUnknownNames()
        {
            var shape = new Shape();
            // Set returns the shape for chaining. The anonymous object sets each of its properties
            // by name, and the string "red" is converted into a Brush.
            shape.Set("Fill", "red").Set(new { Width = 30, StrokeWidth = 3 });
            Assert.Equal("red", ColorOf(shape.Fill));
            Assert.Equal(30, shape.Width);
            Assert.Equal(3, shape.StrokeWidth);

            var collector = new Collector();
            System.Diagnostics.Trace.Listeners.Add(collector);
            try
            {
                // An unknown name and a string that cannot become a width are both written to
                // Trace instead of throwing.
                shape.Set("NoSuchProperty", 1);
                shape.Set("Width", "abc");
            }
            finally
            {
                System.Diagnostics.Trace.Listeners.Remove(collector);
            }
            Assert.Contains(collector.Lines, l => l.Contains("NoSuchProperty"));
            // a value that cannot be converted is reported and leaves the property unchanged
            Assert.Contains(collector.Lines, l => l.Contains("abc"));
            Assert.Equal(30, shape.Width);

            // Set(T) copies what differs from a new object of the type, Apply runs an action
            var template = new Group { Opacity = 0.5 };
            // Opacity 0.5 differs from a new Group's value, so Set copies it. Apply then runs the
            // lambda and returns the same group.
            var group = new Group().Set(template).Apply(g => g.Name = "G");
            Assert.Equal(0.5, group.Opacity);
            Assert.Equal("G", group.Name);
        }
    }
}
