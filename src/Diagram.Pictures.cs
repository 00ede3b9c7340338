namespace Northwoods.Go
{
    public partial class Diagram
    {
        #region pictures
        // The Pictures of this diagram by their element's source, so a loaded element can reach them.
        internal Dictionary<string, List<Picture>> _PicturesMap = new Dictionary<string, List<Picture>>();
        // Pictures whose element has loaded since the last update; they are measured again then.
        internal HashSet<Picture> _PicturesToInvalidate = new HashSet<Picture>();

        private static IImageManager _ImageManagerInstance;

        /// <summary>
        /// The image loader and cache shared by all diagrams, made on first use.
        /// </summary>
        internal static IImageManager _ImageManager => _ImageManagerInstance ??= new WinForms.ImageManager();

        /// <summary>
        /// Records the Picture under its element's source; while the element is still loading,
        /// also records this diagram on the element so the load can reach the Picture.
        /// </summary>
        internal void RememberPicture(Picture pic)
        {
            var elt = pic.Element;
            if (elt == null) return;
            var src = elt.Src ?? "";
            lock (_PicturesMap)
            {
                if (!_PicturesMap.TryGetValue(src, out var pics)) _PicturesMap[src] = pics = new List<Picture>();
                if (!pics.Contains(pic)) pics.Add(pic);
            }
            if (!elt.IsComplete)
            {
                if (elt._Diagrams == null) elt._Diagrams = new HashSet<Diagram>();
                elt._Diagrams.Add(this);
            }
        }

        /// <summary>
        /// Removes the Picture from the record of its element's source.
        /// </summary>
        internal void ForgetPicture(Picture pic)
        {
            var elt = pic.Element;
            if (elt == null) return;
            var src = elt.Src ?? "";
            lock (_PicturesMap)
            {
                if (_PicturesMap.TryGetValue(src, out var pics))
                {
                    pics.Remove(pic);
                    if (pics.Count == 0) _PicturesMap.Remove(src);
                }
            }
        }

        /// <summary>
        /// Remembers (or forgets) every Picture in the visual tree of obj; call it when a part is
        /// added to (or removed from) this diagram. A remembered Picture whose element has already
        /// loaded is queued to be measured again.
        /// </summary>
        internal void _RememberPictures(GraphObject obj, bool remember)
        {
            if (obj is Picture pic)
            {
                if (remember)
                {
                    RememberPicture(pic);
                    pic.CheckLoadStatus();
                }
                else
                {
                    ForgetPicture(pic);
                }
            }
            else if (obj is Panel panel && panel.Elements != null)
            {
                foreach (var e in panel.Elements) _RememberPictures(e, remember);
            }
        }

        /// <summary>
        /// Measures again the Pictures whose images have loaded; call it at the start of an update.
        /// </summary>
        internal void _InvalidatePictures()
        {
            Picture[] pics;
            lock (_PicturesToInvalidate)
            {
                if (_PicturesToInvalidate.Count == 0) return;
                pics = _PicturesToInvalidate.ToArray();
                _PicturesToInvalidate.Clear();
            }
            foreach (var pic in pics)
            {
                pic.InvalidateMeasure(true);
            }
        }
        #endregion
    }
}
