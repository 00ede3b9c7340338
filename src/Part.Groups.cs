namespace Northwoods.Go
{
    public partial class Part : Panel
    {
        #region group membership

        private Group? _ContainingGroup = null;

        /// <summary>
        /// Gets or sets the <see cref="Group"/> that this part is a member of, or null if it is a top-level part.
        /// </summary>
        public Group ContainingGroup
        {
            get { return _ContainingGroup; }
            set
            {
                Group? old = _ContainingGroup;
                if (ReferenceEquals(old, value)) return;
                // a group cannot contain itself, directly or through its members
                if (value != null && (ReferenceEquals(value, this) || (this is Group g && value.IsMemberOf(g))))
                {
                    Trace.Error("Cannot make a Group a member of itself or of one of its members: " + this);
                    return;
                }
                InvalidateLayout(LayoutConditions.Hidden);
                _ContainingGroup = value;
                old?.RemoveMemberInternal(this);
                value?.AddMemberInternal(this);
                InvalidateLayout(LayoutConditions.Hidden);
                RaiseChanged(nameof(ContainingGroup), old, value);
            }
        }

        /// <summary>
        /// Returns true if this part is a member of the given group, directly or through nested groups.
        /// </summary>
        public bool IsMemberOf(Group g)
        {
            if (g == null) return false;
            Group? grp = _ContainingGroup;
            while (grp != null)
            {
                if (ReferenceEquals(grp, g)) return true;
                grp = grp._ContainingGroup;
            }
            return false;
        }

        // a member's bounds changed: the containing group's placeholder has to measure again
        internal void InvalidateContainingGroup()
        {
            _ContainingGroup?.Placeholder?.InvalidateMeasure(false);
        }

        // the part is being removed from its diagram: it leaves its containing group
        internal virtual void DeleteCascade()
        {
            ContainingGroup = null;
        }

        // the parts of coll that are not members (at any depth) of a group that is also in coll
        internal static IEnumerable<Part> FindUnnestedParts(IEnumerable<Part> coll)
        {
            HashSet<Part> all = new HashSet<Part>(coll);
            List<Part> found = new List<Part>();
            foreach (Part p in all)
            {
                bool nested = false;
                for (Group? g = p._ContainingGroup; g != null; g = g._ContainingGroup)
                {
                    if (all.Contains(g)) { nested = true; break; }
                }
                if (!nested) found.Add(p);
            }
            return found;
        }

        // adds part and, for a group, its members (links only if includeLinks; nested groups'
        // members only if recurse) that pred accepts
        internal static void GatherCollection(HashSet<Part> coll, Part part, bool includeLinks, int level, bool recurse, Func<Part, bool>? pred)
        {
            if (part == null || coll.Contains(part)) return;
            if (pred != null && !pred(part)) return;
            coll.Add(part);
            if (part is Group g && (level == 0 || recurse))
            {
                foreach (Part mem in g.MemberParts)
                {
                    if (!includeLinks && mem is Link) continue;
                    GatherCollection(coll, mem, includeLinks, level + 1, recurse, pred);
                }
            }
        }

        #endregion

        #region layout

        /// <summary>
        /// Invalidates the <see cref="Layout"/> responsible for this part: its containing group's layout,
        /// or for a top-level part its diagram's layout.
        /// </summary>
        public void InvalidateLayout(LayoutConditions condition)
        {
            Layout? layout = _ContainingGroup != null ? _ContainingGroup.Layout : Diagram?.Layout;
            layout?.InvalidateLayout();
        }

        #endregion
    }
}
