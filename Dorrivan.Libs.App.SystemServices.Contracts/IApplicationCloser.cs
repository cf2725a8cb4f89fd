/*
 * Contract with a single parameterless Close call for ending the application.
 */
namespace Dorrivan.Libs.App.SystemServices.Contracts {
    
    public interface IApplicationCloser {
    	void Close();
    }
}
