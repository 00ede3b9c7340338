namespace Northwoods.Go
{
    /// <summary>
    /// Measures text in a current font.
    /// </summary>
    public interface ITextInfo
    {
        /// <summary>The size of the string drawn in the current font.</summary>
        Size MeasureText(string str);
        /// <summary>The current font.</summary>
        Font GetFont();
        /// <summary>Sets the current font.</summary>
        void SetFont(Font font);
    }
}
