namespace Northwoods.Go
{
    public interface IImageManager
    {
        Dictionary<string, ImageElement> PictureMap { get; }
        Task GetImageForURI(string uri, ImageElement pic);
    }
}
