/*
 * Runs a Modbus TCP gateway: a TcpServer accepts incoming connections, and each request read from
 * one is forwarded over a TcpOutgoingConnection to a remote Modbus slave, whose reply is sent back
 * to the incoming connection. Two concurrent maps link each pair: TCPMasterListForClient holds
 * outgoing links keyed by incoming DeviceID, and TCPClientListForTCPMaster holds incoming links
 * keyed by outgoing DeviceID. Every request and reply becomes a ModbusMessage, is queued on
 * ModbusComm and is announced through OnNewModbusCommComing, and the reply reuses the request's
 * session key. Failure handlers close links and prune the maps, and CloseAllTimeoutClients drops
 * idle links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using WelmeTia.IO.TCP;
using WelmeTia.Utilities;
using static WelmeTia.Modbus.ModbusMessage;

namespace WelmeTia.Modbus
{
    public class ModbusViaTCP : ModbusBase, IDisposable
    {
        /// <summary>
        /// Guards Dispose(bool) so the close calls run at most once.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Seconds; the default of CloseAllTimeoutClients.
        /// </summary>
        public const double TCPClientConnectionTimeOut = 600;

        /// <summary>
        /// With disposing true, closes the server and all its connections, then each outgoing link
        /// in TCPMasterListForClient; neither map is cleared.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    TCPServer?.CloseAll();

                    foreach (KeyValuePair<Guid, TcpOutgoingConnection> master in TCPMasterListForClient)
                        master.Value.Close();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”方法中
            Dispose(disposing: true);
            // Tells the runtime not to run a finalizer for this object once it has been disposed
            // explicitly.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Builds a default TcpServer with its three lifecycle events wired, so StartTCPServer
        /// normally takes its reconfigure-and-reopen branch.
        /// </summary>
        public ModbusViaTCP() : base()
        {
            TCPServer = new TcpServer();
            TCPServer.OnBeginAcceptFailed += OnTCPServerStartFailed;
            TCPServer.OnNewConnection += OnTCPServerNewConnectionComing;
            TCPServer.OnStartServerSuccessful += OnTCPServerOnStartServerSuccessful;
        }


        /// <summary>
        /// The server-side events below are raised with this instance as sender, while
        /// OnConnectedToTCPIncoming and OnConnectToTCPIncomingFailed pass on the outgoing
        /// connection that triggered them.
        /// </summary>
        public event EventHandler? OnTCPServerStarted;

        public event EventHandler? OnStartTCPServerFailed;

        public event EventHandler<NewConnectionComingEventArgs>? OnNewConnectionComing;


        public event EventHandler? OnConnectedToTCPIncoming;

        public event EventHandler? OnConnectToTCPIncomingFailed;


        /// <summary>
        /// The listening settings are recorded by StartTCPServer before it opens the server.
        /// </summary>
        public ushort TCPServerPort { get; set; }

        public IPAddress TCPServerLocalIP { get; set; } = IPAddress.None;

        public int TCPClientBufferSize { get; set; } = Utilities_Tcp.DefaultBufferSize;

        public int TCPMaxConnections { get; set; } = Utilities_Tcp.DefaultMaxConnections;

        public ushort TCPMasterPort { get; set; }

        /// <summary>
        /// Outgoing settings are overwritten on every ConnectToTCPModbusSlave call, except that
        /// TCPMasterLocalIP keeps its value, starting as IPAddress.None, when that call receives no
        /// LocalIP.
        /// </summary>
        public IPAddress TCPMasterLocalIP { get; set; } = IPAddress.None;

        public int TCPMasterBufferSize { get; set; } = Utilities_Tcp.DefaultBufferSize;

        /// <summary>
        /// The remote slave used when a request arrives with no live outgoing link; while it is
        /// null, no new link is attempted.
        /// </summary>
        public IPAddress? TCPMasterRemoteIP { get; set; }

        public ushort TCPMasterRemotePort { get; set; }

        public ushort TCPMasterLocalPort { get; set; }



        /// <summary>
        /// Has a public setter; if it is set to null, StartTCPServer builds and wires a fresh
        /// server.
        /// </summary>
        public TcpServer? TCPServer { get; set; }


        /// <summary>
        /// ConcurrentDictionary(thread-safe Dictionary) Tcp客户端socket对象列表
        /// </summary>
        public System.Collections.Concurrent.ConcurrentDictionary<Guid, TcpOutgoingConnection> TCPMasterListForClient { get; } = new();



        /// <summary>
        /// ConcurrentDictionary(thread-safe Dictionary)  Tcp连接的客户端socket对象列表
        /// </summary>
        public System.Collections.Concurrent.ConcurrentDictionary<Guid, TcpIncomingConnection> TCPClientListForTCPMaster { get; } = new();


        /// <summary>
        /// Raised when the server cannot accept: subscribers are told first, then every server
        /// connection is closed.
        /// </summary>
        private void OnTCPServerStartFailed(object? sender, EventArgs e)
        {
            OnStartTCPServerFailed?.Invoke(this, new EventArgs());
            TCPServer?.CloseAll();
        }

        /// <summary>
        /// Attaches the data and failure handlers to the accepted socket before forwarding the
        /// event, so subscribers see an already wired connection; the event is still forwarded when
        /// the socket is null.
        /// </summary>
        private void OnTCPServerNewConnectionComing(object? sender, NewConnectionComingEventArgs e)
        {
            if (e.ClientSocket != null)
            {
                e.ClientSocket.OnDataComing += OnClientSocketDataComing;
                e.ClientSocket.OnBeginReceiveFailed += OnClientSockeBeginReceiveFailed;
                e.ClientSocket.OnBeginSendFailed += OnClientSocketDataSendFailed;
            }

            OnNewConnectionComing?.Invoke(this, e);
        }

        private void OnTCPServerOnStartServerSuccessful(object? sender, EventArgs e)
        {
            OnTCPServerStarted?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// The failed link is dropped from the client map under the key of the client it serves, so
        /// the next request from that client opens a new link.
        /// </summary>
        private void OnTCPMasterBeginReceiveFailed(object? sender, EventArgs e)
        {
            // The failed link is closed before the map is touched; the reverse entry in
            // TCPClientListForTCPMaster is not removed here, unlike in the send-failure handler.
            TcpOutgoingConnection? tcpmaster = sender as TcpOutgoingConnection;
            tcpmaster?.Close();

            if (tcpmaster != null)
            {
                // Searches by the value's DeviceID rather than by key, because the map is keyed by
                // the incoming connection; FirstOrDefault yields a pair with a null Value when
                // nothing matches, which the next line checks.
                KeyValuePair<Guid, TcpOutgoingConnection> pair = TCPMasterListForClient.FirstOrDefault(item => item.Value.DeviceID.Equals(tcpmaster.DeviceID));
                if (pair.Value != null) TCPMasterListForClient.TryRemove(pair.Key, out _);
            }
            OnConnectToTCPIncomingFailed?.Invoke(sender, new EventArgs());
        }

        private void OnTCPMasterOnBeginSendFailed(object? sender, EventArgs e)
        {
            TcpOutgoingConnection? master = sender as TcpOutgoingConnection;

            if (master != null)
            {
                // On a send failure, both directions of the pairing are removed: the reverse entry
                // by this link's DeviceID, then the forward entry after the link is closed.
                KeyValuePair<Guid, TcpOutgoingConnection> pair = TCPMasterListForClient.FirstOrDefault(item => item.Value.DeviceID.Equals(master.DeviceID));

                if (pair.Value != null)
                {
                    TCPClientListForTCPMaster.TryRemove(pair.Value.DeviceID, out _);

                    pair.Value.Close(); TCPMasterListForClient.TryRemove(pair.Key, out _);
                }
            }
            OnConnectToTCPIncomingFailed?.Invoke(sender, new EventArgs());
        }

        /// <summary>
        /// Cleanup matches the receive failure: close the link, drop the forward entry, notify
        /// subscribers.
        /// </summary>
        private void OnTCPMasterOnConnectFailed(object? sender, EventArgs e)
        {
            TcpOutgoingConnection? tcpmaster = sender as TcpOutgoingConnection;
            tcpmaster?.Close();

            if (tcpmaster != null)
            {
                KeyValuePair<Guid, TcpOutgoingConnection> pair = TCPMasterListForClient.FirstOrDefault(item => item.Value.DeviceID.Equals(tcpmaster.DeviceID));
                if (pair.Value != null) TCPMasterListForClient.TryRemove(pair.Key, out _);
            }
            OnConnectToTCPIncomingFailed?.Invoke(sender, new EventArgs());
        }

        private void OnTCPMasterOnConnectSuccessful(object? sender, EventArgs e)
        {
            OnConnectedToTCPIncoming?.Invoke(sender, new EventArgs());
        }

        private void OnTCPMasterOnDataComing(object? sender, DataComingEventArgs e)
        {
            // Handles a reply from the remote slave. The sender's DeviceID finds the waiting
            // incoming connection in the reverse map, and the reply is queued and relayed there.
            TcpOutgoingConnection? master = sender as TcpOutgoingConnection;
            object? src = master?.MasterSocket?.RemoteEndPoint;

            object? dest;
            // Fresh session key used when no paired incoming connection is found; when the pair
            // exists, it is replaced by that connection's last request key.
            Guid LastSessionId = Guid.CreateVersion7();
            Guid DeviceID = Guid.Empty;

            DateTime RecTime = DateTime.Now;

            if (master != null)
            {
                // Refreshing LastActiveTime keeps the timeout sweep from closing a link that is
                // still answering.
                master.LastActiveTime = RecTime;
                DeviceID = master.DeviceID;
            }

            bool found = TCPClientListForTCPMaster.TryGetValue(DeviceID, out TcpIncomingConnection? tcpclient);
            bool isSendResponse = false;

            if (found && tcpclient != null)
            {
                LastSessionId = tcpclient.LastSessionId;
                if (tcpclient.ClientSocket != null)
                {
                    dest = tcpclient.ClientSocket.RemoteEndPoint;
                    isSendResponse = true;
                }
                else
                {
                    // A pairing whose incoming socket is gone is dropped; the reply is still
                    // queued and announced, but it is not sent anywhere.
                    TCPClientListForTCPMaster.TryRemove(DeviceID, out _);
                    dest = "";
                }
            }
            else
            {
                TCPClientListForTCPMaster.TryRemove(DeviceID, out _);
                dest = "";
            }

            // The endianness settings are copied into ModbusComm before each message is built, so
            // the current settings of this instance apply to the reply being parsed.
            ModbusComm.SlaveDataAddressEndianness.CopyFrom(this.SlaveDataAddressEndianness);
            ModbusComm.SlaveDataBodyEndianness.CopyFrom(this.SlaveDataBodyEndianness);
            ModbusComm.SlaveDataTotalNumberEndianness.CopyFrom(this.SlaveDataTotalNumberEndianness);


            // Parsed as a Response with the slave-side byte orders; IndexKey ties it to the
            // request whose key OnClientSocketDataComing stored in LastSessionId.
            ModbusMessage message = new ModbusMessage(e.Data, RecTime, ModbusMessageType.Response,
                                                ModbusComm.SlaveDataBodyEndianness,
                                                src, dest,
                                                ModbusComm.SlaveDataAddressEndianness,
                                                ModbusComm.SlaveDataTotalNumberEndianness)
            { IndexKey = LastSessionId };


            ModbusComm.EnqueueAMessage(message);

            if (isSendResponse && tcpclient != null)
            {
                tcpclient.LastActiveTime = RecTime;

                // The bytes sent back are taken from the parsed message, and the incoming
                // connection's activity time is refreshed first.
                tcpclient.Send(message.Message.SendingMessage);

            }


            // Raised with ModbusComm as sender after queueing, whether or not the reply was
            // forwarded.
            OnNewModbusCommComing?.Invoke(ModbusComm, new EventArgs());
        }

        private void OnTCPMasterOnDataSending(object? sender, DataComingEventArgs e)
        {

        }

        private void OnClientSocketDataSending(object? sender, DataComingEventArgs e)
        {

        }

        /// <summary>
        /// Handles a request from an incoming connection: it finds or creates the paired outgoing
        /// link, queues the parsed request, forwards its bytes and announces it.
        /// </summary>
        private void OnClientSocketDataComing(object? sender, DataComingEventArgs e)
        {
            try
            {
                TcpIncomingConnection? client = sender as TcpIncomingConnection;
                object? src = client?.ClientSocket?.RemoteEndPoint;
                object? dest;

                bool found = false;

                TcpOutgoingConnection? tcpmaster = null;

                if (client != null)
                {
                    // The forward map is keyed by the incoming connection's DeviceID.
                    found = TCPMasterListForClient.TryGetValue(client.DeviceID, out tcpmaster);
                }

                if (found && tcpmaster != null && tcpmaster.MasterSocket != null)
                {
                    dest = tcpmaster.MasterSocket.RemoteEndPoint;
                }
                else
                {
                    // A stale or missing pairing is cleared before a new outgoing link is tried.
                    if (client != null)
                    {
                        //尝试已其他设备ID识别的结果进行重连
                        TCPMasterListForClient.TryRemove(client.DeviceID, out _);
                    }

                    if (TCPMasterRemoteIP != null)
                    {
                        // Reconnects to the last remote slave; because the call uses default
                        // arguments, it also resets TCPMasterLocalPort to 0 and
                        // TCPMasterBufferSize to the default.
                        tcpmaster = ConnectToTCPModbusSlave(TCPMasterRemoteIP, TCPMasterRemotePort);
                    }


                    // The pairing is stored only when the new link has a socket with a remote
                    // endpoint, and both maps are written so that the reply can find its way back.
                    if (tcpmaster != null && client != null && tcpmaster.MasterSocket != null && tcpmaster.MasterSocket.RemoteEndPoint != null)
                    {
                        TCPMasterListForClient.TryAdd(client.DeviceID, tcpmaster);
                        TCPClientListForTCPMaster.TryAdd(tcpmaster.DeviceID, client);
                        dest = tcpmaster.MasterSocket.RemoteEndPoint;
                    }
                    else
                    {
                        dest = "";
                    }
                }

                DateTime RecTime = DateTime.Now;

                ModbusComm.MasterDataAddressEndianness.CopyFrom(this.MasterDataAddressEndianness);
                ModbusComm.MasterDataBodyEndianness.CopyFrom(this.MasterDataBodyEndianness);
                ModbusComm.MasterDataTotalNumberEndianness.CopyFrom(this.MasterDataTotalNumberEndianness);

                // Parsed as a Request with the master-side byte orders; the IndexKey it generates
                // is saved on the client for the matching reply.
                ModbusMessage message = new ModbusMessage(e.Data, RecTime, ModbusMessageType.Request,
                                                    ModbusComm.MasterDataBodyEndianness,
                                                    src, dest,
                                                    ModbusComm.MasterDataAddressEndianness,
                                                    ModbusComm.MasterDataTotalNumberEndianness);

                if (client != null)
                {
                    //记录最新的通讯ID
                    client.LastSessionId = message.IndexKey;
                    client.LastActiveTime = RecTime;
                }

                ModbusComm.EnqueueAMessage(message);

                // The request is queued before its bytes are forwarded, and the outgoing link's
                // activity time is refreshed along with the send.
                if (tcpmaster != null)
                {
                    tcpmaster.LastActiveTime = RecTime;
                    tcpmaster.Send(message.Message.SendingMessage);
                }

                OnNewModbusCommComing?.Invoke(ModbusComm, new EventArgs());

            }
            catch (ObjectDisposedException ex)
            {
                // ObjectDisposedException and SocketException raised while forwarding go to
                // DebugTools; any other exception propagates to the code that raised the event.
                DebugTools.HandleException(ex);
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                DebugTools.HandleException(ex);
            }
        }

        /// <summary>
        /// A send or receive failure on an incoming connection closes it on the server by DeviceID;
        /// the pairing maps are not touched here.
        /// </summary>
        private void OnClientSocketDataSendFailed(object? sender, ClientFailedEventArgs e)
        {
            TCPServer?.CloseClient(e.DeviceID);
        }

        private void OnClientSockeDataSendSuccessful(object? sender, EventArgs e)
        {

        }

        private void OnClientSockeBeginReceiveFailed(object? sender, ClientFailedEventArgs e)
        {
            TCPServer?.CloseClient(e.DeviceID);
        }

        private void OnClientSocketBeginSendFailed(object? sender, ClientFailedEventArgs e)
        {
            TCPServer?.CloseClient(e.DeviceID);
        }

        /// <summary>
        /// 启动终端服务器
        /// </summary>
        /// <param name="LocalIP"></param>
        /// <param name="Port"></param>
        /// <param name="ClientSocketBufferSize"></param>
        /// <param name="MaxConnections"></param>
        public bool StartTCPServer(IPAddress LocalIP, ushort Port, int ClientSocketBufferSize, int MaxConnections)
        {
            // The settings are stored before opening, so they stay recorded even when Open fails.
            this.TCPServerPort = Port;
            this.TCPServerLocalIP = LocalIP;
            this.TCPClientBufferSize = ClientSocketBufferSize;
            this.TCPMaxConnections = MaxConnections;


            if (TCPServer == null)
            {
                // Reached only when TCPServer is null; the new server gets the same three handlers
                // that the constructor wires.
                TCPServer = new TcpServer(TCPServerLocalIP,
                TCPServerPort,
                TCPClientBufferSize,
                TCPMaxConnections);
                TCPServer.OnBeginAcceptFailed += OnTCPServerStartFailed;
                TCPServer.OnNewConnection += OnTCPServerNewConnectionComing;
                TCPServer.OnStartServerSuccessful += OnTCPServerOnStartServerSuccessful;

                return TCPServer.Open();
            }
            else
            {
                // The listening socket is closed before the endpoint and limits change, then the
                // server reopens with the new values and Open's result is returned.
                TCPServer?.CloseServerSocket();
                TCPServer?.LocalIPAddress = TCPServerLocalIP;
                TCPServer?.ListenPort = TCPServerPort;
                TCPServer?.BufferSizeOfClientSocket = TCPClientBufferSize;
                TCPServer?.MaxConnections = TCPMaxConnections;

                return TCPServer?.Open() ?? false;

            }


        }

        /// <summary>
        /// Opens a new outgoing link to a Modbus slave and records its settings in the TCPMaster
        /// properties, which OnClientSocketDataComing reuses for later reconnects.
        /// </summary>
        public TcpOutgoingConnection? ConnectToTCPModbusSlave(IPAddress RemoteIP, ushort RemotePort, bool isDirectConnect = true,
                                                         IPAddress? LocalIP = null, ushort LocalPort = 0, int BuffSize = Utilities_Tcp.DefaultBufferSize)
        {
            TcpOutgoingConnection? connected = null;

            this.TCPMasterRemoteIP = RemoteIP;
            this.TCPMasterRemotePort = RemotePort;

            if (LocalIP != null)
            { this.TCPMasterLocalIP = LocalIP; }

            this.TCPMasterLocalPort = LocalPort;
            this.TCPMasterBufferSize = BuffSize;

            // A new connection object is created on every call and gets all six handlers, so its
            // failures and replies go through the pairing logic above.
            TcpOutgoingConnection tcpMaster = new TcpOutgoingConnection();
            tcpMaster.OnBeginReceiveFailed += OnTCPMasterBeginReceiveFailed;
            tcpMaster.OnBeginSendFailed += OnTCPMasterOnBeginSendFailed;
            tcpMaster.OnConnectFailed += OnTCPMasterOnConnectFailed;
            tcpMaster.OnConnectSuccessful += OnTCPMasterOnConnectSuccessful;
            tcpMaster.OnDataComing += OnTCPMasterOnDataComing;
            tcpMaster.OnDataSending += OnTCPMasterOnDataSending;


            if (tcpMaster.Connect(this.TCPMasterRemoteIP, this.TCPMasterRemotePort, isDirectConnect, this.TCPMasterLocalIP, this.TCPMasterLocalPort, this.TCPMasterBufferSize))
            {


                // Returned only when Connect succeeds, otherwise null; this method does not add
                // the link to either map.
                connected = tcpMaster;
            }

            return connected;
        }

        /// <summary>
        /// Closes every outgoing link, then empties the forward map; the reverse map is left as it
        /// is.
        /// </summary>
        public void CloseAllTcpMasters()
        {
            foreach (KeyValuePair<Guid, TcpOutgoingConnection> master in TCPMasterListForClient)
            {
                master.Value?.Close();
            }
            TCPMasterListForClient.Clear();
        }

        /// <summary>
        /// Closes every incoming link held in the reverse map, then empties it; the server's own
        /// client list is not touched.
        /// </summary>
        public void CloseAllTcpClients()
        {
            foreach (KeyValuePair<Guid, TcpIncomingConnection> client in TCPClientListForTCPMaster)
            {
                client.Value.Close();
            }
            TCPClientListForTCPMaster.Clear();
        }

        /// <summary>
        /// Sweeps three sets with a single reference time: the server's clients, the outgoing links
        /// and the paired incoming links, closing any whose LastActiveTime is older than
        /// timeOutSeconds.
        /// </summary>
        public void CloseAllTimeoutClients(double timeOutSeconds = TCPClientConnectionTimeOut)
        {
            DateTime now = DateTime.Now;
            TimeSpan timeInterval;

            if (TCPServer != null)
            {
                List<TcpIncomingConnection> timedOutClients = new List<TcpIncomingConnection>();

                // Timed-out server clients are gathered first and closed through CloseClient after
                // the loop, so the enumeration finishes before any close runs.
                foreach (KeyValuePair<Guid, TcpIncomingConnection> item in TCPServer.Clients)
                {
                    if (item.Value != null)
                    {
                        timeInterval = now - item.Value.LastActiveTime;
                        // The comparison is strictly greater: with the default of 600, a link idle
                        // for 660 s is closed, while one idle for exactly 600 s is kept.
                        if (timeInterval.TotalSeconds > timeOutSeconds)
                        {
                            timedOutClients.Add(item.Value);
                        }
                    }
                }

                for (int i = 0; i < timedOutClients.Count; i++)
                {
                    TCPServer?.CloseClient(timedOutClients[i].DeviceID);
                }
                timedOutClients.Clear();
            }

            List<Guid> timedOutMasterKeys = new();
            // Outgoing links are closed inside the loop, and their keys are removed from the
            // forward map afterwards.
            foreach (KeyValuePair<Guid, TcpOutgoingConnection> item in TCPMasterListForClient)
            {
                if (item.Value != null)
                {
                    timeInterval = now - item.Value.LastActiveTime;
                    if (timeInterval.TotalSeconds > timeOutSeconds)
                    {
                        item.Value.Close();

                        timedOutMasterKeys.Add(item.Key);
                    }
                }
            }

            for (int i = 0; i < timedOutMasterKeys.Count; i++)
            {
                TCPMasterListForClient.TryRemove(timedOutMasterKeys[i], out _);
            }
            timedOutMasterKeys.Clear();


            List<Guid> timedOutClientKeys = new();
            // The paired incoming links get the same treatment, using the reverse map's keys.
            foreach (KeyValuePair<Guid, TcpIncomingConnection> item in TCPClientListForTCPMaster)
            {
                if (item.Value != null)
                {
                    timeInterval = now - item.Value.LastActiveTime;
                    if (timeInterval.TotalSeconds > timeOutSeconds)
                    {
                        item.Value.Close();

                        timedOutClientKeys.Add(item.Key);
                    }
                }
            }

            for (int i = 0; i < timedOutClientKeys.Count; i++)
            {
                TCPClientListForTCPMaster.TryRemove(timedOutClientKeys[i], out _);
            }
            timedOutClientKeys.Clear();
        }

        public async Task CloseAllTimeoutClientsAsync(double timeOutSeconds = TCPClientConnectionTimeOut)
        {
            // Runs the synchronous sweep on a thread-pool thread, so the caller can await it
            // without blocking.
            await Task.Run(() => { CloseAllTimeoutClients(timeOutSeconds); });
        }



    }
}
