using System;
using System.Windows.Forms;
using Northwoods.Go.Models;
using Northwoods.Go.Tools;

namespace Northwoods.Go
{
    /// <summary>
    /// Options for <see cref="DraggingTool"/>.
    /// </summary>
    /// <category>Tools Options</category>
    public class DraggingOptions
    {
        /// <summary>
        /// Gets or sets whether snapping to a grid is enabled.
        /// </summary>
        /// <value>The default value is false.</value>
        /// <remarks>
        /// When true, it sets the value of <see cref="Part.GridSnapped"/>
        /// for parts that are added by a <see cref="LinkingTool" />, <see cref="RelinkingTool" />,
        /// <see cref="DraggingTool"/>, or <see cref="ResizingTool" />.
        /// Having <see cref="IsGridSnapEnabled"/> true does not affect moving and resizing via the keyboard.
        /// If you want those operations to obey the grid, you will need to call <see cref="Part.SnapToGrid"/>,
        /// generally via a <see cref="ChangedEvent" />.
        /// </remarks>
        public bool IsGridSnapEnabled { get; set; }

        /// <summary>
        /// Gets or sets whether a drag candidate observes grid-snapping while it is being dragged.
        /// </summary>
        /// <value>The default is true.</value>
        public bool IsGridSnapRealtime { get; set; }

        /// <summary>
        /// Gets or sets the cell size of the grid.
        /// </summary>
        /// <value>The default is the NaN Size, but the defaults cause the grid to behave as if it had a cell size that is the current value of <see cref="Diagram.Grid"/>.</value>
        /// <remarks>
        /// This cell size only applies to the drag-snapping feature,
        /// and not to the Grid layer's background.
        /// If this size has NaN components, the diagram's grid's size will be used instead.
        /// A side effect of this behavior is that if this size has NaN components,
        /// changes to the diagram's grid's cell size affect the drag-snapping behavior.
        /// </remarks>
        public Size GridSnapCellSize { get; set; }

        /// <summary>
        /// Gets or sets the spot of the grid to be used for snapping to a grid.
        /// </summary>
        /// <value>The default value is <see cref="Spot.TopLeft"/>.</value>
        /// <remarks>
        /// The spot will be found at some point inside the drag candidate,
        /// and that point will be adjusted to be at the grid snap point.
        /// That point in the part has the same relationship to the part as
        /// the point on the grid has to its showing cell.
        /// </remarks>
        public Spot GridSnapCellSpot { get; set; }

        /// <summary>
        /// Gets or sets a point in the document that is relative to the rest of the grid's cells.
        /// </summary>
        /// <value>
        /// The default value is the NaN Point, which makes the origin the same as (0, 0).
        /// </value>
        /// <remarks>
        /// This can be used to change where the origin of the grid is. For example,
        /// a setting of <c>GridSnapOrigin = new Point(5,7)</c> seems to shift the origin
        /// so that the dot that appears at (0, 0) in the canvas appears at (5, 7) instead.
        /// The dot at (10, 12) moves to where the dot at (15, 19) was, etc.
        /// What actually happens is that the cell snap point that appears at location
        /// (0, 0) moves to (5, 7).
        /// </remarks>
        public Point GridSnapOrigin { get; set; }

        /// <summary>
        /// Gets or sets whether links can be dragged.
        /// </summary>
        /// <value>The default value is false.</value>
        public bool DragsLink { get; set; }

        /// <summary>
        /// Gets or sets whether dragging a node of a tree will move the entire sub-tree.
        /// </summary>
        /// <value>The default value is false.</value>
        /// <remarks>
        /// This also assumes that the sub-tree was not collapsed.
        /// When true, the drag will move those nodes and the links coming into them.
        /// Dragging a node of a tree that is connected to other nodes by other links
        /// will drag that node and all of the nodes connected to it.
        /// </remarks>
        public bool DragsTree { get; set; }

        /// <summary>
        /// Gets or sets whether members of a group will snap to the grid when the group itself is dragged.
        /// </summary>
        /// <value>The default value is false.</value>
        public bool GroupsSnapMembers { get; set; }

        /// <summary>
        /// Gets or sets whether dragging a group will always move the member parts that are not selected.
        /// </summary>
        /// <value>The default value is true.</value>
        /// <remarks>
        /// If true, this is an easy way to react to a move only by acting on every part that actually moves.
        /// </remarks>
        public bool GroupsAlwaysMove { get; set; }

        /// <summary>
        /// Gets or sets whether dragging a group also drags its member parts.
        /// </summary>
        /// <value>The default value is true.</value>
        public bool DragsMembers { get; set; }


        /// <summary>
        /// Constructs the default options.
        /// </summary>
        public DraggingOptions()
        {
            // The defaults live only in Reset, so a new instance and a reset one always end up
            // with the same values.
            Reset();
        }

        /// <summary>
        /// Assigns every property, so after a call no earlier setting survives. A property added to
        /// the class must also be assigned here. Otherwise it keeps its type's default (false, or a
        /// zeroed struct) rather than its documented default, and keeps any value set earlier.
        /// </summary>
        internal void Reset()
        {
            IsGridSnapEnabled = false;
            // This starts true while IsGridSnapEnabled starts false. Keep these values in step
            // with the value tags above.
            IsGridSnapRealtime = true;
            // Both components are NaN rather than zero, marking the size as unset. Per the remarks
            // on GridSnapCellSize, the diagram's grid size then applies and tracks later changes
            // to it.
            GridSnapCellSize = new Size(Double.NaN, Double.NaN);
            GridSnapCellSpot = Spot.TopLeft;
            // NaN is the unset origin, which the remarks describe as acting like (0, 0). A real
            // Point such as (5, 7) would shift every snap point by that offset.
            GridSnapOrigin = new Point(Double.NaN, Double.NaN);
            DragsLink = false;
            DragsTree = false;
            GroupsSnapMembers = false;
            // GroupsAlwaysMove and DragsMembers start true, unlike the other flags. By default,
            // dragging a group also moves its members even when they are not selected.
            GroupsAlwaysMove = true;
            DragsMembers = true;
        }
    }
}
