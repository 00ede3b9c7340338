namespace Northwoods.Go
{
    public partial class Overview : Diagram
    {
        public Diagram Observed { get; set; }
    }
}
