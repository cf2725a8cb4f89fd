/*
 * Supplies ISocket objects backed by System.Net.Sockets. The factory creates a stream socket and
 * wraps it in SocketImpl, whose members forward one-to-one to the wrapped socket using the
 * asynchronous Begin/End pattern. Each Begin call has to be completed by the matching End call,
 * using the IAsyncResult handed to the callback.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace Dorrivan.DeviceAppEvo.Shared
{
    class SocketFactory : ISocketFactory
    {
        public ISocket Create()
        {
            // The constructor without an address family creates a dual-mode socket where the OS
            // supports IPv6, so both IPv4 and IPv6 addresses can be reached.
            var socket = new Socket(SocketType.Stream, ProtocolType.IP);
            return new SocketImpl(socket);
        }
    }

    class SocketImpl : ISocket
    {
        private readonly Socket _socket;

        public SocketImpl(Socket socket)
        {
            _socket = socket;
        }

        public bool Connected => _socket.Connected;

        public string Address { get; } = string.Empty;

        public void BeginConnect(string address, int port, AsyncCallback callback, object state)
        {
            _socket.BeginConnect(address, port, callback, state);
        }

        public void BeginDisconnect(bool reuse, AsyncCallback callback, object state)
        {
            _socket.BeginDisconnect(reuse, callback, state);
        }

        public void BeginReceive(byte[] buffer, int offset, int size, int flags, AsyncCallback callback, object state)
        {
            // The int flags are cast straight to SocketFlags, so callers pass SocketFlags bit
            // values, with 0 meaning SocketFlags.None.
            _socket.BeginReceive(buffer, offset, size, (SocketFlags) flags, callback, state);
        }

        public void BeginSend(byte[] buffer, int offset, int size, int flags, AsyncCallback callback, object state)
        {
            _socket.BeginSend(buffer, offset, size, (SocketFlags)flags, callback, state);
        }

        public void Close()
        {
            _socket.Close();
        }

        public void Dispose()
        {
            _socket.Dispose();
        }

        public void EndConnect(IAsyncResult asyncResult)
        {
            _socket.EndConnect(asyncResult);
        }

        public void EndDisconnect(IAsyncResult asyncResult)
        {
            _socket.EndDisconnect(asyncResult);
        }

        /// <summary>
        /// Returns the number of bytes read into the buffer, and 0 once the peer has shut down its
        /// side of the connection.
        /// </summary>
        public int EndReceive(IAsyncResult asyncResult)
        {
            return _socket.EndReceive(asyncResult);
        }

        public int EndSend(IAsyncResult asyncResult)
        {
            return _socket.EndSend(asyncResult);
        }
    }
}
