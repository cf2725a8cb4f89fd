/*
 * Contract for async internet checks, a callback-based check, and reachability of a given host and
 * port.
 */
namespace Dorrivan.Libs.App.SystemServices.Contracts {
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    
    public interface IInternetConnectionChecker {
    	Task<bool> IsConnectedAsync();
    	Task<bool> IsNotConnectedAsync();
    	void CheckConnection(Action<bool> onChecked, Action onIsStillChecking);
    	Task<bool> IsReachableAsync(string hostToCheck, int portToCheck);
    	/// <summary>
    	/// This overload of IsConnectedAsync takes a token for cancelling the check.
    	/// </summary>
    	Task<bool> IsConnectedAsync(CancellationToken cancellationToken);
    }
}
