using System;
using System.Collections.Generic;
using Northwoods.Go.Layouts;
using Northwoods.Go.Models;
using Northwoods.Go.PanelLayouts;

namespace Northwoods.Go
{
    /// <summary>
    /// A <see cref="Group"/> is a <see cref="Node"/> that acts as a container for other
    /// <see cref="Node"/>s and <see cref="Link"/>s.
    /// </summary>
    public class Group : Node
    {
        /// <summary>
        /// Called by every constructor; new groups consider member links in their bounds and start
        /// expanded, and the default layout points back to this group.
        /// </summary>
        private void Init()
        {
            _NodeFlags |= NodeFlags.ComputesBoundsIncludingLinks | NodeFlags.ExpandedSubGraph;
            _Layout.Group = this;
        }

        private Layout _Layout = new Layout();
        private Placeholder? _Placeholder = null;
        private HashSet<Part> _MemberParts = new HashSet<Part>();
        internal HashSet<Group> _NestedGroups = new HashSet<Group>();

        private Action<Group, Part, bool>? _MemberAdded = null;
        private Func<Group, Part, bool>? _MemberValidation = null;
        private Action<Group>? _SubGraphExpandedChanged = null;

        internal HashSet<Link>? _ExternalLinksConnected = null;
        internal Rect? _ClipRect = null;

        /// <summary>
        /// Constructs an empty Group.
        /// </summary>
        public Group() : base()
        {
            Init();
        }

        /// <summary>
        /// Constructs a Group with the given panel layout.
        /// </summary>
        /// <param name="type"></param>
        public Group(PanelLayout type) : base(type)
        {
            Init();
        }

        /// <summary>
        /// Constructs a Group with the panel layout given by name.
        /// </summary>
        public Group(string type) : base(type)
        {
            Init();
        }

        #region prototyping

        [Undocumented]
        protected override void CloneProtected(GraphObject c)
        {
            base.CloneProtected(c);
            Group copy = (Group)c;
            // A copy never inherits the pending-location request, so a freshly cloned group does
            // not try to place its subgraph from stale state.
            copy._NodeFlags = _NodeFlags & ~NodeFlags.SubGraphNeedsLocation;
            // Membership is not copied; the clone starts with no members and no nested groups,
            // which are filled in later as parts join it.
            copy._MemberParts = new HashSet<Part>();
            copy._NestedGroups = new HashSet<Group>();

            // The placeholder must be the one inside the copy's own visual tree, not the source's,
            // so it is looked up again after the base clone.
            Placeholder? ph = copy.FindInVisualTree(g => g is Placeholder) as Placeholder;
            if (ph != null)
            {
                copy._Placeholder = ph;
            }
            else
            {
                copy._Placeholder = null;
            }
            if (_Layout != null)
            {
                // The layout is copied and re-pointed at the copy; sharing one Layout would leave
                // its Group pointing at only one of the two groups.
                copy._Layout = _Layout.Copy();
                copy._Layout.Group = copy;
            }
            else
            {
                if (copy._Layout != null)
                {
                    copy._Layout.Group = null;
                }
                // With no source layout, the copy's own layout is detached before being cleared so
                // it no longer refers back to the copy.
                copy._Layout = null!;
            }

            // The copy does not share this group's external-link cache.
            copy._ExternalLinksConnected = null;
        }

        /// <summary>
        /// After the base displacement, every member of the target group is re-measured, hidden for
        /// layout and stripped of adornments, and links connected to its nodes are invalidated.
        /// </summary>
        private protected override void DisplaceProtected(GraphObject c)
        {
            base.DisplaceProtected(c);
            Group toGroup = (Group)c;
            // Links between two parts of the target's subgraph are passed as the ignore set, so
            // only links crossing the boundary are invalidated.
            IEnumerable<Part> insertedParts = toGroup.FindSubGraphParts();
#pragma warning disable CA1826 // Do not use Enumerable methods on indexable collections. Instead use the collection directly.
            foreach (Part member in toGroup.MemberParts)
            {
                member.InvalidateMeasure(false);
                member.InvalidateLayout(LayoutConditions.Hidden);
                member.ClearAdornments();

                if (member is Node mnode)
                {
                    mnode.InvalidateConnectedLinks(insertedParts);
                }
                else if (member is Link mlink)
                {
                    // Links have no connected links of their own; invalidation goes through their
                    // label nodes instead.
                    foreach (Node n in mlink.LabelNodes)
                    {
                        n.InvalidateConnectedLinks(insertedParts);
                    }
                }
            }
#pragma warning restore CA1826 // Do not use Enumerable methods on indexable collections. Instead use the collection directly.
        }

