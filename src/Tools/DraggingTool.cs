using System.Windows.Forms;

namespace Northwoods.Go.Tools
{
    /// <summary>
    /// Moves the selected parts with the pointer, and drags parts out of a read-only diagram (a palette)
    /// into another diagram through the platform's drag-and-drop.
    /// </summary>
    public partial class DraggingTool : Tool
    {
        #region fields

        // The diagram whose tool runs a drag-out, and the part the drag-out began on.
        internal static Diagram _CurrentDiagram;
        internal static Part _Source;

        private DraggingOptions _DragOptions = new DraggingOptions();
        // The part under the mouse-down that started the drag.
        private Part _CurrentPart;
        // The dragged parts with their original locations, groups before their members.
        private List<DraggingNodeInfoPair> _DraggedParts = new List<DraggingNodeInfoPair>();
        private readonly Dictionary<Part, DraggingInfo> _DraggedInfos = new Dictionary<Part, DraggingInfo>();
        // The document point of the mouse-down.
        private Point _StartPoint;
        // The element under the dragged parts, for MouseDragEnter and MouseDragLeave.
        private GraphObject _DragOverObject;
        // The other diagram that the drag-out last entered, if it takes drops.
        private Diagram _DropDiagram;

        // The grid cell size used when GridSnapCellSize is not real.
        private static readonly Size DefaultGridCellSize = new Size(10, 10);

        #endregion

        /// <summary>Constructs the tool, named "Dragging".</summary>
        public DraggingTool()
        {
            Name = "Dragging";
        }

        #region properties

        /// <summary>Gets or sets the options that the tool follows; setting null restores the defaults.</summary>
        public DraggingOptions DragOptions
        {
            get => _DragOptions;
            set => _DragOptions = value ?? new DraggingOptions();
        }

        /// <summary>Gets whether a drag-and-drop out of this diagram is under way.</summary>
        public bool IsDragOutStarted { get; private set; }

        #endregion

        #region tool methods

        // The part that a drag may start on: a selectable part that is not an adornment, and a link only if links may be dragged.
        private Part FindDraggablePart(Point p)
        {
            var part = Diagram.FindPartAt(p, true);
            if (part == null || part is Adornment) return null;
            if (part is Link && !DragOptions.DragsLink) return null;
            return part;
        }

        /// <summary>Starts when the left button went down on a draggable part and the pointer has moved beyond the drag size.</summary>
        public override bool CanStart()
        {
            if (!IsEnabled || Diagram == null) return false;
            var first = Diagram.FirstInput;
            if (first.Button != 0 || !IsBeyondDragSize()) return false;
            return FindDraggablePart(first.DocumentPoint) != null;
        }

        /// <summary>Selects the grabbed part if needed and records the parts to move with their locations.</summary>
        public override void DoActivate()
        {
            var diagram = Diagram;
            var e = diagram.FirstInput;
            _CurrentPart = FindDraggablePart(e.DocumentPoint);
            if (_CurrentPart == null) return;
            base.DoActivate();
            if (!_CurrentPart.IsSelected)
            {
                if (e.Control || e.Shift) _CurrentPart.IsSelected = true;
                else diagram.Select(_CurrentPart);
            }
            _StartPoint = e.DocumentPoint;
            if (!diagram.IsReadOnly) ComputeEffectiveCollection(diagram.Selection);
        }

        /// <summary>Forgets the drag.</summary>
        public override void DoDeactivate()
        {
            base.DoDeactivate();
            Diagram.StopAutoScroll();
            if (IsDragOutStarted)
            {
                IsDragOutStarted = false;
                _CurrentDiagram = null;
                _Source = null;
                // the drag-and-drop handed this diagram input objects of other diagrams
                if (Diagram.LastInput.Diagram != Diagram) Diagram.LastInput = new InputEvent();
                if (Diagram.PreviousInput.Diagram != Diagram) Diagram.PreviousInput = new InputEvent();
            }
            if (_DropDiagram != null) _DropDiagram.CurrentCursor = "";
            _DropDiagram = null;
            _CurrentPart = null;
            _DragOverObject = null;
            _DraggedParts = new List<DraggingNodeInfoPair>();
            _DraggedInfos.Clear();
        }

        /// <summary>Moves the parts with the pointer, or starts or follows a drag-out.</summary>
        public override void DoMouseMove()
        {
            if (!IsActive) return;
            var diagram = Diagram;
            if (IsDragOutStarted)
            {
                DragOutOver();
                return;
            }
            if (diagram.IsReadOnly)
            {
                DoDragOut();
                return;
            }
            var e = diagram.LastInput;
            MoveParts(e.DocumentPoint, DragOptions.IsGridSnapEnabled && DragOptions.IsGridSnapRealtime);
            DragOver(e);
            diagram.DoAutoScroll(e.ViewPoint);
        }

