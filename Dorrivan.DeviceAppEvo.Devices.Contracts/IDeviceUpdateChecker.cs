namespace Dorrivan.DeviceAppEvo.Devices.Contracts
{
    using Dorrivan.DeviceAppEvo.Core;

    public interface IDeviceUpdateChecker
    {
        /// <summary>
        /// Whether the device's status is due for an update.
        /// </summary>
        bool ShouldUpdate(Device device);

        void SetIsUpdating(Device device, bool isUpdating);
    }
}
