/*
 * Declares a handler taking an event code and device type, plus an error enum whose default is
 * None.
 */
namespace Dorrivan.DeviceAppEvo.Views
{
    public delegate void FindIssueHandler(string eventCode, string deviceType);

    public enum FindIssueError
    {
        None,
        ErrorCodeNotFound,
        ErrorNotUnique,
        InvalidQrCode
    }
}
