/*
 * Contract exposing the keyboard's height and events raised when it shows or hides.
 */
namespace Dorrivan.Libs.App.SystemServices.Contracts {
    using System;
    
    public interface IKeyboardService {
    	int KeyboardHeight {
    		get;
    	}
    	
    	event Action KeyboardShown;
    	event Action KeyboardHidden;
    }
}
