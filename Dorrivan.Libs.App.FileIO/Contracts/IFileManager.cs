/*
 * Asynchronously checks whether a file exists at the given path.
 */
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.FileIO.Contracts
{
    public interface IFileManager
    {
        Task<bool> ExistsAsync(string filePath);
    }
}
