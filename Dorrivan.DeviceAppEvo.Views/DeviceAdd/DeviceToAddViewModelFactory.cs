using Dorrivan.Libs.App.Configuration.Contracts;
using Device = Dorrivan.DeviceAppEvo.Core.Device;

namespace Dorrivan.DeviceAppEvo.Views.DeviceAdd
{
    /// <summary>
    /// Wraps a device for the assistant, with the device image of its type.
    /// </summary>
    public class DeviceToAddViewModelFactory
    {
        private readonly IConfigDictionary<string> _deviceImagesDictionary;

        public DeviceToAddViewModelFactory([Unity.Dependency("DeviceImagesDictionary")] IConfigDictionary<string> deviceImagesDictionary)
        {
            _deviceImagesDictionary = deviceImagesDictionary;
        }

        public DeviceToAddViewModel CreateFromDevice(Device device)
        {
            return new DeviceToAddViewModel(device, _deviceImagesDictionary[device.TypeShorthand]);
        }
    }
}
