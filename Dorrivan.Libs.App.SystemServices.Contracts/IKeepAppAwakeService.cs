/*
 * Contract pairing a call to keep the app awake with one to stop.
 */
namespace Dorrivan.Libs.App.SystemServices.Contracts {
    
    public interface IKeepAppAwakeService {
    	void KeepAppAwake();
    	void StopKeepingAppAwake();
    }
}
