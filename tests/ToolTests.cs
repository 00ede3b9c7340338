/*
 * Drives diagram tools through WinForms input handlers. Small subclasses expose the protected
 * mouse, key and drag handlers of DiagramControl and PaletteControl, and helpers turn document
 * points into whole view pixels, so a test can press, move and release where a part is drawn. The
 * tests cover dragging with grid snapping and group members, Escape cancelling a drag, drag-out
 * from a palette onto another control, text editing with validation, the Delete and Backspace
 * keys, clicks and hover. Many of them also check that the current tool returns to the ToolManager
 * afterwards.
 */
using System.Linq;
using System.Windows.Forms;
using Northwoods.Go.Tools;
using Northwoods.Go.WinForms;
using Xunit;

namespace Northwoods.Go.Tests
{
    public class ToolTests
    {
        // Reaches the control's protected input handlers, as WinForms calls them.
        internal class TestControl : DiagramControl
        {
            /// <summary>
            /// Each wrapper builds MouseEventArgs from a view point and passes it to the handler
            /// WinForms would call; Move reports no button pressed, and DoubleClick reports two
            /// clicks.
            /// </summary>
            public void Down(Point v, int clicks = 1, MouseButtons b = MouseButtons.Left) => OnMouseDown(Args(v, clicks, b));
            public void Move(Point v) => OnMouseMove(Args(v, 0, MouseButtons.None));
            public void Up(Point v, int clicks = 1, MouseButtons b = MouseButtons.Left) => OnMouseUp(Args(v, clicks, b));
            public void DoubleClick(Point v) => OnMouseDoubleClick(Args(v, 2, MouseButtons.Left));
            /// <summary>
            /// Key raises only a KeyDown, never a matching KeyUp.
            /// </summary>
            public void Key(Keys k) => OnKeyDown(new KeyEventArgs(k));
            public void DragEnter(DragEventArgs e) => OnDragEnter(e);
            public void DragOver(DragEventArgs e) => OnDragOver(e);
            public void DragDrop(DragEventArgs e) => OnDragDrop(e);
        }

        /// <summary>
        /// The palette needs only press and move, because the drop itself is delivered to the
        /// target control.
        /// </summary>
        internal class TestPalette : PaletteControl
        {
            public void Down(Point v) => OnMouseDown(Args(v, 1, MouseButtons.Left));
            public void Move(Point v) => OnMouseMove(Args(v, 0, MouseButtons.None));
        }

        /// <summary>
        /// The point is truncated to integer pixels and the wheel delta is 0.
        /// </summary>
        private static MouseEventArgs Args(Point v, int clicks, MouseButtons b) => new MouseEventArgs(b, clicks, (int)v.X, (int)v.Y, 0);

        /// <summary>
        /// A Spot panel node with a 40x40 red shape and an optional extra element, such as an
        /// editable TextBlock, placed by setting Location.
        /// </summary>
        private static Node MakeNode(double x, double y, GraphObject extra = null)
        {
            var node = new Node("Spot");
            node.Add(new Shape { Width = 40, Height = 40, Fill = new Brush("red") });
            if (extra != null) node.Add(extra);
            node.Location = new Point(x, y);
            return node;
        }

        private static TestControl MakeControl(params Part[] parts)
        {
            // DoUpdate(true) after adding the parts gives them real bounds before the first
            // gesture is sent.
            var ctl = new TestControl { Size = new System.Drawing.Size(300, 300) };
            foreach (var p in parts) ctl.Diagram.Add(p);
            ctl.Diagram.DoUpdate(true);
            return ctl;
        }

        // The whole-pixel view point of a document point.
        private static Point View(Diagram d, Point doc)
        {
            var v = d.TransformDocToView(doc);
            // Rounding here keeps the later truncation in Args from shifting a fractional view
            // point by a pixel.
            return new Point(Math.Round(v.X), Math.Round(v.Y));
        }

        // Press, move and release through the control; returns the document distance the mouse went.
        private static Point Drag(TestControl ctl, Point from, double dx, double dy)
        {
            var d = ctl.Diagram;
            var a = View(d, from);
            // dx and dy are view pixels, added after the start point has been rounded.
            var b = new Point(a.X + dx, a.Y + dy);
            ctl.Down(a);
            ctl.Move(b);
            ctl.Up(b);
            // The returned delta converts both pixels back through TransformMousePoint, so it
            // matches the distance the tool saw rather than the raw pixel offsets.
            var pa = d.TransformMousePoint(a);
            var pb = d.TransformMousePoint(b);
            return new Point(pb.X - pa.X, pb.Y - pa.Y);
        }