            /// <summary>
            /// Copies properties to a described <see cref="GraphObject"/>.
            /// </summary>
            /// <param name="target"></param>
        private protected override void ApplyProtected(GraphObject target)
        {
            // Same as cloning, except that the event callbacks are also carried over and the
            // member sets of the target are left untouched.
            base.ApplyProtected(target);
            Group copy = (Group)target;
            copy._NodeFlags = _NodeFlags & ~NodeFlags.SubGraphNeedsLocation;
            copy._MemberAdded = _MemberAdded;
            copy._MemberValidation = _MemberValidation;
            copy._SubGraphExpandedChanged = _SubGraphExpandedChanged;

            Placeholder? ph = copy.FindInVisualTree(g => g is Placeholder) as Placeholder;
            if (ph != null)
            {
                copy._Placeholder = ph;
            }
            else
            {
                copy._Placeholder = null;
            }
            if (_Layout != null)
            {
                copy._Layout = _Layout.Copy();
                copy._Layout.Group = copy;
            }
            else
            {
                if (copy._Layout != null)
                {
                    copy._Layout.Group = null;
                }
                copy._Layout = null!;
            }
        }
        #endregion

        #region change notification methods

        internal override void RaisePartChangedEvent(ChangeType change, string propertyname, object obj,
            object? oldval, object? newval, object? oldparam = null, object? newparam = null)
        {
            // Keeps _Placeholder in step with the visual tree: an inserted Placeholder, or one
            // nested inside an inserted Panel, becomes the group's placeholder.
            if (change == ChangeType.Insert && propertyname == "Elements")
            {
                Placeholder? ph = newval as Placeholder;
                if (ph != null)
                {
                    if (_Placeholder == null)
                    {
                        _Placeholder = ph;
                    }
                    else if (!ReferenceEquals(_Placeholder, ph))
                    {
                        // A group holds at most one placeholder; a different second one is
                        // reported and the first is kept.
                        Trace.Error("Cannot insert a second Placeholder into the visual tree of a Group.");
                    }
                }
                else
                {
                    Panel? panel = newval as Panel;
                    if (panel != null)
                    {
                        Placeholder? phh = panel.FindInVisualTree(g => g is Placeholder) as Placeholder;
                        if (phh != null)
                        {
                            if (_Placeholder == null)
                            {
                                _Placeholder = phh;
                            }
                            else if (!ReferenceEquals(_Placeholder, phh))
                            {
                                Trace.Error("Cannot insert a second Placeholder into the visual tree of a Group.");
                            }
                        }
                    }
                }
            }
            else if (change == ChangeType.Remove && propertyname == "Elements" && _Placeholder != null)
            {
                // Removing either the placeholder itself or any panel containing it clears the
                // reference, so it never points at an element outside the tree.
                if (ReferenceEquals(oldval, _Placeholder))
                {
                    _Placeholder = null;
                }
                else
                {
                    Panel? panel = oldval as Panel;
                    if (panel != null && _Placeholder.IsContainedBy(panel))
                    {
                        _Placeholder = null;
                    }
                }
            }
            // Runs last, so the placeholder reference is updated before listeners see the change.
            base.RaisePartChangedEvent(change, propertyname, obj, oldval, newval, oldparam, newparam);
        }

        private protected override void OnBoundsChanged(Rect oldb, Rect newb)
        {
            base.OnBoundsChanged(oldb, newb);
            // compute clip rectangle while the size is changing
            if (IsClipping &&
                !ReferenceEquals(Type, PanelLayoutSpot.Instance) &&
                IsSubGraphExpanded)
            {
                GraphObject? sh = ResizeElement;
                Panel? panel = sh as Panel;
                // For a panel, the main element supplies the clipping shape.
                if (panel != null) sh = panel.FindMainElement();
                if (_ClipRect == null) _ClipRect = default(Rect);
                _ClipRect = sh.GetDocumentBounds();
                Shape? shape = sh as Shape;
                if (shape != null)
                {
                    // Shrinks the clip by the stroke width on each side; for example, a 100x60
                    // shape with stroke 2 clips to 96x56.
                    _ClipRect = _ClipRect.Value.Inflate(-shape.StrokeWidth, -shape.StrokeWidth);
                }
            }
        }

        private protected override void ArrangeProtected(double fx, double fy, double fw, double fh)
        {
            // The placeholder, when present, becomes the location element before arranging, so
            // Location follows where the members sit.
            _LocationElement = _Placeholder;
            base.ArrangeProtected(fx, fy, fw, fh);
        }

        /// <summary>
        /// When expanded, ensures the bounds of the member <see cref="Part"/>s, and then of this Group.
        /// </summary>
        public override void EnsureBounds()
        {
            // Member bounds are ensured first because a collapsed group's size does not depend on
            // hidden members; links are skipped unless they count toward bounds.
            if (IsSubGraphExpanded)
            {
                foreach (Part mem in MemberParts)
                {
                    if (ComputesBoundsIncludingLinks || !(mem is Link))
                    {
                        mem.EnsureBounds();
                    }
                }
            }
            base.EnsureBounds();
        }

