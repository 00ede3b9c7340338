namespace Northwoods.Go
{
    internal static class Util
    {
        /// <summary>True if d is neither NaN nor infinite.</summary>
        public static bool IsFinite(double d) { return !double.IsNaN(d) && !double.IsInfinity(d); }

        /// <summary>True if a and b differ by less than a small tolerance (or are equal, including NaN with NaN).</summary>
        internal static bool NearlyEqual(double a, double b, double eps = 0.5e-6)
        {
            if (a.Equals(b)) return true;
            return Math.Abs(a - b) < eps;
        }
    }
}
