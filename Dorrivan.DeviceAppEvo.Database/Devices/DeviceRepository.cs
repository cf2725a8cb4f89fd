/*
 * Stores and reads devices in the data database, matching rows by serial number. Saving is an
 * upsert: a lookup by serial number decides between insert and update, and reading converts every
 * stored row back to a Device. Listing first checks that the database file exists, so it never
 * opens a connection on a missing file.
 */
namespace Dorrivan.DeviceAppEvo.Database.Devices
{
    using System.Linq;
    using System.Threading.Tasks;
    using Contracts;
    using Core;
    using Dorrivan.Libs.App.SystemServices.Contracts;
    using SQLite;
    using Unity;

    /// <inheritdoc />
    public class DeviceRepository : IDeviceRepository
    {
        private readonly IDatabase _database;

        private readonly ITimestampProvider _timestampProvider;

        /// <summary>
        /// The named dependency selects the retrying data database registered by DatabaseModule.
        /// </summary>
        public DeviceRepository([Dependency("DataDatabase")] IDatabase database, ITimestampProvider timestampProvider)
        {
            _database = database;
            _timestampProvider = timestampProvider;
        }

        /// <inheritdoc />
        public void DeleteDevice(Device device)
        {
            var connection = _database.GetConnection();
            // Deletes every row whose serial number matches; an unknown serial number deletes
            // nothing.
            connection
                .Table<DeviceDataObject>()
                .Delete(d => d.SerialNumber == device.SerialNumber);
        }

        /// <inheritdoc />
        public async Task<Device[]> GetAllDevicesAsync()
        {
            // Checking existence first avoids GetConnection, which would create the file and its
            // tables only to return nothing.
            if (await IsDatabaseExistingAsync())
            {
                return GetDevicesFromDatabase();
            }

            return GetEmptyDevices();
        }

        /// <inheritdoc />
        public void SaveDevice(Device device)
        {
            var connection = _database.GetConnection();
            var deviceDataObject = connection
                .Table<DeviceDataObject>()
                .Where(d => d.SerialNumber == device.SerialNumber)
                .FirstOrDefault();

            if (deviceDataObject == null)
            {
                // On insert, a blank or whitespace designation is replaced by the type shorthand,
                // so designation "" with shorthand "X1" stores "X1". Both timestamps come from the
                // provider.
                connection.Insert(new DeviceDataObject
                {
                    Designation = string.IsNullOrWhiteSpace(device.Designation) ? device.TypeShorthand : device.Designation,
                    IpAddress = device.IpAddress,
                    SerialNumber = device.SerialNumber,
                    Timestamp = _timestampProvider.GetTimestamp(),
                    TimestampAdded = _timestampProvider.GetTimestamp(),
                    DeviceType = device.TypeShorthand,
                    Ordinal = device.Ordinal,
                });
            }
            else
            {
                // The update keeps the existing Id so the row is replaced in place. Unlike insert,
                // the designation is written as given and TimestampAdded comes from the caller's
                // Device; only Timestamp is refreshed.
                connection.Update(new DeviceDataObject
                {
                    Id = deviceDataObject.Id,
                    Designation = device.Designation,
                    IpAddress = device.IpAddress,
                    SerialNumber = device.SerialNumber,
                    Timestamp = _timestampProvider.GetTimestamp(),
                    TimestampAdded = device.TimestampAdded,
                    DeviceType = device.TypeShorthand,
                    Ordinal = device.Ordinal,
                });
            }
        }

        private Device[] GetDevicesFromDatabase()
        {
            var connection = _database.GetConnection();

            var allDevices = connection.Table<DeviceDataObject>();

            // ToList runs the query first, because ToDevice cannot be translated to SQL and must
            // run in memory.
            var result = allDevices
                .ToList()
                .Select(arg => ToDevice(arg))
                .ToArray();

            return result;
        }

        private Device ToDevice(DeviceDataObject dataObject)
        {
            var result = new Device
            {
                Designation = dataObject.Designation,
                IpAddress = dataObject.IpAddress,
                SerialNumber = dataObject.SerialNumber,
                Timestamp = dataObject.Timestamp,
                TypeShorthand = dataObject.DeviceType,
                Ordinal = dataObject.Ordinal,
                TimestampAdded = dataObject.TimestampAdded,
            };

            return result;
        }

        private Device[] GetEmptyDevices()
        {
            return new Device[] { };
        }

        private async Task<bool> IsDatabaseExistingAsync()
        {
            return await _database.ExistsAsync();
        }
    }
}
