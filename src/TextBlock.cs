namespace Northwoods.Go
{
    public partial class TextBlock : GraphObject
    {
        /// <summary>Whether the user may edit the text in place.</summary>
        public bool Editable { get; set; }
        internal List<string> _ArrText;
        public Font Font { get; }
        public TextAlign TextAlign { get; }
        public bool IsMultiline { get; }
        public string Text { get; }
    }
}
