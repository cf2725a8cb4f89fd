using System;

namespace Dorrivan.DeviceAppEvo.Views
{
    /// <summary>
    /// Connection attempt lifecycle: started, then exactly one of successful, failed or canceled is
    /// reported.
    /// </summary>
    public interface IConnectMelaviewViewModel
    {
        event Action<string> IpAddressesScanned;
        event Action<string> IpAddressEntered;
        event Action CancelConnectionAttempt;
        /// <summary>
        /// Write-only, so the view model decides how the message is shown.
        /// </summary>
        string ErrorMessage { set; }
        void OnMelaviewConnectionAttemptStarted();
        void OnMelaviewConnectionSuccessful();
        /// <summary>
        /// Receives a key rather than display text, so the view model can resolve it to a message.
        /// </summary>
        void OnMelaviewConnectionFailed(string errorKey);
        void OnMelaviewConnectionAttemptCanceled();
    }
}
