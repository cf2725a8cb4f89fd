/*
 * Wraps the .NET zip archive in one of two modes: building a new archive in a memory buffer, or
 * reading entries from a stream the caller supplies. A built archive takes entries through
 * AddFileAsync and is finished with CloseAndGetStream, which returns the buffer.
 */
using Dorrivan.Libs.App.Compression.Contracts;

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Compression
{
    internal class ZipArchive : IZipArchive
    {
        private readonly System.IO.Compression.ZipArchive _zipArchive;
        private readonly Stream _stream;

        public ZipArchive()
        {
            _stream = new MemoryStream();
            // leaveOpen is true, so disposing the archive later keeps the memory stream readable.
            _zipArchive = new System.IO.Compression.ZipArchive(_stream, ZipArchiveMode.Create, true);
        }

        public ZipArchive(Stream stream)
        {
            _stream = stream;
            _zipArchive = new System.IO.Compression.ZipArchive(stream, ZipArchiveMode.Read);
        }

        /// <summary>
        /// Disposing writes the archive's final records, so the returned stream is only complete
        /// after this call; the archive can take no more entries afterwards.
        /// </summary>
        public Stream CloseAndGetStream()
        {
            _zipArchive.Dispose();
            _stream.Seek(0, SeekOrigin.Begin);
            return _stream;
        }

        public async Task AddFileAsync(string fileName, Stream stream)
        {
            var zipEntry = _zipArchive.CreateEntry(fileName, CompressionLevel.Optimal);
            using (var entryStream = zipEntry.Open())
            {
                await stream.CopyToAsync(entryStream);
            }
        }

        public IZipArchiveFile[] GetAllFiles()
        {
            var files = new List<IZipArchiveFile>();
            foreach (var zipArchiveEntry in _zipArchive.Entries)
            {
                // The entry is opened only when the file's Stream is first read, not here.
                files.Add(new ZipArchiveFile(zipArchiveEntry.FullName, () => zipArchiveEntry.Open()));
            }

            return files.ToArray();
        }
    }
}