        /// <summary>Drops the parts (snapping them if the grid is on) and raises SelectionMoved, or ends a drag-out.</summary>
        public override void DoMouseUp()
        {
            if (IsActive)
            {
                var diagram = Diagram;
                diagram.StopAutoScroll();
                if (IsDragOutStarted)
                {
                    DropOut();
                }
                else if (!diagram.IsReadOnly)
                {
                    var e = diagram.LastInput;
                    MoveParts(e.DocumentPoint, DragOptions.IsGridSnapEnabled);
                    var target = FindDropTarget(e.DocumentPoint);
                    var owner = target?.FindHandlerOwner(o => o.MouseDrop);
                    owner?.MouseDrop(e, owner);
                    var moved = _DraggedParts.Where(p => p.Node.Location != p.Info.Point).Select(p => p.Node).ToList();
                    if (moved.Count > 0) diagram.RaiseDiagramEvent(DiagramEventName.SelectionMoved, moved);
                }
            }
            StopTool();
        }

        /// <summary>Puts the dragged parts back where they were and stops.</summary>
        public override void DoCancel()
        {
            if (IsActive && !IsDragOutStarted)
            {
                foreach (var pair in _DraggedParts) MovePart(pair.Node, pair.Info.Point);
            }
            StopTool();
        }

        /// <summary>
        /// While the tool drags some of a group's members but not the group, keeps the group's border at the
        /// bounds it had before the drag; returns null (compute as usual) when the group itself is dragged.
        /// </summary>
        public Rect? ComputeBorder(Group group, Rect bounds)
        {
            if (group == null || !IsActive || _DraggedInfos.ContainsKey(group)) return null;
            return bounds;
        }

        #endregion

        #region moving

        // Gathers the parts to move: the selection, a group's members (unless DragsMembers and not GroupsAlwaysMove),
        // a node's tree children when DragsTree, and links only when DragsLink.
        private void ComputeEffectiveCollection(IEnumerable<Part> parts)
        {
            var opts = DragOptions;
            void Gather(Part part)
            {
                if (part == null || part is Adornment || _DraggedInfos.ContainsKey(part)) return;
                if (part is Link && !opts.DragsLink) return;
                _DraggedInfos[part] = new DraggingInfo(part is Link ? part.Position : part.Location);
                if (part is Group g && (!opts.DragsMembers || opts.GroupsAlwaysMove))
                {
                    foreach (var m in g.MemberParts.ToList()) Gather(m);
                }
                if (opts.DragsTree && part is Node n)
                {
                    foreach (var link in n.LinksConnected.ToList())
                    {
                        if (link.FromNode == n && link.ToNode != n) Gather(link.ToNode);
                    }
                }
            }
            foreach (var p in parts.ToList()) Gather(p);
            _DraggedParts = _DraggedInfos
                .Select(kv => new DraggingNodeInfoPair(kv.Key, kv.Value, FindGroupInfo(kv.Key)))
                .OrderBy(pair => Diagram.Depth(pair.Node))
                .ToList();
        }

        // The drag info of the nearest dragged group holding the part, or null.
        private DraggingInfo FindGroupInfo(Part part)
        {
            for (var g = part.ContainingGroup; g != null; g = g.ContainingGroup)
            {
                if (_DraggedInfos.TryGetValue(g, out var info)) return info;
            }
            return null;
        }

        private static void MovePart(Part part, Point p)
        {
            if (part is Link)
            {
                if (part.Position != p) part.Move(p, false);
            }
            else if (part.Location != p)
            {
                part.Move(p, true);
            }
        }

        // Moves each dragged part by the pointer's offset from the mouse-down; a dragged group carries its
        // members (Group.Move), which keep their places when DragsMembers is false and snap on their own
        // only when GroupsSnapMembers is true.
        private void MoveParts(Point pointer, bool snap)
        {
            var opts = DragOptions;
            var dx = pointer.X - _StartPoint.X;
            var dy = pointer.Y - _StartPoint.Y;
            foreach (var pair in _DraggedParts)
            {
                var part = pair.Node;
                var info = pair.Info;
                Point p;
                if (pair.GroupInfo == null)
                {
                    p = new Point(info.Point.X + dx, info.Point.Y + dy);
                    if (snap && !(part is Link)) p = SnapToGrid(part, p);
                }
                else if (!opts.DragsMembers)
                {
                    p = info.Point;
                }
                else if (snap && opts.GroupsSnapMembers && !(part is Link))
                {
                    p = SnapToGrid(part, part.Location);
                }
                else
                {
                    continue;
                }
                MovePart(part, p);
            }
        }

