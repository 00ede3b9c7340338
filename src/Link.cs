namespace Northwoods.Go
{
    public partial class Link : Part
    {
        internal LinkBundle _Bundle;
        internal List<Point> _SavedRoute;
        internal static double _EndSegmentStep;
        public GraphObject FromPort { get; }
        public GraphObject ToPort { get; }
        public IEnumerable<Node> LabelNodes { get; }
        public IEnumerable<Point> Points { get; }
        public Node FromNode { get; }
        public Node ToNode { get; }
        public bool IsOrthogonal { get; }
        public bool SuspendsRouting { get; set; }
        public bool ValidRoute { get; }
        internal bool CrossesOverNode() { throw new NotImplementedException(); }
        internal void ArrangeBundledLinks(List<Link> links, bool smooth) { throw new NotImplementedException(); }
        internal void RestoreSavedRoute() { throw new NotImplementedException(); }
        public Point ComputeOtherPoint(Node othernode, GraphObject otherport) { throw new NotImplementedException(); }
        public Spot ComputeSpot(bool from, GraphObject port) { throw new NotImplementedException(); }
        public double ComputeEndSegmentLength(Node node, GraphObject port, Spot spot, bool from) { throw new NotImplementedException(); }
        public double ComputeThickness() { throw new NotImplementedException(); }
        public void InvalidateRoute() { throw new NotImplementedException(); }
    }
}
