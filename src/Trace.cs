namespace Northwoods.Go
{
    /// <summary>
    /// The library's messages: Error, Warn and Debug write to System.Diagnostics.Trace (and Error and
    /// Warn also to the console's error stream) and go on; RangeError throws.
    /// </summary>
    internal static class Trace
    {
        /// <summary>Writes a debugging message.</summary>
        public static void Debug(string msg) { System.Diagnostics.Trace.WriteLine("Debug: " + msg); }

        /// <summary>Reports an error and goes on.</summary>
        public static void Error(string msg) { _Write("Error: " + msg); }

        /// <summary>Reports a warning and goes on.</summary>
        public static void Warn(string msg) { _Write("Warning: " + msg); }

        /// <summary>Throws an ArgumentOutOfRangeException for a value of type.propertyname outside range.</summary>
        public static void RangeError(object value, string range, Type type, string propertyname)
        {
            RangeError(value, range, (type != null ? type.Name + "." : "") + propertyname);
        }

        /// <summary>Throws an ArgumentOutOfRangeException for a value of propertyname outside range.</summary>
        public static void RangeError(object value, string range, string propertyname)
        {
            var msg = propertyname + " value is not in the range " + range + ": " + (value ?? "null");
            _Write("Error: " + msg);
            throw new ArgumentOutOfRangeException(propertyname, value, msg);
        }

        private static void _Write(string msg)
        {
            System.Diagnostics.Trace.WriteLine(msg);
            Console.Error.WriteLine(msg);
        }
    }
}
