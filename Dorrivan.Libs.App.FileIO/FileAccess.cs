/*
 * Passes file existence checks, whole-file reads and deletions straight through to System.IO.File
 * behind the IFileAccess contract.
 */
using System.IO;
using Dorrivan.Libs.App.FileIO.Contracts;

namespace Dorrivan.Libs.App.FileIO
{
    class FileAccess : IFileAccess
    {
        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public byte[] ReadAllBytes(string path)
        {
            return File.ReadAllBytes(path);
        }

        public void DeleteFile(string path)
        {
            File.Delete(path);
        }
    }
}