        [Fact]
        public void DragThroughControlMovesNodeByMouseDeltaAndSnapsToGrid()
        {
            var node = MakeNode(50, 50);
            using var ctl = MakeControl(node);
            var start = node.Location;
            // The node moves by exactly the mouse's document delta, ends selected, and control
            // returns to the ToolManager.
            var delta = Drag(ctl, node.GetDocumentPoint(Spot.Center), 23, 17);
            Assert.Equal(new Point(start.X + delta.X, start.Y + delta.Y), node.Location);
            Assert.True(node.IsSelected);
            Assert.Same(ctl.Diagram.ToolManager, ctl.Diagram.CurrentTool);

            // a NaN cell size snaps to the default 10x10 grid
            ctl.Diagram.ToolManager.DraggingTool.DragOptions.IsGridSnapEnabled = true;
            start = node.Location;
            delta = Drag(ctl, node.GetDocumentPoint(Spot.Center), 14, 1);
            // The expected location rounds each raw coordinate to the nearest multiple of 10, so a
            // raw x of 87 becomes 90 and a raw y of 68 becomes 70.
            Assert.Equal(new Point(Math.Round((start.X + delta.X) / 10) * 10, Math.Round((start.Y + delta.Y) / 10) * 10), node.Location);
        }

        [Fact]
        public void SelectionMovedListenerHearsOneDragAndNoneOnceRemoved()
        {
            var node = MakeNode(50, 50);
            using var ctl = MakeControl(node);
            var d = ctl.Diagram;
            var heard = 0;
            object subject = null;
            // The delegate is kept in a variable so RemoveDiagramListener receives the same
            // instance that was added.
            Action<DiagramEvent> listener = e => { heard++; subject = e.Subject; };
            d.AddDiagramListener(DiagramEventName.SelectionMoved, listener);
            Drag(ctl, node.GetDocumentPoint(Spot.Center), 30, 0);
            Assert.Equal(1, heard);
            // The event's subject is the collection of moved parts.
            Assert.Contains(node, (System.Collections.Generic.IEnumerable<Part>)subject);
            d.RemoveDiagramListener(DiagramEventName.SelectionMoved, listener);
            Drag(ctl, node.GetDocumentPoint(Spot.Center), 30, 0);
            Assert.Equal(1, heard);
        }

        [Fact]
        public void EscapeDuringDragPutsPartsBack()
        {
            var node = MakeNode(50, 50);
            var other = MakeNode(150, 50);
            using var ctl = MakeControl(node, other);
            var d = ctl.Diagram;
            // grabbing one of two selected parts moves both
            d.Select(node);
            // other joins the selection after Select(node), so both are selected when the drag
            // starts.
            other.IsSelected = true;
            var a = View(d, node.GetDocumentPoint(Spot.Center));
            ctl.Down(a);
            // Only press and move are sent, so the drag is still under way when Escape cancels it
            // and puts both parts back.
            ctl.Move(new Point(a.X + 40, a.Y + 25));
            Assert.NotEqual(new Point(150, 50), other.Location);
            ctl.Key(Keys.Escape);
            Assert.Equal(new Point(50, 50), node.Location);
            Assert.Equal(new Point(150, 50), other.Location);
            Assert.Same(d.ToolManager, d.CurrentTool);
        }

        [Fact]
        public void DraggedGroupCarriesItsMembersUnlessDragsMembersIsOff()
        {
            var member = MakeNode(100, 100);
            var group = new Group("Spot");
            // The gray shape fills the group around the padded placeholder, so a point 4 inside
            // the group's corner lies in the padding and grabs the group, not the member.
            group.Add(new Placeholder { Padding = new Margin(10) }, new Shape { Fill = new Brush("gray"), Stretch = Stretch.Fill });
            using var ctl = MakeControl(group, member);
            // Membership is set after the control's first update, so another DoUpdate is needed
            // before the group's bounds are read.
            member.ContainingGroup = group;
            ctl.Diagram.DoUpdate(true);
            var corner = new Point(group.ActualBounds.X + 4, group.ActualBounds.Y + 4);
            var delta = Drag(ctl, corner, 30, 20);
            Assert.Equal(new Point(100 + delta.X, 100 + delta.Y), member.Location);

            // With DragsMembers off the same corner drag moves the group alone, and the member
            // keeps the location recorded beforehand.
            ctl.Diagram.ToolManager.DraggingTool.DragOptions.DragsMembers = false;
            var before = member.Location;
            ctl.Diagram.DoUpdate(true);
            Drag(ctl, new Point(group.ActualBounds.X + 4, group.ActualBounds.Y + 4), 30, 20);
            Assert.Equal(before, member.Location);
        }

