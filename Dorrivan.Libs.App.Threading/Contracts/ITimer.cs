using System;

namespace Dorrivan.Libs.App.Threading.Contracts
{
    /// <summary>
    /// Raises Elapsed periodically between Start and Stop.
    /// </summary>
    public interface ITimer
    {
        event EventHandler Elapsed;

        void Start();

        void Stop();
    }
}
