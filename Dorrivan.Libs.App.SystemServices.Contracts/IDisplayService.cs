/*
 * Contract reporting whether the display is currently in landscape orientation.
 */
namespace Dorrivan.Libs.App.SystemServices.Contracts {
    
    public interface IDisplayService {
    	bool IsLandscape();
    }
}