        [Fact]
        public void DropFromPaletteAddsCopyToTargetDiagram()
        {
            var source = MakeNode(10, 10);
            using var pal = new TestPalette { Size = new System.Drawing.Size(200, 200) };
            pal.Diagram.Add(source);
            pal.Diagram.DoUpdate(true);
            using var ctl = MakeControl();
            var dropped = 0;
            ctl.Diagram.AddDiagramListener(DiagramEventName.ExternalObjectsDropped, e => dropped++);

            // press and move on the palette's node; the palette has no window, so no platform drag loop runs
            var a = View(pal.Diagram, source.GetDocumentPoint(Spot.Center));
            pal.Down(a);
            pal.Move(new Point(a.X + 10, a.Y + 10));
            // A 10-pixel move starts a drag-out, while the palette's own node stays at (10, 10).
            Assert.True(pal.Diagram.ToolManager.DraggingTool.IsDragOutStarted);
            Assert.Equal(new Point(10, 10), source.Location);

            // WinForms drag events carry screen coordinates, so client point (100, 120) is
            // converted; key state 1 is given and Copy or Move are allowed.
            var screen = ctl.PointToScreen(new System.Drawing.Point(100, 120));
            var args = new DragEventArgs(new DataObject(), 1, screen.X, screen.Y, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
            ctl.DragEnter(args);
            ctl.DragOver(args);
            // DragOver picks Copy from the allowed Copy and Move.
            Assert.Equal(DragDropEffects.Copy, args.Effect);
            ctl.DragDrop(args);

            // The drop adds one new node at the document point under (100, 120) and raises
            // ExternalObjectsDropped once, while the palette keeps its node and both the drag-out
            // flag and the static current diagram are cleared.
            var copy = Assert.Single(ctl.Diagram.Nodes);
            Assert.NotSame(source, copy);
            Assert.Equal(ctl.Diagram.TransformMousePoint(new Point(100, 120)), copy.Location);
            Assert.Equal(1, dropped);
            Assert.Single(pal.Diagram.Nodes);
            Assert.False(pal.Diagram.ToolManager.DraggingTool.IsDragOutStarted);
            Assert.Null(DraggingTool._CurrentDiagram);
        }

        [Fact]
        public void DoubleClickEditsTextAndAcceptChangesIt()
        {
            var text = new TextBlock { Text = "old", Editable = true };
            var node = MakeNode(50, 50, text);
            using var ctl = MakeControl(node);
            var d = ctl.Diagram;
            var edited = 0;
            d.AddDiagramListener(DiagramEventName.TextEdited, e => edited++);
            var mouseDoubleClicks = 0;
            ctl.MouseDoubleClick += (s, e) => mouseDoubleClicks++;
            var p = View(d, text.GetDocumentPoint(Spot.Center));
            // A full click, a second press with a count of 2, then the double-click handler follow
            // the WinForms order for a double click; no final MouseUp is sent.
            ctl.Down(p);
            ctl.Up(p);
            ctl.Down(p, 2);
            ctl.DoubleClick(p);
            // Only the explicit DoubleClick call reaches MouseDoubleClick, so exactly one is
            // counted.
            Assert.Equal(1, mouseDoubleClicks);
            var tool = d.ToolManager.TextEditingTool;
            Assert.Same(tool, d.CurrentTool);
            Assert.Same(text, tool.TextBlock);
            Assert.Equal("old", tool.Editor.Text);

            tool.Editor.Text = "new";
            // Accepting with Enter writes the editor text into the block, raises TextEdited once,
            // returns to the ToolManager and removes the editor from the control's children.
            tool.AcceptText(TextEditingAccept.Enter);
            Assert.Equal("new", text.Text);
            Assert.Equal(1, edited);
            Assert.Same(d.ToolManager, d.CurrentTool);
            Assert.DoesNotContain(tool.Editor, ctl.Controls.Cast<Control>());
        }

        [Fact]
        public void RefusedTextKeepsEditorOpenInvalidAndEscapeCancels()
        {
            var text = new TextBlock { Text = "old", Editable = true };
            using var ctl = MakeControl(MakeNode(50, 50, text));
            var d = ctl.Diagram;
            var tool = d.ToolManager.TextEditingTool;
            // Any text longer than 3 characters is refused.
            tool.TextValidation = (tb, oldText, newText) => newText.Length <= 3;
            // The tool is started directly by giving it the block and making it current, without a
            // double click.
            tool.TextBlock = text;
            d.CurrentTool = tool;
            tool.Editor.Text = "too long";
            tool.AcceptText(TextEditingAccept.Tab);
            // A refused text leaves the tool current in the Invalid state, with the editor tinted
            // LightCoral and the block keeping its old text.
            Assert.Equal(TextEditingState.Invalid, tool.State);
            Assert.Equal("old", text.Text);
            Assert.Equal(System.Drawing.Color.LightCoral, tool.Editor.BackColor);
            Assert.Same(tool, d.CurrentTool);

            // Escape then cancels, keeping the old text and returning to the ToolManager.
            ctl.Key(Keys.Escape);
            Assert.Equal("old", text.Text);
            Assert.Same(d.ToolManager, d.CurrentTool);
        }

        [Fact]
        public void DeleteKeyRemovesSelectedPart()
        {
            var node = MakeNode(50, 50);
            var keep = MakeNode(150, 50);
            using var ctl = MakeControl(node, keep);
            var d = ctl.Diagram;
            var events = "";
            // Appending to one string records the order: SelectionDeleting must come before
            // SelectionDeleted.
            d.AddDiagramListener(DiagramEventName.SelectionDeleting, e => events += "ing ");
            d.AddDiagramListener(DiagramEventName.SelectionDeleted, e => events += "ed");
            d.Select(node);
            ctl.Key(Keys.Delete);
            Assert.Equal(new[] { keep }, d.Nodes.ToArray());
            Assert.Equal("ing ed", events);
        }

        [Fact]
        public void DeleteIsRefusedWhenCancelledOrReadOnly()
        {
            var node = MakeNode(50, 50);
            using var ctl = MakeControl(node);
            var d = ctl.Diagram;
            // Setting Cancel in SelectionDeleting stops the delete, here started with Backspace.
            d.AddDiagramListener(DiagramEventName.SelectionDeleting, e => e.Cancel = true);
            d.Select(node);
            ctl.Key(Keys.Back);
            Assert.Single(d.Nodes);

            var item = MakeNode(10, 10);
            // This palette has no input wrapper, so the key is placed in LastInput and DoKeyDown
            // is called directly; the palette still keeps its node.
            using var pal = new PaletteControl();
            pal.Diagram.Add(item);
            pal.Diagram.Select(item);
            pal.Diagram.LastInput.Key = "DELETE";
            pal.Diagram.DoKeyDown();
            Assert.Single(pal.Diagram.Nodes);
        }

        [Fact]
        public void ClickCallsNodeClickHandlerOnceAndBackgroundClickDeselects()
        {
            var node = MakeNode(50, 50);
            using var ctl = MakeControl(node);
            var d = ctl.Diagram;
            var calls = 0;
            GraphObject got = null;
            // Records how often Click runs and which object it receives, which here is the node
            // itself.
            node.Click = (e, obj) => { calls++; got = obj; };
            var background = 0;
            d.AddDiagramListener(DiagramEventName.BackgroundSingleClicked, e => background++);

            var p = View(d, node.GetDocumentPoint(Spot.Center));
            ctl.Down(p);
            ctl.Up(p);
            Assert.Equal(1, calls);
            Assert.Same(node, got);
            Assert.True(node.IsSelected);

            // Clicking empty space at document (250, 250) deselects the node, raises
            // BackgroundSingleClicked once and does not call Click again.
            var q = View(d, new Point(250, 250));
            ctl.Down(q);
            ctl.Up(q);
            Assert.False(node.IsSelected);
            Assert.Equal(1, background);
            Assert.Equal(1, calls);
        }

        [Fact]
        public void HoverCallsEnterAndLeaveAndShowsTheElementCursor()
        {
            var node = MakeNode(50, 50);
            using var ctl = MakeControl(node);
            var d = ctl.Diagram;
            var log = "";
            node.MouseEnter = (e, obj, prev) => log += "enter ";
            node.MouseLeave = (e, obj, next) => log += "leave";
            // The cursor name "pointer" shows on the control as the WinForms hand cursor.
            node.Cursor = "pointer";

            // A buttonless move over the node calls MouseEnter; moving to empty space calls
            // MouseLeave and restores the default cursor.
            ctl.Move(View(d, node.GetDocumentPoint(Spot.Center)));
            Assert.Equal("enter ", log);
            Assert.Equal("pointer", d.CurrentCursor);
            Assert.Equal(Cursors.Hand, ctl.Cursor);
            ctl.Move(View(d, new Point(250, 250)));
            Assert.Equal("enter leave", log);
            Assert.Equal(Cursors.Default, ctl.Cursor);
        }
    }
}
