namespace Northwoods.Go
{
    internal static partial class Util
    {
        public static bool IsFinite(double d) { throw new NotImplementedException(); }
    }
}
