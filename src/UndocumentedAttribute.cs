namespace Northwoods.Go
{
    public partial class UndocumentedAttribute : System.Attribute
    {

    }
}
