namespace Northwoods.Go.WinForms.Properties
{
    /// <summary>
    /// The library's embedded resources, read from the assembly's manifest.
    /// </summary>
    internal static class Resources
    {
        /// <summary>The bytes of the "copy" cursor file.</summary>
        internal static byte[] CopyCursor
        {
            get
            {
                using var s = typeof(Resources).Assembly.GetManifestResourceStream("Northwoods.Go.WinForms.CopyCursor.cur");
                using var ms = new MemoryStream();
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
