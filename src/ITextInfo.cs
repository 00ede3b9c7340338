namespace Northwoods.Go
{
    public interface ITextInfo
    {

    }
}
