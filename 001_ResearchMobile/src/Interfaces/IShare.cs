/*
 * An asynchronous contract to show a share prompt for a file and to check whether that file may be
 * exported.
 */
using System.Threading.Tasks;

namespace ResearchMobile.Interfaces
{
    public interface IShare
    {
        Task Show(string title, string message, string filePath);

        Task<bool> CanExportFilePermissionCheck(string filePath);
    }
}
