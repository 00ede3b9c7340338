/*
 * Declares an interface with no members, so any class can implement it.
 */
namespace Northwoods.Go
{
    public interface IHostInfo
    {

    }
}
