namespace Northwoods.Go
{
    internal partial class ContextSkiaSharpBase
    {
        public static Size MeasureText(string str, Font font) { throw new NotImplementedException(); }
    }
}