        /// <summary>
        /// Check if the group is ready to measure/arrange
        /// </summary>
        /// <returns></returns>
        internal override bool IsReadyToMeasureArrange()
        {
            if (!base.IsReadyToMeasureArrange()) return false;
            foreach (Part mem in MemberParts)
            {
                // The group is not ready while any visible member node still needs arranging.
                if (mem is Node && mem.IsVisible() && mem.InvalidArrange) return false;
                // A link connected to the group itself does not block it, since that link cannot
                // be routed until the group has been arranged.
                if (mem is Link && mem.IsVisible() && mem.InvalidArrange && ((Link)mem).FromNode != this && ((Link)mem).ToNode != this) return false;
            }
            return true;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets the attached <see cref="Placeholder"/> object that is used to position
        /// the member <see cref="Part"/>s of this Group, or null if there is none.
        /// </summary>
        public Placeholder? Placeholder { get { return _Placeholder; } }

        /// <summary>
        /// Gets or sets whether this Group should measure and arrange its members after they are dropped onto the diagram.
        /// </summary>
        /// <remarks>
        /// The default value is false.
        /// </remarks>
        public bool ComputesBoundsAfterDrag
        {
            get { return (_NodeFlags & NodeFlags.ComputesBoundsAfterDrag) != 0; }
            set
            {
                bool old = (_NodeFlags & NodeFlags.ComputesBoundsAfterDrag) != 0;
                if (old != value)
                {
                    // The flag differs from value here, so toggling it sets it to value.
                    _NodeFlags ^= NodeFlags.ComputesBoundsAfterDrag;
                    RaiseChanged(nameof(ComputesBoundsAfterDrag), old, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this Group considers its member links when measuring and arranging itself.
        /// </summary>
        /// <remarks>
        /// The default value is true.
        /// </remarks>
        public bool ComputesBoundsIncludingLinks
        {
            get { return (_NodeFlags & NodeFlags.ComputesBoundsIncludingLinks) != 0; }
            set
            {
                bool old = (_NodeFlags & NodeFlags.ComputesBoundsIncludingLinks) != 0;
                if (old != value)
                {
                    _NodeFlags ^= NodeFlags.ComputesBoundsIncludingLinks;
                    RaiseChanged(nameof(ComputesBoundsIncludingLinks), old, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this Group also arranges itself after a member's <see cref="Part.Location"/> has been computed and changed.
        /// </summary>
        /// <remarks>
        /// The default value is false.
        /// </remarks>
        public bool ComputesBoundsIncludingLocation
        {
            get { return (_NodeFlags & NodeFlags.ComputesBoundsIncludingLocation) != 0; }
            set
            {
                bool old = (_NodeFlags & NodeFlags.ComputesBoundsIncludingLocation) != 0;
                if (old != value)
                {
                    _NodeFlags ^= NodeFlags.ComputesBoundsIncludingLocation;
                    RaiseChanged(nameof(ComputesBoundsIncludingLocation), old, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this Group handles drag and drop on behalf of its members.
        /// </summary>
        /// <remarks>
        /// The default value is false.
        /// </remarks>
        public bool HandlesDragDropForMembers
        {
            get { return (_NodeFlags & NodeFlags.HandlesDragDropForMembers) != 0; }
            set
            {
                bool old = (_NodeFlags & NodeFlags.HandlesDragDropForMembers) != 0;
                if (old != value)
                {
                    _NodeFlags ^= NodeFlags.HandlesDragDropForMembers;
                    RaiseChanged(nameof(HandlesDragDropForMembers), old, value);
                }
            }
        }

        /// <summary>
        /// Gets an unordered collection of the member <see cref="Part"/>s of this group.
        /// </summary>
        public IReadOnlyCollection<Part> MemberParts
        {
            get { return _MemberParts; }
        }

        // This does no checking other than to update _MemberParts and _NestedGroups.
        internal void AddMemberInternal(Part part)
        {
            // HashSet.Add returns false for a part that is already a member, so a duplicate add
            // skips the callback and visibility change but still invalidates measure.
            if (_MemberParts.Add(part))
            {
                if (part is Group g)
                {
                    _NestedGroups.Add(g);
                }
                // IsUpdatingModel is forced true around the callback so changes it makes are not
                // treated as model edits, then the previous value is restored.
                Action<Group, Part, bool>? added = this.MemberAdded;
                if (added != null)
                {
                    bool save = true;
                    Diagram? diag = Diagram;
                    if (diag != null)
                    {
                        save = diag.IsUpdatingModel;
                        diag.IsUpdatingModel = true;
                    }
                    added(this, part, true);
                    if (diag != null) { diag.IsUpdatingModel = save; }
                }
                // A member joining a hidden or collapsed group is hidden too.
                if (!(IsVisible() && IsSubGraphExpanded))
                {
                    part.MadeVisible(false);
                }
            }
            // A link adds nothing to the group's size unless links count toward bounds, so
            // remeasuring is skipped for it.
            if (part is Link && !ComputesBoundsIncludingLinks) { }
            else
            {
                // Remeasures the placeholder when there is one, since that is the element sized
                // around the members.
                GraphObject obj = (GraphObject)_Placeholder ?? this;
                obj.InvalidateMeasure(false);
            }
        }

        // This does no checking other than to update _MemberParts and _NestedGroups.
        // Note that this is called within a RemoveFromCollection, so don't try to remove the part from the list.
        internal void RemoveMemberInternal(Part part)
        {
            // Removing a part that is not a member does not run the callback or change visibility.
            if (_MemberParts.Remove(part))
            {
                if (part is Group g)
                {
                    _NestedGroups.Remove(g);
                }
                Action<Group, Part, bool>? added = this.MemberAdded;
                if (added != null)
                {
                    bool save = true;
                    Diagram? diag = Diagram;
                    if (diag != null)
                    {
                        save = diag.IsUpdatingModel;
                        diag.IsUpdatingModel = true;
                    }
                    added(this, part, false);
                    if (diag != null) { diag.IsUpdatingModel = save; }
                }
                // A part leaving a hidden or collapsed group becomes visible again because it no
                // longer inherits the group's hiddenness.
                if (!(IsVisible() && IsSubGraphExpanded))
                {
                    part.MadeVisible(true);
                }
            }
            if (part is Link && !ComputesBoundsIncludingLinks) { }
            else
            {
                GraphObject obj = (GraphObject)_Placeholder ?? this;
                obj.InvalidateMeasure(false);
            }
        }

        internal override void DeleteCascade()
        {
            if (_MemberParts.Count > 0)
            {
                Diagram? diagram = Diagram;
                if (diagram != null)
                {
                    // Iterates over a snapshot, because removing a part from the diagram removes
                    // it from _MemberParts during the loop.
                    foreach (Part part in new HashSet<Part>(_MemberParts))
                    {
                        diagram.Remove(part);
                    }
                }
            }
            base.DeleteCascade();
        }

        #endregion
        #region Group-specific properties

        // sub-layout

        /// <summary>
        /// Gets or sets the sub-graph <see cref="Diagram"/> <see cref="Layout"/> for implementing an automatically-maintained layout
        /// of the member <see cref="Part"/>s of this Group.
        /// </summary>
        /// <remarks>
        /// This will be null if no sub-graph layout is required.
        /// A layout cannot be both a diagram layout and a group layout.
        /// </remarks>
        public Layout Layout
        {
            get { return _Layout; }
            set
            {
                Layout old = _Layout;
                if (!ReferenceEquals(old, value))
                {
                    // Assigning the diagram's own layout is reported but still goes ahead.
                    if (value != null && value.Diagram != null && ReferenceEquals(value.Diagram.Layout, value))
                    {
                        Trace.Error($"A layout cannot be both the Diagram.Layout and a Group.Layout: {value}");
                    }
                    if (old != null)
                    {
                        // The old layout is detached from the diagram and the group so it does not
                        // keep laying out this group's members.
                        old.Diagram = null;
                        old.Group = null;
                    }
                    _Layout = value;
                    Diagram? diag = Diagram;
                    if (value != null)
                    {
                        value.Diagram = diag;
                        value.Group = this;
                    }
                    // Marks layouts invalid before raising the change and requesting an update, so
                    // the next update performs the new layout.
                    if (diag != null) diag._AnyLayoutInvalid = true;
                    RaiseChanged(nameof(Layout), old, value);
                    if (diag != null) diag.RequestUpdate();
                }
            }
        }

        /// <summary>
        /// Gets or sets an event handler that is called when a <see cref="Part"/> is added to
        /// or removed from this Group; the bool argument is true when the part was added.
        /// </summary>
        public Action<Group, Part, bool>? MemberAdded
        {
            get { return _MemberAdded; }
            set
            {
                Action<Group, Part, bool>? old = _MemberAdded;
                if (old != value)
                {
                    _MemberAdded = value;
                    RaiseChanged(nameof(MemberAdded), old, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a predicate that determines whether a <see cref="Part"/> may become a member of this Group.
        /// </summary>
        public Func<Group, Part, bool>? MemberValidation
        {
            get { return _MemberValidation; }
            set
            {
                Func<Group, Part, bool>? old = _MemberValidation;
                if (old != value)
                {
                    _MemberValidation = value;
                    RaiseChanged(nameof(MemberValidation), old, value);
                }
            }
        }

        /// <summary>
        /// Returns true if all of the parts in the given collection are valid members for the group.
        /// </summary>
        public bool CanAddMembers(IEnumerable<Part> coll)
        {
            Diagram? diagram = Diagram;
            if (diagram == null) return false;
            CommandHandler cmd = diagram.CommandHandler;
            // Only unnested parts are checked, since a part nested inside another part in the
            // collection moves along with it.
            IEnumerable<Part> parts = Part.FindUnnestedParts(coll);
            foreach (Part p in parts)
            {
                // An empty collection returns true; no diagram always returns false.
                if (!cmd.IsValidMember(this, p)) return false;
            }
            return true;
        }

        /// <summary>
        /// Make all the given collection of <see cref="Part"/>s members of this Group
        /// and return true if all were added.
        /// </summary>
        /// <param name="coll"></param>
        /// <param name="check">
        /// this is an optional argument, false by default;
        /// if true, only add parts that are valid members of this group.
        /// </param>
        public bool AddMembers(IEnumerable<Part> coll, bool check = false)
        {
            Diagram? diagram = Diagram;
            if (diagram == null) return false;
            CommandHandler cmd = diagram.CommandHandler;
            IEnumerable<Part> parts = Part.FindUnnestedParts(coll);
            bool added = true;
            foreach (Part p in parts)
            {
                // When check is false every part is added without validation; the result is false
                // only if some part was skipped.
                if (!check || cmd.IsValidMember(this, p))
                {
                    p.ContainingGroup = this;
                }
                else
                {
                    added = false;
                }
            }
            return added;
        }

        /// <summary>
        /// Gets or sets whether the user can ungroup this Group.
        /// </summary>
        public bool Ungroupable
        {
            get { return (_NodeFlags & NodeFlags.Ungroupable) != 0; }
            set
            {
                bool old = (_NodeFlags & NodeFlags.Ungroupable) != 0;
                if (old != value)
                {
                    _NodeFlags ^= NodeFlags.Ungroupable;
                    RaiseChanged(nameof(Ungroupable), old, value);
                }
            }
        }

        public bool CanUngroup()
        {
            // Must be ungroupable, and neither the layer nor the diagram may forbid ungrouping.
            if (!Ungroupable) return false;
            Layer? lay = Layer;
            if (lay != null && !lay.AllowUngroup) return false;
            Diagram? diag = lay?.Diagram;
            if (diag != null && !diag.AllowUngroup) return false;
            return true;
        }

        #endregion
        #region Group-specific methods

        /// <summary>
        /// This internal method also invalidates links connected to network members
        /// that belong to this group, including those connected only to label nodes.
        /// </summary>
        internal new void InvalidateConnectedLinks(HashSet<Part>? ignore = null)
        {
            // The flag prevents reprocessing the external links when the method is reached again
            // before it is reset.
            bool wasHasInvalidatedConnectedRoutes = HasInvalidatedConnectedRoutes;
            base.InvalidateConnectedLinks(ignore);
            if (wasHasInvalidatedConnectedRoutes) return;
            HasInvalidatedConnectedRoutes = true;
            foreach (Link link in FindExternalLinksConnected())
            {
                if (ignore == null || !ignore.Contains(link))
                {
                    Node? n = link.FromNode;
                    // Only links whose member end is hidden inside this group are rerouted,
                    // because such a link now has to end at the collapsed group.
                    if (n != null && !ReferenceEquals(n, this) && n.IsMemberOf(this) && !n.IsVisible())
                    {
                        n.InvalidatePortInfo(link.FromPort);
                        n.InvalidatePortInfo(link.ToPort);
                        link.InvalidateRoute();
                    }
                    else
                    {
                        n = link.ToNode;
                        if (n != null && !ReferenceEquals(n, this) && n.IsMemberOf(this) && !n.IsVisible())
                        {
                            n.InvalidatePortInfo(link.FromPort);
                            n.InvalidatePortInfo(link.ToPort);
                            link.InvalidateRoute();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Find links that go between <see cref="Part"/>s that are members of this group
        /// and those that are not.
        /// </summary>
        public IEnumerable<Link> FindExternalLinksConnected()
        {
            // The cached set is used only when the diagram enables the cache, and it is filled on
            // first computation.
            bool cache = Diagram != null && Diagram._UseGroupExternalLinkCache;
            if (cache && _ExternalLinksConnected != null) return _ExternalLinksConnected;
            HashSet<Part> coll = new HashSet<Part>();
            GatherCollection(coll, this, true, 0, true, null);
            HashSet<Link> found = new HashSet<Link>();
            foreach (Part part in coll)
            {
                if (part is Node n)
                {
                    foreach (Link l in n.LinksConnected)
                    {
                        // A link counts as external when it is not itself part of the subgraph, so
                        // links between two members are left out.
                        if (!coll.Contains(l))
                        {
                            found.Add(l);
                        }
                    }
                }
            }
            if (cache) _ExternalLinksConnected = found;
            return found;
        }

        /// <summary>
        /// Find a collection of nodes that are connected to member <see cref="Node"/>s of
        /// this group, but aren't themselves members of the group.
        /// </summary>
        public IEnumerable<Node> FindExternalNodesConnected()
        {
            HashSet<Part> coll = new HashSet<Part>();
            GatherCollection(coll, this, true, 0, true, null);
            HashSet<Node> found = new HashSet<Node>();
            foreach (Part part in coll)
            {
                if (part is Node n)
                {
                    foreach (Link l in n.LinksConnected)
                    {
                        Node nfrom = l.FromNode;
                        if (nfrom != null)
                        {
                            // The group itself is included even though it is in the gathered set,
                            // because a link to the group connects from outside.
                            if (!coll.Contains(nfrom) || ReferenceEquals(nfrom, this)) found.Add(nfrom);
                        }
                        Node nto = l.ToNode;
                        if (nto != null)
                        {
                            if (!coll.Contains(nto) || ReferenceEquals(nto, this)) found.Add(nto);
                        }
                    }
                }
            }
            return found;
        }


        internal IEnumerable<Group> FindContainingGroupChain()
        {
            // Walks ContainingGroup links upward; the result includes this group and every
            // containing group up to the top.
            static void addParent(Group? n, HashSet<Group> coll)
            {
                if (n == null) return;
                coll.Add(n);
                addParent(n.ContainingGroup, coll);
            }
            HashSet<Group> found = new HashSet<Group>();
            addParent(this, found);
            return found;
        }

        /// <summary>
        /// Find all member <see cref="Part"/>s of this Group,
        /// including the members of nested groups.
        /// </summary>
        /// <remarks>
        /// This does not include the group object itself.
        /// </remarks>
        public IEnumerable<Part> FindSubGraphParts()
        {
            HashSet<Part> coll = new HashSet<Part>();
            GatherCollection(coll, this, true, 0, true, null);
            // The gathered set includes the group itself, so it is removed here.
            coll.Remove(this);
            return coll;
        }

        internal override void MadeVisible(bool val)
        {
            base.MadeVisible(val);
            // Visibility spreads to every member, and through nested groups' own overrides, to the
            // whole subgraph.
            foreach (Part part in MemberParts)
            {
                part.MadeVisible(val);
            }
        }

        /// <summary>
        /// Set all the member <see cref="Part"/>s to be invisible.
        /// </summary>
        public void CollapseSubGraph()
        {
            Diagram? diagram = Diagram;
            if (diagram == null) return;
            // The flag blocks re-entry: setting IsSubGraphExpanded inside the traversal calls back
            // into this method and must stop there.
            if (diagram.IsCollapsingExpanding) return;
            diagram.IsCollapsingExpanding = true;
            // Algorithm: Gather all member Links and Nodes in this subgraph into a collection.
            // Then as we iterate, we can ensure that no traversal extends beyond the group.
            IEnumerable<Part> allmembers = FindSubGraphParts();
            _CollapseSubGraph1(allmembers, diagram, this);
            diagram.IsCollapsingExpanding = false;
        }
        private void _CollapseSubGraph1(IEnumerable<Part> allmembers, Diagram diagram, Group? expandroot)
        {
            foreach (Part member in MemberParts)
            {
                member.MadeVisible(false);
                if (member is Group mgroup)
                {
                    if (mgroup.IsSubGraphExpanded)
                    {
                        // Remembers that this nested group was open so a later expand reopens it;
                        // already-collapsed nested groups are not descended into.
                        mgroup.WasSubGraphExpanded = mgroup.IsSubGraphExpanded;
                        mgroup._CollapseSubGraph1(allmembers, diagram, expandroot);
                    }
                }
                if (member is Node mnode)
                {
                    mnode.InvalidateConnectedLinks(allmembers);
                    // expandroot stays the outermost group for every nested level, so the diagram
                    // records where the collapse began.
                    diagram.AddCollapsedNode(mnode, expandroot);
                }
                else if (member is Link mlink)
                {
                    foreach (Node n in mlink.LabelNodes)
                    {
                        n.InvalidateConnectedLinks(allmembers);
                    }
                }
            }

            // Set last, after the members are hidden; with IsCollapsingExpanding still true, the
            // setter's call back into collapse returns at once.
            IsSubGraphExpanded = false;
        }

        /// <summary>
        /// Set all the member <see cref="Part"/>s to be visible.
        /// </summary>
        public void ExpandSubGraph()
        {
            Diagram? diagram = Diagram;
            if (diagram == null) return;
            if (diagram.IsCollapsingExpanding) return;
            diagram.IsCollapsingExpanding = true;
            // Algorithm: Gather all member Links and Nodes in this subgraph into a collection.
            // Then as we iterate, we can ensure that no traversal extends beyond the group.
            IEnumerable<Part> allmembers = FindSubGraphParts();
            _ExpandSubGraph1(allmembers, diagram, this);
            diagram.IsCollapsingExpanding = false;
        }
        private void _ExpandSubGraph1(IEnumerable<Part> allmembers, Diagram diagram, Group? expandroot)
        {
            foreach (Part member in MemberParts)
            {
                member.MadeVisible(true);
                if (member is Group mgroup)
                {
                    // Only nested groups that were open before the collapse are reopened, and
                    // their remembered flag is cleared.
                    if (mgroup.WasSubGraphExpanded)
                    {
                        mgroup.WasSubGraphExpanded = false;
                        mgroup._ExpandSubGraph1(allmembers, diagram, expandroot);
                    }
                }
                if (member is Node mnode)
                {
                    mnode.InvalidateConnectedLinks(allmembers);
                    diagram.AddExpandedNode(mnode, expandroot);
                }
                else if (member is Link mlink)
                {
                    foreach (Node n in mlink.LabelNodes)
                    {
                        n.InvalidateConnectedLinks(allmembers);
                    }
                }
            }

            // Set after the members are shown, for the same re-entry reason as during collapse.
            IsSubGraphExpanded = true;
        }

        /// <summary>
        /// Gets or sets whether the member <see cref="Part"/>s of this Group are visible.
        /// </summary>
        public bool IsSubGraphExpanded
        {
            get { return (_NodeFlags & NodeFlags.ExpandedSubGraph) != 0; }
            set
            {
                bool old = (_NodeFlags & NodeFlags.ExpandedSubGraph) != 0;
                if (old != value)
                {
                    _NodeFlags ^= NodeFlags.ExpandedSubGraph;
                    Diagram? diag = Diagram;
                    RaiseChanged(nameof(IsSubGraphExpanded), old, value);
                    Action<Group>? changed = SubGraphExpandedChanged;
                    if (changed != null)
                    {
                        bool save = true;
                        if (diag != null)
                        {
                            save = diag.IsUpdatingModel;
                            diag.IsUpdatingModel = true;
                        }
                        changed(this);
                        if (diag != null) { diag.IsUpdatingModel = save; }
                    }
                    // hide or show all members
                    if (diag != null && diag.UndoManager.IsUndoingRedoing)
                    {
                        // while undoing or redoing, only remeasure and update adornments
                        if (_Placeholder != null)
                        {
                            _Placeholder.InvalidateMeasure(false);
                        }
                        foreach (Part p in MemberParts)
                        {
                            p.UpdateAdornments();
                        }
                    }
                    else
                    {
                        // Outside undo and redo, the setter performs the actual hide or show of
                        // the whole subgraph.
                        if (value) ExpandSubGraph();
                        else CollapseSubGraph();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this Group's subgraph was expanded
        /// when a containing Group was collapsed.
        /// </summary>
        public bool WasSubGraphExpanded
        {
            get { return (_NodeFlags & NodeFlags.SubGraphWasExpanded) != 0; }
            set
            {
                bool old = (_NodeFlags & NodeFlags.SubGraphWasExpanded) != 0;
                if (old != value)
                {
                    _NodeFlags ^= NodeFlags.SubGraphWasExpanded;
                    RaiseChanged(nameof(WasSubGraphExpanded), old, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a callback that will be invoked when this Group is expanded or collapsed,
        /// after changing the <see cref="IsSubGraphExpanded"/> property.
        /// </summary>
        public Action<Group>? SubGraphExpandedChanged
        {
            get { return _SubGraphExpandedChanged; }
            set
            {
                Action<Group>? old = _SubGraphExpandedChanged;
                if (old != value)
                {
                    _SubGraphExpandedChanged = value;
                    RaiseChanged(nameof(SubGraphExpandedChanged), old, value);
                }
            }
        }

        /// <summary>
        /// For Groups, this also moves sub-graph <see cref="Part"/>s and routes links connected to member nodes.
        /// </summary>
        public override void Move(Point newpos, bool useLocation = false)
        {
            Point oldpos = useLocation ? Location : Position;
            double oldx = oldpos.X;
            double oldy = oldpos.Y;
            double newx = newpos.X;
            double newy = newpos.Y;
            // NaN compares unequal to itself, so two NaN coordinates are treated as equal here.
            if ((oldx == newx || (double.IsNaN(oldx) && double.IsNaN(newx))) &&
                (oldy == newy || (double.IsNaN(oldy) && double.IsNaN(newy))))
            {
                return;
            }
            // A NaN old coordinate counts as 0, so moving from (NaN, NaN) to (10, 20) shifts
            // members by (10, 20).
            double dx = newx - (double.IsNaN(oldx) ? 0.0 : oldx);
            double dy = newy - (double.IsNaN(oldy) ? 0.0 : oldy);

            Point p = new Point();

            // The group moves before its members so its own position is already final while they
            // are shifted.
            base.Move(newpos, useLocation);

            // move all member Parts
            HashSet<Link> suspended = new HashSet<Link>();
            IEnumerable<Part> subgraphparts = FindSubGraphParts();
            foreach (Part part in subgraphparts)
            {
                if (part is Link plink)
                {
                    // Links that were already suspended are remembered so they keep that state
                    // afterwards.
                    if (plink.SuspendsRouting)
                    {
                        suspended.Add(plink);
                    }
                    // to prevent diagram update after each part is dragged,
                    //    only update after whole group has been dragged
                    if (plink.ValidRoute || (!ReferenceEquals(plink.FromNode, this) && !ReferenceEquals(plink.ToNode, this)))
                    {
                        // Suspending routing keeps each link from rerouting while its end nodes
                        // move one at a time.
                        plink.SuspendsRouting = true;
                    }
                }
            }
            foreach (Part part in subgraphparts)
            {
                // Links and link labels are not moved here, because a link shifts its labels along
                // with its points.
                if (!part.IsLinkLike() && !(part is Node pnode && pnode.IsLinkLabel))
                {
                    Point pos = part.Position;
                    Point loc = part.Location;
                    // Position is preferred; Location is used only when Position is not real, and
                    // parts with neither stay where they are.
                    if (pos.IsReal())
                    {
                        p.X = pos.X + dx;
                        p.Y = pos.Y + dy;
                        part.Position = p;
                    }
                    else if (loc.IsReal())
                    {
                        p.X = loc.X + dx;
                        p.Y = loc.Y + dy;
                        part.Location = p;
                    }
                }
            }
#pragma warning disable CA1826 // Do not use Enumerable methods on indexable collections. Instead use the collection directly.
            foreach (Part part in subgraphparts)
            {
                if (part is Link plink)
                {
                    // Restores each link's original suspension state before moving it.
                    plink.SuspendsRouting = suspended.Contains(plink);
                    // to prevent diagram update after each part is dragged,
                    //    only update after whole group has been dragged
                    if (plink.ValidRoute || (!ReferenceEquals(plink.FromNode, this) && !ReferenceEquals(plink.ToNode, this)))
                    {
                        // move all points by hand, relative to new position
                        Point pos = plink.Position;
                        p.X = pos.X + dx;
                        p.Y = pos.Y + dy;
                        // A link without a real position cannot be shifted, so it is rerouted
                        // instead.
                        if (p.IsReal())
                        {
                            plink.Move(p, false);  // shifts all points by (dx,dy)
                        }
                        else
                        {
                            plink.InvalidateRoute();
                        }
                        // After the shift, a link that now crosses a node is rerouted.
                        if (plink.CrossesOverNode())
                        {
                            plink.InvalidateRoute();
                        }
                    }
                }
            }
#pragma warning restore CA1826 // Do not use Enumerable methods on indexable collections. Instead use the collection directly.
        }

        internal bool HasInvalidatedConnectedRoutes
        {
            get { return (_NodeFlags & NodeFlags.HasInvalidatedLinks) != 0; }
            // Toggles only when the current flag differs from value.
            set { if ((_NodeFlags & NodeFlags.HasInvalidatedLinks) != 0 != value) _NodeFlags ^= NodeFlags.HasInvalidatedLinks; }
        }

        internal bool NeedsLocation
        {
            get { return (_NodeFlags & NodeFlags.SubGraphNeedsLocation) != 0; }
            set { if ((_NodeFlags & NodeFlags.SubGraphNeedsLocation) != 0 != value) _NodeFlags ^= NodeFlags.SubGraphNeedsLocation; }
        }

        #endregion
        #region prototype extensions
        #pragma warning disable 1591
        // prototype extensions
        [Undocumented]
        public new Group Add(params GraphObject[] elements) => this.Add<Group>(elements);
        [Undocumented]
        public new Group Add(IEnumerable<GraphObject> elements) => this.Add<Group>(elements);
        [Undocumented]
        public new Group Add(params RowDefinition[] rows) => this.Add<Group>(rows);
        [Undocumented]
        public new Group Add(params ColumnDefinition[] cols) => this.Add<Group>(cols);
        [Undocumented]
        public new Group Bind(params Binding[] bindings) => this.Bind<Group>(bindings);
        [Undocumented]
        public new Group Bind(IEnumerable<Binding> bindings) => this.Bind<Group>(bindings);
        [Undocumented]
        public new Group Bind(string prop, TargetConversion? conv = null, BackConversion? backconv = null) => Bind<Group>(prop, prop, conv, backconv);
        [Undocumented]
        public new Group Bind(string prop, TargetConversion conv, SimpleConversion backconv) => Bind<Group>(prop, prop, conv, backconv);
        [Undocumented]
        public new Group Bind(string prop, SimpleConversion conv, BackConversion? backconv = null) => Bind<Group>(prop, prop, conv, backconv);
        [Undocumented]
        public new Group Bind(string prop, SimpleConversion conv, SimpleConversion backconv) => Bind<Group>(prop, prop, conv, backconv);
        [Undocumented]
        public new Group Bind(string targetprop, string sourceprop, TargetConversion? conv = null, BackConversion? backconv = null) => Bind<Group>(targetprop, sourceprop, conv, backconv);
        [Undocumented]
        public new Group Bind(string targetprop, string sourceprop, TargetConversion conv, SimpleConversion backconv) => Bind<Group>(targetprop, sourceprop, conv, backconv);
        [Undocumented]
        public new Group Bind(string targetprop, string sourceprop, SimpleConversion conv, BackConversion? backconv = null) => Bind<Group>(targetprop, sourceprop, conv, backconv);
        [Undocumented]
        public new Group Bind(string targetprop, string sourceprop, SimpleConversion conv, SimpleConversion backconv) => Bind<Group>(targetprop, sourceprop, conv, backconv);
        [Undocumented]
        public new Group Set(string propertyname, object? value) => this.Set<Group>(propertyname, value);
        [Undocumented]
        public new Group Set(Group obj) => this.Set<Group>(obj);
        [Undocumented]
        public new Group Set(object props) => this.Set<Group>(props);
        [Undocumented]
        public new Group Apply(Action<Group> func) => this.Apply<Group>(func);
        [Undocumented]
        public new Group Trigger(params AnimationTrigger[] triggers) => this.Trigger<Group>(triggers);
        [Undocumented]
        public new Group Trigger(IEnumerable<AnimationTrigger> triggers) => this.Trigger<Group>(triggers);
        [Undocumented]
        public new Group Trigger(string propertyName, (int? duration, Action<Animation> configure, EasingFunction easing)? animationSettings = null, StartCondition? startCondition = null) => Trigger<Group>(propertyName, animationSettings, startCondition);
        #pragma warning restore 1591
        #endregion
    }
}
