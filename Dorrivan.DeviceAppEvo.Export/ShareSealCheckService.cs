/*
 * Shares one or more seal checks as HTML file attachments. Each seal check is rendered into its
 * own memory stream through a writer from the writer factory. Each stream is paired with a file
 * name from the name provider, and the finished list is handed to the document service. The
 * streams stay open while the document service uses them and are disposed in the completion
 * callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Export.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;

namespace Dorrivan.DeviceAppEvo.Export
{
    class ShareSealCheckService : IShareSealCheckService
    {
        private readonly IDocumentService _documentService;
        private readonly ISealCheckFileNameProvider _sealCheckFileNameProvider;
        private readonly ISealCheckWriterFactory _sealCheckWriterFactory;

        public ShareSealCheckService(IDocumentService documentService,
                                     ISealCheckFileNameProvider sealCheckFileNameProvider,
                                     ISealCheckWriterFactory sealCheckWriterFactory)
        {
            _documentService = documentService;
            _sealCheckFileNameProvider = sealCheckFileNameProvider;
            _sealCheckWriterFactory = sealCheckWriterFactory;
        }

        public async Task ShareSealCheck(IEnumerable<SealCheck> sealChecks, string subject, Action onCompleted = null)
        {
            var shareFileObjects = await GetShareFileObjectsAsync(sealChecks);

            // The returned task ends once the documents are built and Share has been called;
            // disposal and onCompleted run only when the document service invokes this callback.
            _documentService.Share(shareFileObjects, subject, () =>
                                                                  {
                                                                      shareFileObjects.ForEach(x => x.Stream.Dispose());
                                                                      onCompleted?.Invoke();
                                                                  });
        }

        private async Task<List<Document>> GetShareFileObjectsAsync(IEnumerable<SealCheck> sealChecks)
        {
            // Seal checks are written one after another, each awaited before the next starts; an
            // empty sequence yields an empty list.
            var sealChecksList = sealChecks.ToList();
            var shareFileObjects = new List<Document>();

            foreach (var sealCheck in sealChecksList)
            {
                shareFileObjects.Add(new Document
                                     {
                                         Stream = await WriteSealCheckToStream(sealCheck),
                                         FileName = _sealCheckFileNameProvider.GetFileName(sealCheck)
                                     });
            }

            return shareFileObjects;
        }

        private async Task<Stream> WriteSealCheckToStream(SealCheck sealCheck)
        {
            Stream stream = new MemoryStream();

            await _sealCheckWriterFactory.CreateWriterFromStream(stream).WriteSealCheckAsync(sealCheck);

            // Writing leaves the position at the end, so the stream is rewound and the document
            // service reads it from the first byte.
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }
    }
}
