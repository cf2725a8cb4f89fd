/*
 * Exposes the current device model string from Xamarin.Essentials.
 */
namespace Dorrivan.Libs.App.SafeAreaInsets
{
    internal class DeviceInfo : IDeviceInfo
    {
        public DeviceInfo()
        {
        }

        public string Model => Xamarin.Essentials.DeviceInfo.Model;
    }
}
