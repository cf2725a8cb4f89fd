/*
 * Contract supplying a timestamp as a DateTime through one method.
 */
namespace Dorrivan.Libs.App.SystemServices.Contracts {
    using System;
    
    public interface ITimestampProvider {
    	DateTime GetTimestamp();
    }
}
