namespace Northwoods.Go
{
    public partial class CommandHandler
    {
        #region keyboard commands

        // View pixels scrolled by an arrow key.
        private const double LineScrollStep = 16;

        /// <summary>Gets the diagram whose commands this handler runs.</summary>
        public Diagram Diagram { get; internal set; }

        /// <summary>
        /// Runs the command of the diagram's last key: DELETE or BACKSPACE delete the selection, the arrows
        /// scroll a line, PAGEDOWN and PAGEUP scroll a page, Control with "+", "-" or "0" zooms in, out or back
        /// to 1, and ESCAPE cancels the current tool.
        /// </summary>
        public virtual void DoKeyDown()
        {
            var diagram = Diagram;
            if (diagram == null) return;
            var e = diagram.LastInput;
            var vb = diagram.ViewportBounds;
            var line = LineScrollStep / diagram.Scale;
            switch (e.Key)
            {
                case "DELETE":
                case "BACKSPACE":
                    DeleteSelection();
                    break;
                case "ARROWUP": ScrollBy(0, -line); break;
                case "ARROWDOWN": ScrollBy(0, line); break;
                case "ARROWLEFT": ScrollBy(-line, 0); break;
                case "ARROWRIGHT": ScrollBy(line, 0); break;
                case "PAGEUP": ScrollBy(0, -vb.Height); break;
                case "PAGEDOWN": ScrollBy(0, vb.Height); break;
                case "+":
                    if (e.Control) diagram.ZoomAround(diagram.Scale * Diagram.ZoomFactor, vb.Center);
                    break;
                case "-":
                    if (e.Control) diagram.ZoomAround(diagram.Scale / Diagram.ZoomFactor, vb.Center);
                    break;
                case "0":
                    if (e.Control) diagram.ZoomAround(1, vb.Center);
                    break;
                case "ESCAPE":
                    diagram.CurrentTool.DoCancel();
                    break;
            }
        }

        private void ScrollBy(double dx, double dy)
        {
            var diagram = Diagram;
            if (!diagram.AllowHorizontalScroll) dx = 0;
            if (!diagram.AllowVerticalScroll) dy = 0;
            if (dx == 0 && dy == 0) return;
            var pos = diagram.Position;
            diagram.Position = new Point(pos.X + dx, pos.Y + dy);
        }

        /// <summary>
        /// Removes the selected parts, unless the diagram is read-only or a SelectionDeleting listener cancels;
        /// raises SelectionDeleted afterwards.
        /// </summary>
        public void DeleteSelection()
        {
            var diagram = Diagram;
            if (diagram.IsReadOnly) return;
            var parts = diagram.Selection.Where(p => !(p is Adornment)).ToList();
            if (parts.Count == 0) return;
            if (diagram.RaiseDiagramEvent(DiagramEventName.SelectionDeleting, parts).Cancel) return;
            foreach (var part in parts)
            {
                // a group's removal may already have taken its selected members
                if (part.Diagram == diagram) diagram.Remove(part);
            }
            diagram.RaiseDiagramEvent(DiagramEventName.SelectionDeleted, parts);
        }

        #endregion
    }
}
