namespace Dorrivan.DeviceAppEvo.Database.Contracts
{
    using System.Threading.Tasks;
    using Core;

    /// <summary>
    /// Stores the devices the user added, identified by serial number.
    /// </summary>
    public interface IDeviceRepository
    {
        /// <summary>
        /// Returns the stored devices; an empty array while no database file exists.
        /// </summary>
        Task<Device[]> GetAllDevicesAsync();

        /// <summary>
        /// Inserts the device, or updates the stored one with the same serial number.
        /// </summary>
        void SaveDevice(Device device);

        /// <summary>
        /// Deletes the stored device with the same serial number.
        /// </summary>
        void DeleteDevice(Device device);
    }
}
