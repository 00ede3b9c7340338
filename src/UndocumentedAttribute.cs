namespace Northwoods.Go
{
    /// <summary>
    /// Marks a public member that is plumbing rather than part of the documented API.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public partial class UndocumentedAttribute : System.Attribute
    {
    }
}
