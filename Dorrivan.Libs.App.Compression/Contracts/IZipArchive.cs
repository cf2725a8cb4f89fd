using System.IO;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Compression.Contracts
{
    public interface IZipArchive
    {
        /// <summary>
        /// Completes a new archive and returns its bytes, read from the start.
        /// </summary>
        Stream CloseAndGetStream();

        Task AddFileAsync(string fileName, Stream stream);

        IZipArchiveFile[] GetAllFiles();
    }
}
