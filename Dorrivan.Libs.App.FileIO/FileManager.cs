/*
 * Checks file existence asynchronously by running File.Exists on the thread pool through Task.Run.
 */
using System.IO;
using System.Threading.Tasks;
using Dorrivan.Libs.App.FileIO.Contracts;

namespace Dorrivan.Libs.App.FileIO
{
    public class FileManager : IFileManager
    {
        public async Task<bool> ExistsAsync(string filePath)
        {
            return await Task.Run(() => File.Exists(filePath));
        }
    }
}
