/*
 * Keeps a connection timeout in milliseconds, 3000 by default and changeable only through the
 * write-only Timeout, and disposes its timer when one exists.
 */
using System;
using System.Timers;

namespace Dorrivan.Libs.App.Communication.TcpCommunication
{
    internal class ConnectionTimeoutTimer : IDisposable
    {
        private int _connectionTimeout = 3000;
        private Timer _timer;

        public int Timeout
        {
            set { _connectionTimeout = value; }
        }

        public void Dispose()
        {
            if (_timer != null)
            {
                _timer.Dispose();
            }
        }
    }
}
