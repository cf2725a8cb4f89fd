/*
 * Holds settable issue and sender details that IShareIssueService and IShareIssueTextFormatter
 * take as input.
 */
namespace Dorrivan.DeviceAppEvo.Export.Contracts
{
    public class ShareIssue
    {
        public string DeviceType { get; set; }
        public string ErrorCode { get; set; }
        public string SerialNumber { get; set; }
        public string SenderName { get; set; }
        public string SenderEMail { get; set; }
        public string SenderPhone { get; set; }

        /// <summary>
        /// Each Has flag is false for null, empty or whitespace-only text, so a SenderName of "  "
        /// counts as absent.
        /// </summary>
        public bool HasSenderName => !string.IsNullOrWhiteSpace(SenderName);
        public bool HasSenderEMail => !string.IsNullOrWhiteSpace(SenderEMail);
        public bool HasSenderPhone => !string.IsNullOrWhiteSpace(SenderPhone);
        public bool HasSerialNumber => !string.IsNullOrWhiteSpace(SerialNumber);
    }
}
