/*
 * Contract for checking a permission and requesting it, reporting by result or callbacks.
 */
namespace Dorrivan.Libs.App.SystemServices.Contracts {
    using System;
    using System.Threading.Tasks;
    
    public interface IPermissionChecker {
    	bool HasPermission {
    		get;
    	}
    	Task<bool> CheckAndRequestPermissionAsync(Action<Exception> onException);
    	/// <summary>
    	/// Callback overload separating granted, denied now and denied previously; onException
    	/// receives errors.
    	/// </summary>
    	Task CheckAndRequestPermissionAsync(Action onGranted, Action onDenied, Action onDeniedPreviously, Action<Exception> onException);
    }
}
