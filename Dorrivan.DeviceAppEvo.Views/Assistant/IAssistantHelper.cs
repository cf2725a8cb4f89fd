namespace Dorrivan.DeviceAppEvo.Views.Assistant
{
    /// <summary>
    /// Ends the assistant: LeaveAssistant closes it, LeavingAssistant only resets its state for a
    /// caller that navigates back by itself.
    /// </summary>
    public interface IAssistantHelper
    {
        void LeaveAssistant();
        void LeavingAssistant();
    }
}
