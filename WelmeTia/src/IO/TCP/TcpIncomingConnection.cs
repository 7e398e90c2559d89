/*
 * Wraps one accepted TCP socket. The constructor records the peer address and starts an
 * asynchronous receive loop. Each completed read copies the bytes into a fresh array, raises
 * OnDataComing and re-arms the next receive on the same shared Buffer. Send starts an asynchronous
 * send and raises OnDataSending, and the send's completion raises OnDataSendSuccessful. A
 * zero-length read or a caught socket or disposal error raises OnBeginReceiveFailed, and Close
 * shuts the socket and nulls the field so later callbacks and sends skip it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using WelmeTia.Utilities;

namespace WelmeTia.IO.TCP
{
    public class TcpIncomingConnection : IDisposable
    {
        /// <summary>
        /// Set only by the socket constructor and cleared by Close; the receive callback and Send
        /// treat null as a closed connection.
        /// </summary>
        private Socket clientSocket = null;

        /// <summary>
        /// Allocated by InitBuffer with BufferSize bytes and reused by every receive; each read is
        /// copied out before the next receive is started, so handlers never see it overwritten.
        /// </summary>
        protected byte[] Buffer;

        protected ushort PortFrom { get; set; } = 0;

        public Socket ClientSocket { get => clientSocket; }

        public DateTime LastActiveTime { get; set; }

        public Guid DeviceID { get; set; } = Guid.Empty;
        public IPAddress IPFrom { get; set; } = IPAddress.None;

        public event EventHandler<DataComingEventArgs>? OnDataComing;
        public event EventHandler<DataComingEventArgs>? OnDataSending;
        public event EventHandler? OnDataSendSuccessful;
        public event EventHandler<ClientFailedEventArgs>? OnBeginReceiveFailed;
        public event EventHandler<ClientFailedEventArgs>? OnBeginSendFailed;
        /// <summary>
        /// Defaults to 2048 bytes from Utilities_Tcp; the socket constructor replaces it only with
        /// a positive value, and does so before the buffer is allocated.
        /// </summary>
        int BufferSize { get; set; } = Utilities_Tcp.DefaultBufferSize;

        public Guid LastSessionId { get; set; } = Guid.Empty; //last session ID 

        public TcpIncomingConnection()
        {
            InitBuffer();
        }


        public TcpIncomingConnection(Socket socket, int buffSize = 0)
        {
            // Order matters: BufferSize is set before InitBuffer so the buffer length equals the
            // count passed to BeginReceive; 0 or a negative buffSize keeps the default.
            if (buffSize > 0)
                BufferSize = buffSize;
            InitBuffer();
            clientSocket = socket;
            LastActiveTime = DateTime.Now;
            // Failures are collected in isFailed so the single finally block raises
            // OnBeginReceiveFailed once for any of the four caught exception types.
            bool isFailed = false;
            try
            {
                IPFrom = socket.RemoteEndPoint == null ? IPAddress.None : ((IPEndPoint)socket.RemoteEndPoint).Address;
                // Convert.ToUInt16 always fits here because TCP ports lie in 0 to 65535.
                PortFrom = socket.RemoteEndPoint == null ? (ushort)0 : Convert.ToUInt16(((IPEndPoint)socket.RemoteEndPoint).Port);
                if (Buffer != null)
                    clientSocket.BeginReceive(Buffer, 0, BufferSize, SocketFlags.None, OnClientDataComing, this);
            }
            catch (ArgumentNullException ex)
            {
                isFailed = true;
                DebugTools.HandleException(ex);
            }
            catch (SocketException ex)
            {
                isFailed = true;
                DebugTools.HandleException(ex);
            }
            catch (ObjectDisposedException ex)
            {
                isFailed = true;
                DebugTools.HandleException(ex);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                isFailed = true;
                DebugTools.HandleException(ex);
            }
            finally
            {
                if (isFailed)
                {
                    // DeviceID is Guid.Empty at this point when the caller assigns it through an
                    // object initializer, as TcpServer does, because initializers run after the
                    // constructor.
                    var args = new ClientFailedEventArgs() { DeviceID = DeviceID };
                    OnBeginReceiveFailed?.Invoke(this, args);
                }
            }
        }
        /// <summary>
        /// Handles data received on the client connection
        /// </summary>
        /// <param name="ar">async result of the receive</param>
        private void OnClientDataComing(IAsyncResult ar)
        {
            try
            {
                // A read of zero means the peer closed; the socket is closed and
                // OnBeginReceiveFailed is raised.
                int read = clientSocket == null ? 0 : clientSocket.EndReceive(ar);
                // Updated before the result is checked, so even the closing zero-length read
                // counts as activity.
                LastActiveTime = DateTime.Now;
                if (clientSocket != null && read > 0)
                {
                    // The copy gives handlers their own array of exactly read bytes; for example,
                    // a 10-byte read into the 2048-byte buffer yields Data.Length 10 and Size 10.
                    var data = new byte[read];
                    if (Buffer != null)
                        Array.Copy(Buffer, 0, data, 0, read);
                    var args = new DataComingEventArgs { Size = read, Data = data };
                    OnDataComing?.Invoke(this, args);

                    // The next receive is posted only after handlers return, so one connection's
                    // handlers never overlap and a slow handler delays the next read.
                    if (Buffer != null)
                        clientSocket.BeginReceive(Buffer, 0, BufferSize, SocketFlags.None, OnClientDataComing, this);
                }
                else if (clientSocket != null)
                {
                    Close();
                    OnBeginReceiveFailed?.Invoke(this, new ClientFailedEventArgs() { DeviceID = DeviceID });
                }
            }
            catch (ObjectDisposedException ex)
            {
                // The socket was disposed while the receive was outstanding; this is reported the
                // same way as a socket error.
                DebugTools.HandleException(ex);
                var args = new ClientFailedEventArgs() { DeviceID = DeviceID };
                OnBeginReceiveFailed?.Invoke(this, args);
            }
            catch (SocketException ex)
            {
                DebugTools.HandleException(ex);
                var args = new ClientFailedEventArgs() { DeviceID = DeviceID };
                OnBeginReceiveFailed?.Invoke(this, args);
            }
        }
        /// <summary>
        /// Replaces Buffer with a zeroed array of BufferSize bytes.
        /// </summary>
        private void InitBuffer()
        {
            Buffer = new byte[BufferSize];
        }

        /// <summary>
        /// Sends data
        /// </summary>
        /// <param name="data">bytes to send</param>
        public bool Send(byte[] data)
        {
            // True means the send was started without an exception, not that the peer received it;
            // completion is reported later through OnSendComplete.
            bool isSent = false;
            try
            {
                LastActiveTime = DateTime.Now;
                clientSocket?.BeginSend(data, 0, data.Length, SocketFlags.None, OnSendComplete, this);
                var args = new DataComingEventArgs { Data = data, Size = data.Length };
                OnDataSending?.Invoke(this, args);
                isSent = true;
            }
            catch (ObjectDisposedException ex)
            {
                DebugTools.HandleException(ex);
                OnBeginSendFailed?.Invoke(this, new ClientFailedEventArgs() { DeviceID = DeviceID });
            }
            catch (SocketException ex)
            {
                DebugTools.HandleException(ex);
                OnBeginSendFailed?.Invoke(this, new ClientFailedEventArgs() { DeviceID = DeviceID });
            }
            return isSent;
        }

        /// <summary>
        /// Runs when the asynchronous send completes and only raises OnDataSendSuccessful.
        /// </summary>
        private void OnSendComplete(IAsyncResult ar)
        {
            OnDataSendSuccessful?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// CloseSocket shuts down both directions before disposing; nulling the field afterwards
        /// makes a second Close pass null, which CloseSocket ignores.
        /// </summary>
        public void Close()
        {
            Utilities_Tcp.CloseSocket(clientSocket);
            clientSocket = null;
        }
        /// <summary>
        /// Detaches every subscriber from all five events by walking each invocation list; an event
        /// without subscribers gives a null list, which the empty sequence turns into no
        /// iterations.
        /// </summary>
        public void ClearEventsHandlers()
        {
            var list = OnDataComing?.GetInvocationList();
            foreach (var item in list ?? Enumerable.Empty<Delegate?>())
            {
                OnDataComing -= (EventHandler<DataComingEventArgs>)item;
            }
            list = OnDataSending?.GetInvocationList();
            foreach (var item in list ?? Enumerable.Empty<Delegate?>())
            {
                OnDataSending -= (EventHandler<DataComingEventArgs>)item;
            }
            list = OnDataSendSuccessful?.GetInvocationList();
            foreach (var item in list ?? Enumerable.Empty<Delegate?>())
            {
                OnDataSendSuccessful -= (EventHandler)item;
            }
            list = OnBeginReceiveFailed?.GetInvocationList();
            foreach (var item in list ?? Enumerable.Empty<Delegate?>())
            {
                OnBeginReceiveFailed -= (EventHandler<ClientFailedEventArgs>)item;
            }
            list = OnBeginSendFailed?.GetInvocationList();
            foreach (var item in list ?? Enumerable.Empty<Delegate?>())
            {
                OnBeginSendFailed -= (EventHandler<ClientFailedEventArgs>)item;
            }
        }

        #region IDisposable Support
        private bool _disposedValue = false;
        /// <summary>
        /// Handlers are cleared before the socket is closed, so receive callbacks finishing
        /// afterwards find no subscribers; the flag makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    ClearEventsHandlers();
                    if (clientSocket != null)
                        Close();
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
