/*
 * Holds the chosen error code and device type as plain settable strings.
 */
using Dorrivan.Libs.App.DeviceErrors.Contracts;

namespace Dorrivan.Libs.App.DeviceErrors{
    class DeviceErrorFilterStore: IDeviceErrorFilterStore
    {
        public string ErrorCode { get; set; }

        public string DeviceType { get; set; }
    }
}
