/*
 * One file read from a zip archive, with its name and contents.
 */
using System.IO;

namespace Dorrivan.Libs.App.Compression.Contracts
{
    public interface IZipArchiveFile
    {
        string FileName { get; }

        Stream Stream { get; }
    }
}
