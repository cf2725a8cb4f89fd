/*
 * Starts device discovery when the app initializes, unless demo mode is switched on in the
 * application's persisted properties. The demo mode flag counts only when the stored value is a
 * bool that is true. A missing key or a value of any other type means discovery starts.
 */
using Dorrivan.DeviceAppEvo.Communication.Contracts;
using Dorrivan.DeviceAppEvo.Core;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Initializer
{
    class DeviceDiscovererInitializer : IInitializer
    {
        private readonly IDeviceDiscoverer _deviceDiscoverer;

        public DeviceDiscovererInitializer(IDeviceDiscoverer deviceDiscoverer)
        {
            _deviceDiscoverer = deviceDiscoverer;
        }

        public void Initialize()
        {
            if (TryGetDemoModeEnabled())
            {
                return;
            }
            
            // The null-conditional call skips discovery when no discoverer was injected.
            _deviceDiscoverer?.StartDeviceDiscovery();
        }

        private bool TryGetDemoModeEnabled()
        {
            bool hasKey = Application.Current.Properties.TryGetValue(Constants.EnableDemoModePropertyName, out object value);

            if (!hasKey)
            {
                return false;
            }
            
            if (!(value is bool))
            {
                return false;
            }

            return (bool) value;
        }
    }
}
