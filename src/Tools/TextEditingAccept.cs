namespace Northwoods.Go.Tools
{
    /// <summary>
    /// Why the text editor accepts its text.
    /// </summary>
    public enum TextEditingAccept
    {
        /// <summary>The Enter key in a single-line editor.</summary>
        Enter,
        /// <summary>The editor lost the focus.</summary>
        LostFocus,
        /// <summary>The Tab key.</summary>
        Tab
    }
}
