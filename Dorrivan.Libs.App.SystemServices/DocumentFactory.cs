/*
 * Wraps a caller's stream and file name in a Document without reading or copying the stream;
 * MimeType is left unset here.
 */
using Dorrivan.Libs.App.SystemServices.Contracts;
using System.IO;

namespace Dorrivan.Libs.App.SystemServices
{
    public class DocumentFactory : IDocumentFactory
    {
        public DocumentFactory()
        {
        }

        public Document CreateFromStream(Stream stream, string fileName)
        {
            return new Document
            {
                FileName = fileName,
                Stream = stream
            };
        }
    }
}
