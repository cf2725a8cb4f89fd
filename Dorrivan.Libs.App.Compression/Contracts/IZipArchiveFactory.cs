using System.IO;

namespace Dorrivan.Libs.App.Compression.Contracts
{
    public interface IZipArchiveFactory
    {
        /// <summary>
        /// A new, empty archive to add files to.
        /// </summary>
        IZipArchive CreateZipArchive();

        /// <summary>
        /// The archive held in the stream, to read its files.
        /// </summary>
        IZipArchive CreateZipArchive(Stream stream);
    }
}
