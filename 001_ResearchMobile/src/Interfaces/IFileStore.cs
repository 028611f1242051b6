/*
 * A contract for a service that returns a file path as a string.
 */
namespace ResearchMobile.Interfaces
{
    public interface IFileStore
    {
        string GetFilePath();
    }
}
