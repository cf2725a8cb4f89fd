/*
 * Defines turning a ShareIssue into one string of shareable text.
 */
namespace Dorrivan.DeviceAppEvo.Export.Contracts
{
    public interface IShareIssueTextFormatter
    {
        string GetShareableText(ShareIssue shareIssue);
    }
}
