/*
 * Contract for handing an action over to be run on the main thread.
 */
namespace Dorrivan.Libs.App.SystemServices.Contracts {
    
    public interface IDispatcher {
    	void Dispatch(System.Action actionToRunOnMainThread);
    }
}
