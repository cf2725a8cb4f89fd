/*
 * Creates zip archives: the parameterless overload starts an empty archive written to memory, and
 * the stream overload opens an existing archive for reading.
 */
using Dorrivan.Libs.App.Compression.Contracts;

using System.IO;

namespace Dorrivan.Libs.App.Compression
{
    internal class ZipArchiveFactory : IZipArchiveFactory
    {
        public ZipArchiveFactory()
        {
        }

        public IZipArchive CreateZipArchive()
        {
            return new ZipArchive();
        }

        public IZipArchive CreateZipArchive(Stream stream)
        {
            return new ZipArchive(stream);
        }
    }
}