        /// <summary>
        /// The location that puts the part's GridSnapCellSpot point on the nearest grid point, whose cells
        /// have GridSnapCellSize (a default size when it is not real) and start at GridSnapOrigin ((0,0) when it is not real).
        /// </summary>
        internal Point SnapToGrid(Part part, Point loc)
        {
            var opts = DragOptions;
            var cell = opts.GridSnapCellSize;
            if (!(cell.Width > 0) || !(cell.Height > 0) || !cell.IsReal()) cell = DefaultGridCellSize;
            var origin = opts.GridSnapOrigin;
            if (!origin.IsReal()) origin = Point._Origin;
            var spot = opts.GridSnapCellSpot;
            if (!spot.IsSpot()) spot = Spot.TopLeft;
            // the spot's point in the part, relative to the part's location
            double sx = 0, sy = 0;
            var b = part.ActualBounds;
            var pos = part.Position;
            var cur = part.Location;
            if (b.IsReal() && pos.IsReal() && cur.IsReal())
            {
                sx = pos.X + spot.X * b.Width + spot.OffsetX - cur.X;
                sy = pos.Y + spot.Y * b.Height + spot.OffsetY - cur.Y;
            }
            // the spot's point in a cell, relative to the cell's corner
            var cx = spot.X * cell.Width + spot.OffsetX;
            var cy = spot.Y * cell.Height + spot.OffsetY;
            var px = loc.X + sx - origin.X - cx;
            var py = loc.Y + sy - origin.Y - cy;
            var gx = origin.X + cx + Math.Round(px / cell.Width) * cell.Width;
            var gy = origin.Y + cy + Math.Round(py / cell.Height) * cell.Height;
            return new Point(gx - sx, gy - sy);
        }

        // The element under the pointer that is not one of the dragged parts.
        private GraphObject FindDropTarget(Point p)
        {
            return Diagram.FindObjectAt(p, null, o => !(o.Part is Adornment) && !(o.Part != null && _DraggedInfos.ContainsKey(o.Part)));
        }

        // Calls MouseDragLeave and MouseDragEnter as the dragged parts pass over other elements.
        private void DragOver(InputEvent e)
        {
            var obj = FindDropTarget(e.DocumentPoint);
            var old = _DragOverObject;
            if (obj == old) return;
            _DragOverObject = obj;
            EnterLeave(e, old, obj, o => o.MouseDragLeave, o => o.MouseDragEnter);
        }

        #endregion

        #region drag-out

        // Starts the platform's drag-and-drop with the grabbed part; the other diagram's control drives this
        // tool through DragEnter, DragOver and DragDrop until the drop or a cancel.
        private void DoDragOut()
        {
            var diagram = Diagram;
            if (_CurrentPart == null || !IsBeyondDragSize()) return;
            IsDragOutStarted = true;
            _CurrentDiagram = diagram;
            _Source = _CurrentPart;
            var control = diagram.Control;
            // only a control on a shown form can be the source of a platform drag; without one the drag
            // events may still come from a caller, and a release over this diagram ends the drag
            if (control == null || control.FindForm()?.Visible != true) return;
            var effect = control.DoDragDrop(new DataObject(typeof(Part).FullName, _CurrentPart), DragDropEffects.Copy | DragDropEffects.Move);
            // Mono can return from a drop before the target has handled the drop message: let it arrive
            var until = DateTime.Now.AddMilliseconds(500);
            while (effect != DragDropEffects.None && IsDragOutStarted && DateTime.Now < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            // released where no diagram took the drop
            if (IsDragOutStarted && Diagram.CurrentTool == this) DoCancel();
        }

        // On a DragEnter (whose control hands its input to this diagram), remembers the entered diagram if it
        // would take the drop, and shows the "copy" cursor there.
        private void DragOutOver()
        {
            var e = Diagram.LastInput;
            if (e.EventType != "dragenter") return;
            if (_DropDiagram != null) _DropDiagram.CurrentCursor = "";
            var target = e.TargetDiagram;
            _DropDiagram = target == null || target == Diagram || target.IsReadOnly ? null : target;
            if (_DropDiagram != null) _DropDiagram.CurrentCursor = "copy";
        }

        // Adds copies of the dragged parts to the diagram under the drop point, the grabbed part's copy located
        // at that point and the others at the same offsets, selects them and raises ExternalObjectsDropped there.
        private void DropOut()
        {
            var target = _DropDiagram;
            // the drop comes from the control of the diagram under the pointer
            if (target == null || _Source == null || target.LastInput.EventType != "dragdrop") return;
            var drop = target.LastInput.DocumentPoint;
            var origin = _Source.Location;
            var parts = Diagram.Selection.Where(p => !(p is Link) && !(p is Adornment)).ToList();
            if (!parts.Contains(_Source)) parts.Insert(0, _Source);
            var copies = new List<Part>();
            foreach (var part in parts)
            {
                if (!(part.Copy() is Part copy)) continue;
                var loc = part.Location;
                copy.Location = new Point(drop.X + loc.X - origin.X, drop.Y + loc.Y - origin.Y);
                target.Add(copy);
                copies.Add(copy);
            }
            if (copies.Count == 0) return;
            target.ClearSelection();
            foreach (var copy in copies) copy.IsSelected = true;
            target.RaiseDiagramEvent(DiagramEventName.ExternalObjectsDropped, copies);
        }

        #endregion
    }
}
