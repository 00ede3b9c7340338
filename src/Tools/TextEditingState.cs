namespace Northwoods.Go.Tools
{
    public enum TextEditingState
    {
        Invalid
    }
}
