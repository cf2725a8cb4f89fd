namespace Dorrivan.DeviceAppEvo.Views
{
    /// <summary>
    /// Implements custom behaviour for when the physical back button was pressed on the device.
    /// </summary>
    public interface IBackButtonHandler
    {
        /// <summary>
        /// Can this handler handle the back button?
        /// </summary>
        bool CanHandleBackButton { get; }

        /// <summary>
        /// Handles the back button.
        /// </summary>
        void HandleBackButton();
    }
}
