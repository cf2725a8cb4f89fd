/*
 * Synchronous existence checks, reads and deletes of files given by path.
 */
namespace Dorrivan.Libs.App.FileIO.Contracts
{
    public interface IFileAccess
    {
        bool FileExists(string path);

        byte[] ReadAllBytes(string path);

        void DeleteFile(string path);
    }
}
