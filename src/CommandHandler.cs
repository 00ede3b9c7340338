namespace Northwoods.Go
{
    public partial class CommandHandler
    {
        /// <summary>
        /// Returns true if the part may become a member of the group (or, for a null group, a top-level part):
        /// a group cannot join itself or one of its own members, and the group's MemberValidation must accept the part.
        /// </summary>
        public bool IsValidMember(Group group, Part part)
        {
            if (part == null || ReferenceEquals(group, part) || part is Adornment) return false;
            if (group == null) return true;
            if (part is Group pg && group.IsMemberOf(pg)) return false;
            Func<Group, Part, bool>? valid = group.MemberValidation;
            if (valid != null && !valid(group, part)) return false;
            return true;
        }
    }
}
