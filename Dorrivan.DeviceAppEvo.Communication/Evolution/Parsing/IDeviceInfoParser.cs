/*
 * Contract for reading a device from a stream of device information.
 */
using System.IO;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing
{
    public interface IDeviceInfoParser
    {
        Device ParseFromStream(Stream stream);
    }
}
