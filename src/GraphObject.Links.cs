namespace Northwoods.Go
{
    public partial class GraphObject
    {
        public string PortId { get; }
    }
}
