namespace Northwoods.Go
{
    public enum ImageStretch
    {
        Fill,
        None,
        Uniform,
        UniformToFill
    }
}
