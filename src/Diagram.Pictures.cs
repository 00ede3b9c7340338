namespace Northwoods.Go
{
    public partial class Diagram
    {
        internal Dictionary<string, List<Picture>> _PicturesMap;
        internal HashSet<Picture> _PicturesToInvalidate;
        internal static IImageManager _ImageManager;
        internal void ForgetPicture(Picture pic) { throw new NotImplementedException(); }
        internal void RememberPicture(Picture pic) { throw new NotImplementedException(); }
    }
}
