namespace Northwoods.Go
{
    public partial class Part : Panel
    {
        public Group ContainingGroup { get; set; }
        internal static IEnumerable<Part> FindUnnestedNodes(IEnumerable<Part> coll) { throw new NotImplementedException(); }
        internal static void GatherCollection(HashSet<Part> coll, Part part, bool includeLinks, int level, bool recurse, Func<Part, bool>? pred) { throw new NotImplementedException(); }
        internal virtual void DeleteCascade() { throw new NotImplementedException(); }
        internal void InvalidateContainingGroup() { throw new NotImplementedException(); }
        public bool IsMemberOf(Group g) { throw new NotImplementedException(); }
        public void InvalidateLayout(LayoutConditions condition) { throw new NotImplementedException(); }
    }
}
