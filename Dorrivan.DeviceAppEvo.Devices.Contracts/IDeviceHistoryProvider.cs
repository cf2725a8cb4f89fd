/*
 * Keeps stored states per device and compares a device with what is stored.
 */
namespace Dorrivan.DeviceAppEvo.Devices.Contracts
{
    using Dorrivan.DeviceAppEvo.Core;

    public interface IDeviceHistoryProvider
    {
        bool HasChangedState(Device device);

        void AddState(Device device);

        void RemoveState(Device device);

        Device GetLastState(Device device);

        bool HasAnyStoredStates(Device device);

        /// <summary>
        /// Callers may pass zero or more states to filter by, thanks to params.
        /// </summary>
        Device[] GetDeviceHistory(Device device, params DeviceState[] statesToFilterFor);

        void UpdateLastState(Device device);
    }
}
