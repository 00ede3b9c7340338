namespace Northwoods.Go
{
    /// <summary>Loads the images of Pictures and caches them by source.</summary>
    public interface IImageManager
    {
        /// <summary>The loaded image elements, by source.</summary>
        Dictionary<string, ImageElement> PictureMap { get; }
        /// <summary>Loads the image of the source into the element.</summary>
        Task GetImageForURI(string uri, ImageElement pic);
    }
}
