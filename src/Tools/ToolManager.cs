namespace Northwoods.Go.Tools
{
    public partial class ToolManager
    {
        public DraggingTool DraggingTool { get; }
        public Tool FindTool(string name) { throw new NotImplementedException(); }
    }
}
