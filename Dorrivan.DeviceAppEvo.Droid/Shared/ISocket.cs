/*
 * Abstracts a socket in the Begin/End asynchronous pattern: each Begin call takes a callback and
 * state object, and the matching End call with the IAsyncResult completes the operation, returning
 * the byte count for sends and receives.
 */
using System;

namespace Dorrivan.DeviceAppEvo.Shared
{
    public interface ISocket : IDisposable
    {
        bool Connected { get; }
        string Address { get; }

        void BeginConnect(string address, int port, AsyncCallback callback, Object state);
        void BeginSend(byte[] buffer, int offset, int size, int flags, AsyncCallback callback, Object state);
        void BeginDisconnect(bool reuse, AsyncCallback callback, Object state);
        void Close();
        void EndConnect(IAsyncResult asyncResult);
        int EndSend(IAsyncResult asyncResult);
        void BeginReceive(byte[] buffer, int offset, int size, int flags, AsyncCallback callback, Object state);
        int EndReceive(IAsyncResult asyncResult);
        void EndDisconnect(IAsyncResult asyncResult);
    }
}
