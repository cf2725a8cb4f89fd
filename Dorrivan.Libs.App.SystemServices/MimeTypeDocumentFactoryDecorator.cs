/*
 * Wraps another document factory and sets MimeType from the file name's extension, looked up in a
 * table the caller supplies.
 */
using Dorrivan.Libs.App.SystemServices.Contracts;
using System.Collections.Generic;
using System.IO;

namespace Dorrivan.Libs.App.SystemServices
{
    public class MimeTypeDocumentFactoryDecorator : IDocumentFactory
    {
        private readonly Dictionary<string, string> _mimeTypeMappings;
        private readonly IDocumentFactory _decoratedDocumentFactory;

        public MimeTypeDocumentFactoryDecorator(IDocumentFactory decoratedDocumentFactory, Dictionary<string, string> mimeTypeMappings)
        {
            _decoratedDocumentFactory = decoratedDocumentFactory;
            _mimeTypeMappings = mimeTypeMappings;
        }

        public Document CreateFromStream(Stream stream, string fileName)
        {
            var document = _decoratedDocumentFactory.CreateFromStream(stream, fileName);
            document.MimeType = GetMimeType(fileName);
            return document;
        }

        private string GetMimeType(string fileName)
        {
            // Path.GetExtension keeps the leading dot, so "scan.pdf" looks up ".pdf"; whether case
            // must match depends on the dictionary's own comparer.
            var extension = Path.GetExtension(fileName);

            if (extension != null && _mimeTypeMappings.ContainsKey(extension))
            {
                return _mimeTypeMappings[extension];
            }

            // Any extension missing from the table falls back to the wildcard type.
            return "*/*";
        }
    }
}
