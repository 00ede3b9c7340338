namespace Northwoods.Go
{
    public partial class PanelLayout
    {
        public virtual void Arrange(Panel panel, IList<GraphObject> children, Rect union) { throw new NotImplementedException(); }
        public virtual void Measure(Panel panel, double width, double height, IList<GraphObject> children, ref Rect union, double minw, double minh) { throw new NotImplementedException(); }
    }
}
