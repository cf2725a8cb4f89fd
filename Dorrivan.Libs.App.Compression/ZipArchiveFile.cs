/*
 * Pairs an archive entry's name with its content, calling the supplied factory only on the first
 * read of Stream and returning that same stream afterwards.
 */
using Dorrivan.Libs.App.Compression.Contracts;

using System;
using System.IO;

namespace Dorrivan.Libs.App.Compression
{
    internal class ZipArchiveFile : IZipArchiveFile
    {
        private readonly Lazy<Stream> _lazyStream;

        public ZipArchiveFile(string fileName, Func<Stream> streamFactory)
        {
            FileName = fileName;
            _lazyStream = new Lazy<Stream>(streamFactory);
        }

        public string FileName { get; }

        public Stream Stream => _lazyStream.Value;
    }
}
