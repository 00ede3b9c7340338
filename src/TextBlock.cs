namespace Northwoods.Go
{
    public partial class TextBlock : GraphObject
    {
        internal List<string> _ArrText;
        public Font Font { get; }
        public TextAlign TextAlign { get; }
        public bool IsMultiline { get; }
        public string Text { get; }
    }
}
