/*
 * Creates writers that render seal checks as localized HTML into a stream the caller supplies.
 */
using System.IO;
using Dorrivan.DeviceAppEvo.Export.PropertyFormatter;
using Dorrivan.DeviceAppEvo.Export.Contracts;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;

namespace Dorrivan.DeviceAppEvo.Export
{
    public class SealCheckWriterFactory : ISealCheckWriterFactory
    {
        private readonly IStringDocumentProvider _htmlTemplateDocumentProvider;
        private readonly ITextLocalizer _textLocalizer;

        public SealCheckWriterFactory(IStringDocumentProvider htmlTemplateDocumentProvider,
                                      ITextLocalizer textLocalizer)
        {
            _htmlTemplateDocumentProvider = htmlTemplateDocumentProvider;
            _textLocalizer = textLocalizer;
        }

        public ISealCheckWriter CreateWriterFromStream(Stream stream)
        {
            // Every call reads the template from the provider again and builds a fresh formatter,
            // field set and property formatter factory, so the next writer sees the current
            // template; the caller keeps ownership of the stream, which must be writable or the
            // writer constructor throws.
            return new StreamSealCheckWriter(stream,
                                             new HtmlSealCheckFormatter(_htmlTemplateDocumentProvider.GetStringDocument(),
                                                                        new TemplateFieldFactory(
                                                                            new SealCheckPropertyFormatterFactory()),
                                                                        _textLocalizer));
        }
    }
}
