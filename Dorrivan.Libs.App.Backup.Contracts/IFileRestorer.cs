/*
 * Writes a restored stream back to the given relative file path.
 */
using System.IO;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Backup.Contracts
{
    public interface IFileRestorer
    {
        Task RestoreFileAsync(string relativeFilePath, Stream stream);
    }
}
