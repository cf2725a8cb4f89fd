/*
 * Projects each mapping to its Shorthand, keeping input order and any duplicates, and returns them
 * as an array.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrivan.DeviceAppEvo.Devices.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    class DeviceMappingsToDeviceTypeShorthandsConverter
    {
        public DeviceMappingsToDeviceTypeShorthandsConverter()
        {
        }

        public string[] ConvertToDeviceTypes(IEnumerable<DeviceTypeMapping> mappings)
        {
            return mappings.Select(mapping => mapping.Shorthand).ToArray();
        }
    }
}
