/*
 * Opens one outgoing TCP connection and reports its lifecycle through events. Connect stores the
 * remote and optional local endpoint and allocates a fresh receive buffer. Reconnect then builds a
 * socket, binds it if needed, and connects either blocking or through OnConnected. Once connected,
 * a single receive loop runs through OnServerDataComing: it copies each chunk from the shared
 * Buffer into a new array for OnDataComing, then re-arms on MasterSocket. Send queues bytes on the
 * current socket, Close nulls MasterSocket so pending receive callbacks stop quietly, and Dispose
 * clears every subscriber before closing.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security;
using WelmeTia.Utilities;

namespace WelmeTia.IO.TCP
{
    /// <summary>
    /// Outgoing client; Reconnect always builds a new socket, so it can be called again after a
    /// failure.
    /// </summary>
    public class TcpOutgoingConnection : IDisposable
    {
        /// <summary>
        /// Replaced by each Reconnect and set to null by Close; callbacks compare against it to
        /// tell the current socket from a replaced one.
        /// </summary>
        public Socket? MasterSocket { get; set; }
        public ushort LocalPort { get; set; }
        public ushort RemotePort { get; set; }

        /// <summary>
        /// One array is shared by every receive, so its length must stay at least BufferSize,
        /// because each BeginReceive asks for BufferSize bytes.
        /// </summary>
        public byte[]? Buffer { get; set; }

        public DateTime LastActiveTime { get; set; } = DateTime.Now;
        /// <summary>
        /// Created once per instance, so it keeps the same time-ordered value across every
        /// Reconnect.
        /// </summary>
        public Guid DeviceID { get; set; } = Guid.CreateVersion7();
        public IPAddress LocalIPAddress { get; set; } = IPAddress.None;
        public IPAddress RemoteIPAddress { get; set; } = IPAddress.None;

        public event EventHandler<DataComingEventArgs>? OnDataComing;
        public event EventHandler<DataComingEventArgs>? OnDataSending;
        /// <summary>
        /// These events carry plain EventArgs, so handlers identify the connection only through the
        /// sender.
        /// </summary>
        public event EventHandler? OnBeginSendFailed;
        public event EventHandler? OnConnectSuccessful;
        public event EventHandler? OnConnectFailed;
        public event EventHandler? OnBeginReceiveFailed;
        int BufferSize { get; set; } = Utilities_Tcp.DefaultBufferSize;
        public Guid LastSessionId { get; set; } = Guid.Empty; //last session ID 

        /// <summary>
        /// Allocates the buffer but creates no socket, so Send has nothing to send on until Connect
        /// or Reconnect runs.
        /// </summary>
        public TcpOutgoingConnection()
        {
            InitBuffer();
        }
        /// <summary>
        /// Connect receives the resolved BufferSize, so a zero bufferSize still yields 2048.
        /// </summary>
        public TcpOutgoingConnection(IPAddress remoteIP, ushort remotePort,
            bool isDirectConnect = false,
            IPAddress? localIP = null, ushort localPort = 0, int bufferSize = 0)
        {
            if (bufferSize > 0)
                BufferSize = bufferSize;
            // Handlers can only be attached after construction, so events raised during this call
            // reach no subscriber, and the bool result is discarded. With isDirectConnect, that
            // includes the OnConnectSuccessful raised by Reconnect.
            Connect(remoteIP, remotePort, isDirectConnect, localIP, localPort, BufferSize);
        }
        private void InitBuffer()
        {
            // Each call allocates a new array rather than clearing the old one, so a Connect with
            // the same size still swaps Buffer.
            Buffer = new byte[BufferSize];
        }

        /// <summary>
        /// A bufferSize of zero or less resets the size to 2048 rather than keeping an earlier
        /// value. A null localIP keeps the previous local address.
        /// </summary>
        public bool Connect(IPAddress remoteIP, ushort remotePort,
            bool isDirectConnect = false,
            IPAddress? localIP = null, ushort localPort = 0, int bufferSize = 0)
        {
            RemoteIPAddress = remoteIP;
            RemotePort = remotePort;
            if (localIP != null)
                LocalIPAddress = localIP;
            // LocalPort is overwritten even when localIP is null. For example, with localIP null,
            // localPort 5000 and a stored LocalIPAddress of None, Reconnect skips Bind and the
            // 5000 is never used.
            LocalPort = localPort;
            if (bufferSize > 0)
                BufferSize = bufferSize;
            else
                BufferSize = Utilities_Tcp.DefaultBufferSize;
            // The buffer is rebuilt before Reconnect so that the first BeginReceive on the new
            // socket uses the size just resolved.
            InitBuffer();

            return Reconnect(isDirectConnect);
        }
        /// <summary>
        /// Called from BeginConnect
        /// </summary>
        /// <param name="ar">Client socket</param>
        private void OnConnected(IAsyncResult ar)
        {
            try
            {
                // This is the socket handed to BeginConnect. If AsyncState is not a Socket,
                // EndConnect is skipped and the code proceeds as if connected.
                var connecting = ar.AsyncState as Socket;
                try
                {
                    connecting?.EndConnect(ar);
                }
                catch (SocketException ex)
                {
                    // Only SocketException counts as a connect failure here. MasterSocket stays
                    // assigned but unconnected until the next Reconnect replaces it.
                    DebugTools.HandleException(ex);
                    OnConnectFailed?.Invoke(this, new EventArgs());
                    return;
                }
                // Receiving starts before OnConnectSuccessful, so data cannot arrive before a
                // handler can see it.
                if (Buffer != null)
                    MasterSocket?.BeginReceive(Buffer, 0, BufferSize, SocketFlags.None, OnServerDataComing, MasterSocket);
                // Receiving starts on MasterSocket, not on connecting, so the two are assumed to
                // be the same socket at this point.
                OnConnectSuccessful?.Invoke(this, new EventArgs());
            }
            catch (ObjectDisposedException ex)
            {   
                // An ObjectDisposedException from EndConnect, raised when the socket was closed
                // during the attempt, is reported as OnBeginReceiveFailed rather than
                // OnConnectFailed.
                DebugTools.HandleException(ex);
                OnBeginReceiveFailed?.Invoke(this, new EventArgs());
            }
            catch (SocketException ex)
            {   
                DebugTools.HandleException(ex);
                OnBeginReceiveFailed?.Invoke(this, new EventArgs());
            }
        }
        /// <summary>
        /// OnServerDataComing called from BeginReceive, reveived data from server
        /// </summary>
        /// <param name="ar">async result to get Client socket to EndRecieve</param>
        private void OnServerDataComing(IAsyncResult ar)
        {
            try
            {
                // The socket comes from AsyncState, but reads use the shared Buffer; the receive
                // is then re-armed on MasterSocket.
                var socket = ar.AsyncState == null 
                        ? null 
                        : (Socket)ar.AsyncState;
                // After Close, MasterSocket is null, so the callback returns without calling
                // EndReceive and without raising any event.
                if (socket != null && Buffer != null && MasterSocket != null)
                {
                    int read = socket.EndReceive(ar);
                    // A zero read means the server closed; the socket is closed and
                    // OnBeginReceiveFailed is raised.
                    if (read > 0)
                    {
                        // For example, read = 5 copies Buffer[0..4] into a 5-byte array, and
                        // args.Size equals data.Length.
                        var data = new byte[read];
                        Array.Copy(Buffer, 0, data, 0, read);
                        var args = new DataComingEventArgs { Size = read, Data = data };
                        OnDataComing?.Invoke(this, args);
                        // Re-arming happens only after every OnDataComing handler returns, so slow
                        // handlers delay the next read.
                        MasterSocket.BeginReceive(Buffer, 0, BufferSize, SocketFlags.None, OnServerDataComing, MasterSocket);
                    }
                    else
                    {
                        // A zero read from a replaced socket leaves the current connection open
                        // but still raises OnBeginReceiveFailed.
                        if (socket == MasterSocket)
                            Close();
                        OnBeginReceiveFailed?.Invoke(this, new EventArgs());
                    }
                }
            }
            catch (ObjectDisposedException ex)
            {
                DebugTools.HandleException(ex);
                OnBeginReceiveFailed?.Invoke(this, new EventArgs());
            }
            catch (SocketException ex)
            {
                DebugTools.HandleException(ex);
                OnBeginReceiveFailed?.Invoke(this, new EventArgs());
            }
        }
        //Is called from outside
        public void Send(byte[] data)
        {
            try
            {
                // If MasterSocket is null, nothing is queued, yet OnDataSending below is still
                // raised.
                MasterSocket?.BeginSend(data, 0, data.Length, SocketFlags.None, OnSendComplete, MasterSocket);
                var args = new DataComingEventArgs { Data = data, Size = data.Length };
                // Raised once the send has been queued, not when the bytes have left the socket.
                OnDataSending?.Invoke(this, args);
            }
            catch (ObjectDisposedException ex)
            {
                DebugTools.HandleException(ex);
                OnBeginSendFailed?.Invoke(this, new EventArgs());
            }
            catch (SocketException ex)
            {
                DebugTools.HandleException(ex);
                OnBeginSendFailed?.Invoke(this, new EventArgs());
            }
        }

        private void OnSendComplete(IAsyncResult ar)
        {
        }

        /// <summary>
        /// Can be called repeatedly; later calls pass null to CloseSocket and leave MasterSocket
        /// null.
        /// </summary>
        public void Close()
        {
            Utilities_Tcp.CloseSocket(MasterSocket);
            MasterSocket = null;
        }
        /// <summary>
        /// Closes any existing socket first, so earlier callbacks can only fail with
        /// ObjectDisposedException.
        /// </summary>
        public bool Reconnect(bool isDirectConnect = false)
        {
            bool isConnected = false;
            if (MasterSocket != null)
            {
                // The old socket is closed before the new one is created, so its pending receive
                // or connect callback fails with ObjectDisposedException.
                Utilities_Tcp.CloseSocket(MasterSocket);
                MasterSocket = null;
            }
            try
            {

                var ep = new IPEndPoint(RemoteIPAddress, RemotePort);
                // The address family follows the remote address, so an IPv6 remote yields an IPv6
                // socket, and a LocalIPAddress of the other family cannot be bound.
                MasterSocket = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                // Binds only when a local address was given, so with IPAddress.None the OS picks
                // the interface and port.
                if (LocalIPAddress != null && !LocalIPAddress.Equals(IPAddress.None))
                {
                    var local = new IPEndPoint(LocalIPAddress, LocalPort);
                    // A LocalPort of 0 lets the OS choose the port for the given local address.
                    MasterSocket.Bind(local);
                }
                // A direct connect blocks until the connection is made. Otherwise true only means
                // the attempt has started, and success is reported later by OnConnected.
                if (isDirectConnect)
                {
                    MasterSocket.Connect(ep);
                    // The blocking path repeats what OnConnected does, starting receive before
                    // OnConnectSuccessful.
                    if (Buffer != null)
                        MasterSocket.BeginReceive(Buffer, 0, BufferSize, SocketFlags.None, OnServerDataComing, MasterSocket);
                    OnConnectSuccessful?.Invoke(this, new EventArgs());
                }
                else
                    MasterSocket.BeginConnect(ep, OnConnected, MasterSocket);
                isConnected = true;
            }
            catch (ObjectDisposedException ex)
            {
                // Only these three exception types are turned into OnConnectFailed with a false
                // result; any other exception propagates to the caller.
                DebugTools.HandleException(ex);
                OnConnectFailed?.Invoke(this, new EventArgs());
            }
            catch (SocketException ex)
            {
                DebugTools.HandleException(ex);
                OnConnectFailed?.Invoke(this, new EventArgs());
            }
            catch (SecurityException ex)
            {
                DebugTools.HandleException(ex);
                OnConnectFailed?.Invoke(this, new EventArgs());
            }
            return isConnected;
        }
        #region "Events"

        public void ClearEventsHandlers()
        {

            // Subscribers are removed from a snapshot of the invocation list, so every handler of
            // each event is detached, including duplicates.
            var list = OnDataComing?.GetInvocationList();
            if (list != null)
            {
                foreach (var item in list)
                {
                    OnDataComing -= (EventHandler<DataComingEventArgs>)item;
                }
            }
            list = OnDataSending?.GetInvocationList();
            if (list != null)
            {
                foreach (var item in list)
                {
                    OnDataSending -= (EventHandler<DataComingEventArgs>)item;
                }
            }
            list = OnBeginSendFailed?.GetInvocationList();
            if (list != null)
            {
                foreach (var item in list)
                {
                    OnBeginSendFailed -= (EventHandler)item;
                }
            }
            list = OnConnectSuccessful?.GetInvocationList();
            if (list != null)
            {
                foreach (var item in list)
                {
                    OnConnectSuccessful -= (EventHandler)item;
                }
            }
            list = OnConnectFailed?.GetInvocationList();
            if (list != null)
            {
                foreach (var item in list)
                {
                    OnConnectFailed -= (EventHandler)item;
                }
            }
            list = OnBeginReceiveFailed?.GetInvocationList();
            if (list != null)
            {
                foreach (var item in list)
                {
                    OnBeginReceiveFailed -= (EventHandler)item;
                }
            }
        }
        #endregion

        #region IDisposable Support
        private bool _disposedValue = false;
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // Handlers are cleared before Close, so closing raises no failure events to
                    // subscribers.
                    ClearEventsHandlers();
                    Close();
                }

                // The flag is set whether or not disposing is true, so a second Dispose call does
                // nothing.
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization is harmless here because the class declares no finalizer.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
