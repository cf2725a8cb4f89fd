/*
 * Produces a default designation for a new device. The shorthand is resolved to its full type name
 * through the type mapper, all stored devices are loaded from the repository, and both are passed
 * with the serial number to the unique-designation provider.
 */
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.Database.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    class DeviceDesignatorProvider : IDeviceDesignatorProvider
    {
        private readonly IDeviceRepository _deviceRepository;
        private readonly IUniqueDeviceDesignationProvider _uniqueDeviceDesignationProvider;
        private readonly IDeviceTypeMapper _deviceTypeMapper;

        public DeviceDesignatorProvider(IDeviceRepository deviceRepository, IUniqueDeviceDesignationProvider uniqueDeviceDesignationProvider, IDeviceTypeMapper deviceTypeMapper)
        {
            _deviceRepository = deviceRepository;
            _uniqueDeviceDesignationProvider = uniqueDeviceDesignationProvider;
            _deviceTypeMapper = deviceTypeMapper;
        }

        public async Task<string> GetDesignatorAsync(string deviceTypeShorthand, string deviceSerialNumber)
        {
            // With DeviceTypeMapper registered, an unknown shorthand throws DeviceMappingException
            // here, before the repository is queried.
            DeviceTypeMapping mapping = _deviceTypeMapper.GetMappingByShorthand(deviceTypeShorthand);

            string baseDeviceType = mapping.FullTypeName;
            var devices = await _deviceRepository.GetAllDevicesAsync();
            return _uniqueDeviceDesignationProvider.GetDefaultDeviceDesignation(baseDeviceType, deviceSerialNumber, devices);
        }
    }
}
