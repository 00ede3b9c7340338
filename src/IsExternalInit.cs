namespace System.Runtime.CompilerServices
{
    // net48 lacks this marker type, which the compiler needs for init accessors.
    internal static class IsExternalInit { }
}
