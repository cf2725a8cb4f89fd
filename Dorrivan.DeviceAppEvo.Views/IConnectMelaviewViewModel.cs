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
        /// The page shows the message, so it is read as well as written.
        /// </summary>
        string ErrorMessage { get; set; }
        void OnMelaviewConnectionAttemptStarted();
        void OnMelaviewConnectionSuccessful();
        /// <summary>
        /// Receives a key rather than display text, so the view model can resolve it to a message.
        /// </summary>
        void OnMelaviewConnectionFailed(string errorKey);
        void OnMelaviewConnectionAttemptCanceled();
    }
}
