namespace Northwoods.Go.Layouts
{
    public partial class Layout
    {
        public Layout() { }
        public Diagram Diagram { get; set; }
        public Group Group { get; set; }
        public Layout Copy() { throw new NotImplementedException(); }
    }
}
