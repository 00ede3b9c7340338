/*
 * Stores a drag point plus an internal shifted point, and pairs a part with its own drag info and
 * its group's drag info.
 */
namespace Northwoods.Go
{
    public class DraggingInfo
    {
        public DraggingInfo(Point pt = default)
        {
            Point = pt;
            Shifted = default;
        }

        public Point Point { get; set; }
        internal Point Shifted { get; set; }
    }

    internal class DraggingNodeInfoPair
    {
        public Part Node { get; set; }
        public DraggingInfo Info { get; set; }
        public DraggingInfo GroupInfo { get; set; }

        public DraggingNodeInfoPair(Part node, DraggingInfo info, DraggingInfo groupinfo)
        {
            Node = node;
            Info = info;
            GroupInfo = groupinfo;
        }
    }


}
