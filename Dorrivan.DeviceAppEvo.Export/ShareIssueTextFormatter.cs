/*
 * Turns an issue report into shareable text, with one localized "Label: value" line per field.
 */
using System.Text;
using Dorrivan.DeviceAppEvo.Export.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;

namespace Dorrivan.DeviceAppEvo.Export
{
    public class ShareIssueTextFormatter : IShareIssueTextFormatter
    {
        private readonly IStringLocalizer _stringLocalizer;

        public ShareIssueTextFormatter(IStringLocalizer stringLocalizer)
        {
            _stringLocalizer = stringLocalizer;
        }

        public string GetShareableText(ShareIssue shareIssue)
        {
            var stringBuilder = new StringBuilder();

            // Device type and error code are always written; the serial number and sender lines
            // appear only when their Has flags are set, in the fixed order below.
            stringBuilder.AppendLine(FormatLine("DeviceType",  shareIssue.DeviceType));
            stringBuilder.AppendLine(FormatLine("ErrorCode", shareIssue.ErrorCode));

            if (shareIssue.HasSerialNumber)
            {
                stringBuilder.AppendLine(FormatLine("SerialNumber", shareIssue.SerialNumber));
            }

            if (shareIssue.HasSenderName)  
            {  
                stringBuilder.AppendLine(FormatLine("SenderName", shareIssue.SenderName));
            }

            if (shareIssue.HasSenderEMail)
            {
                stringBuilder.AppendLine(FormatLine("SenderEMail", shareIssue.SenderEMail));
            }
            
            if(shareIssue.HasSenderPhone)
            {
                stringBuilder.AppendLine(FormatLine("SenderPhone", shareIssue.SenderPhone));
            }

            return stringBuilder.ToString();
        }

        private string FormatLine(string designationKey, string value)
        {
            // The key is looked up in the localizer and joined with ": " to the raw value, so the
            // key ErrorCode with the value E12 gives the localized label, a colon, a space and
            // E12; AppendLine ends each line with the environment's newline.
            return _stringLocalizer.GetString(designationKey) + ": " + value;
        }
    }
}
