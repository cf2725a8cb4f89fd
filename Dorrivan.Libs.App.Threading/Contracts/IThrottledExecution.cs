using System;

namespace Dorrivan.Libs.App.Threading.Contracts
{
    public interface IThrottledExecution
    {
        /// <summary>
        /// Runs the action after a quiet time; a later call within that time replaces it.
        /// </summary>
        void Throttle(Action actionToExecute);
    }
}
