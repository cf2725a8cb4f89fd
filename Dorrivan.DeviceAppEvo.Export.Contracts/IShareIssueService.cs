/*
 * Defines sharing a ShareIssue synchronously, with nothing returned to the caller.
 */
namespace Dorrivan.DeviceAppEvo.Export.Contracts
{
    public interface IShareIssueService
    {
        void Share(ShareIssue shareIssue);
    }
}
