namespace Northwoods.Go.Tools
{
    public enum TextEditingAccept
    {
        Enter,
        LostFocus,
        Tab
    }
}
