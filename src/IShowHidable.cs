namespace Northwoods.Go
{
    public interface IShowHidable
    {

    }
}
