namespace Northwoods.Go
{
    public enum StartCondition
    {
        Immediate
    }
}
