namespace Northwoods.Go.Tools
{
    /// <summary>
    /// The states of a <see cref="TextEditingTool"/>.
    /// </summary>
    public enum TextEditingState
    {
        /// <summary>The tool is not editing.</summary>
        None,
        /// <summary>The editor is shown.</summary>
        Active,
        /// <summary>The validation refused the text; the editor stays open.</summary>
        Invalid
    }
}
