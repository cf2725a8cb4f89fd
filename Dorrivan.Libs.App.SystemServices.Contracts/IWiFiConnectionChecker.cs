/*
 * Contract reporting synchronously whether the device is connected over WiFi.
 */
namespace Dorrivan.Libs.App.SystemServices.Contracts {
    
    public interface IWiFiConnectionChecker {
    	bool IsConnected();
    }
}
