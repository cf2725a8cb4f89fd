/*
 * Shares an issue report as a plain-text document built by the issue text formatter.
 */
using Dorrivan.DeviceAppEvo.Export.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;

namespace Dorrivan.DeviceAppEvo.Export
{
    public class ShareIssueService : IShareIssueService
    {
        private readonly IShareIssueTextFormatter _shareIssueTextFormatter;
        private readonly IDocumentService _documentService;

        public ShareIssueService(IShareIssueTextFormatter shareIssueTextFormatter, 
                                 IDocumentService documentService)
        {
            _shareIssueTextFormatter = shareIssueTextFormatter;
            
            _documentService = documentService;
        }

        public void Share(ShareIssue shareIssue)
        {
            var document = new Document
            {
                Text = _shareIssueTextFormatter.GetShareableText(shareIssue)
            };

            // The document carries only text, so no stream has to be released when sharing ends
            // and the completion callback is empty; no subject is passed.
            _documentService.Share(document, string.Empty, () => { });
        }
    }
}
