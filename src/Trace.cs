namespace Northwoods.Go
{
    internal static partial class Trace
    {
        public static void Debug(string msg) { throw new NotImplementedException(); }
        public static void Error(string msg) { throw new NotImplementedException(); }
        public static void RangeError(object value, string range, Type type, string propertyname) { throw new NotImplementedException(); }
        public static void RangeError(object value, string range, string propertyname) { throw new NotImplementedException(); }
        public static void Warn(string msg) { throw new NotImplementedException(); }
    }
}
