namespace Northwoods.Go
{
    /// <summary>
    /// How a Picture's image is scaled into the Picture's area.
    /// </summary>
    public enum ImageStretch
    {
        /// <summary>Scaled to fill the area exactly, ignoring the aspect ratio.</summary>
        Fill,
        /// <summary>Drawn at its natural size.</summary>
        None,
        /// <summary>Scaled to fit inside the area, keeping the aspect ratio.</summary>
        Uniform,
        /// <summary>Scaled to cover the area, keeping the aspect ratio and clipping the excess.</summary>
        UniformToFill
    }
}
