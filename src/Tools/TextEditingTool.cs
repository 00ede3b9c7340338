namespace Northwoods.Go.Tools
{
    public partial class TextEditingTool : Tool
    {
        public TextBlock TextBlock { get; }
        public TextEditingState State { get; }
        public bool SelectsTextOnActivate { get; }
        public double MinimumEditorScale { get; }
        public void AcceptText(TextEditingAccept reason) { throw new NotImplementedException(); }
    }
}
