namespace Northwoods.Go
{
    /// <summary>
    /// How drawing combines with what is already on the surface.
    /// </summary>
    public enum CompositeOperation
    {
        /// <summary>New drawing goes over what is there (the default).</summary>
        SourceOver,
        /// <summary>New drawing replaces what is there.</summary>
        Copy
    }
}
