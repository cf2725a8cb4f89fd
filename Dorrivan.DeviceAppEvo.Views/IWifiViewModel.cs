/*
 * Settable Wi-Fi availability flag that other code can write into.
 */
namespace Dorrivan.DeviceAppEvo.Views
{
    public interface IWifiViewModel
    {
        bool WifiAvailable
        {
            get; set;
        }
    }
}
