using System.Collections.Generic;

namespace Northwoods.Go
{
    /// <summary>
    /// Holds optional image settings, each null by default except Padding, which starts as
    /// Margin(1), and ShowTemporary, which starts false.
    /// </summary>
    public class ImageDataProperties
    {

        public Size? Size { get; set; } = null;
        public double? Scale { get; set; } = null;
        public Size? MaxSize { get; set; } = null;
        public Point? Position { get; set; } = null;
        public IEnumerable<Part>? Parts { get; set; } = null;

        public Margin Padding { get; set; } = new Margin(1);

        public string? Background { get; set; } = null;

        public bool ShowTemporary { get; set; } = false;
        public bool? ShowGrid { get; set; } = null;

    }

}
