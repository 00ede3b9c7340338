namespace Northwoods.Go
{
    public partial class Palette : Diagram
    {

    }
}
