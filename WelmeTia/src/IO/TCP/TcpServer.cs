/*
 * Runs a TCP listener that accepts connections asynchronously and wraps each accepted socket in a
 * TcpIncomingConnection. Each connection gets a new time-ordered GUID as DeviceID and is kept in
 * the Clients dictionary under that ID. Open binds and starts the first accept, while
 * OnClientConnected registers the connection, raises OnNewConnection and starts the next accept.
 * Together these form a loop that ends when the listener is closed. Entries leave Clients only
 * through the close methods, not when a connection reports a failure, and the dictionary is
 * concurrent because accept callbacks may run on other threads than callers.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using WelmeTia.Utilities;

namespace WelmeTia.IO.TCP
{
    public class TcpServer : IDisposable
    {
        private Socket? serverSocket;
        /// <summary>
        /// Zero makes Open refuse to start.
        /// </summary>
        public ushort ListenPort { get; set; }
        public IPAddress LocalIPAddress { get; set; } = IPAddress.None;

        public event EventHandler? OnBeginAcceptFailed;
        public event EventHandler? OnStartServerSuccessful;

        /// <summary>
        /// Passed to Listen as the backlog, which limits pending, not-yet-accepted connections
        /// rather than the number of entries in Clients.
        /// </summary>
        public int MaxConnections { get; set; } = Utilities_Tcp.DefaultMaxConnections;
        /// <summary>
        /// Handed to each new TcpIncomingConnection as its receive buffer size.
        /// </summary>
        public int BufferSizeOfClientSocket { get; set; } = Utilities_Tcp.DefaultBufferSize;

        public event EventHandler<NewConnectionComingEventArgs>? OnNewConnection;

        /// <summary>
        /// Keyed by DeviceID; entries are added on accept and removed only by CloseClient,
        /// CloseClientsByIP or CloseAllClients.
        /// </summary>
        public ConcurrentDictionary<Guid, TcpIncomingConnection> Clients { get; } = [];

        public TcpServer()
        {
        }

        public TcpServer(IPAddress localIP, ushort port, int clientSocketBufferSize = Utilities_Tcp.DefaultBufferSize, int maxConnections = Utilities_Tcp.DefaultMaxConnections)
        {
            ListenPort = port;
            LocalIPAddress = localIP;
            MaxConnections = maxConnections;
            BufferSizeOfClientSocket = clientSocketBufferSize;
        }

        /// <summary>
        /// Creates the socket listening to the desired port
        /// </summary>
        /// <returns>true if the server socket was created</returns>
        public bool Open()
        {
            bool isCreated = false;
            // An existing listener is closed first, so calling Open again rebinds; clients already
            // in Clients are left connected.
            if (serverSocket != null)
                Utilities_Tcp.CloseListener(ref serverSocket);
            // Port 0 returns false without creating a socket or raising any event.
            if (ListenPort == 0)
            {
                isCreated = false;
            }
            else
            {
                try
                {
                    serverSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
                    // Guards against the property having been set to null, since the endpoint
                    // needs an address.
                    LocalIPAddress ??= IPAddress.None;
                    IPEndPoint ep = new IPEndPoint(LocalIPAddress, ListenPort);
                    serverSocket.Bind(ep);
                    serverSocket.Listen(MaxConnections);
                    serverSocket.BeginAccept(OnClientConnected, serverSocket);
                    // Raised only after bind, listen and the first accept all succeed; a
                    // SocketException from any of them raises OnBeginAcceptFailed instead and Open
                    // returns false.
                    OnStartServerSuccessful?.Invoke(this, new EventArgs());
                    isCreated = true;
                }
                catch (ObjectDisposedException ex)
                {
                    DebugTools.HandleException(ex);
                    OnBeginAcceptFailed?.Invoke(this, new EventArgs());
                }
                catch (SocketException ex)
                {
                    DebugTools.HandleException(ex);
                    OnBeginAcceptFailed?.Invoke(this, new EventArgs());
                }
            }
            return isCreated;
        }
        /// <summary>
        /// Handles an incoming connection request 
        /// </summary>
        /// <param name="ar">async result of the accept</param>
        private void OnClientConnected(IAsyncResult ar) //incoming connection event 
        {
            // A version 7 GUID begins with a timestamp, so IDs sort roughly by connection time; it
            // is created before the try so the catch blocks can remove the entry.
            var deviceID = Guid.CreateVersion7();
            if (serverSocket != null)
            {
                try
                {
                    var clientSocket = new TcpIncomingConnection(serverSocket.EndAccept(ar), 
                        BufferSizeOfClientSocket) { DeviceID = deviceID };
                    // Registered before OnNewConnection, so handlers can already find the
                    // connection through GetClientByID or Send.
                    Clients.TryAdd(clientSocket.DeviceID, clientSocket);

                    var args = new NewConnectionComingEventArgs { ClientSocket = clientSocket };
                    OnNewConnection?.Invoke(this, args);

                    // The next accept starts only after handlers return, so connections arriving
                    // meanwhile wait in the listen backlog.
                    serverSocket.BeginAccept(OnClientConnected, null);
                }
                catch (ObjectDisposedException ex)
                {
                    // The listener or socket was disposed, so the loop is not restarted; a client
                    // already added under deviceID is closed and removed.
                    DebugTools.HandleException(ex);
                    OnBeginAcceptFailed?.Invoke(this, new EventArgs());

                    CloseClient(deviceID);
                }
                catch (SocketException ex)
                {
                    // A socket error on one connection does not stop the server: the partly
                    // registered client is dropped and a new accept is started, whose own failures
                    // are only logged.
                    DebugTools.HandleException(ex);
                    OnBeginAcceptFailed?.Invoke(this, new EventArgs());

                    CloseClient(deviceID);
                    try
                    {
                        serverSocket?.BeginAccept(OnClientConnected, null);
                    }
                    catch (ObjectDisposedException ex2)
                    {
                        DebugTools.HandleException(ex2);
                    }
                    catch (SocketException ex2)
                    {
                        DebugTools.HandleException(ex2);
                    }
                }
            }
            else
            {
                // Reached when CloseServerSocket cleared the field before this callback ran; no
                // further accept is started.
                OnBeginAcceptFailed?.Invoke(this, new EventArgs());
            }
        }

        #region "closes"
        /// <summary>
        /// Stops listening and handling incoming connections 
        /// </summary>
        public void CloseServerSocket()
        {
            // The ref parameter clears the field, which is how OnClientConnected sees that
            // listening stopped; connected clients stay open.
            Utilities_Tcp.CloseListener(ref serverSocket);
        }
        /// <summary>
        /// Closes server socket and all client sockets
        /// </summary>
        public void CloseAll()
        {
            CloseAllClients();
            CloseServerSocket();
        }
        /// <summary>
        /// Closes all client sockets
        /// </summary>
        public void CloseAllClients()
        {
            // Enumerating a ConcurrentDictionary tolerates concurrent additions and removals, so
            // accepts on other threads do not break the loop.
            foreach (var item in Clients)
            {
                item.Value?.Close();
            }
            Clients.Clear();
        }
        /// <summary>
        /// Closes a single client socket 
        /// </summary>
        public void CloseClient(Guid id)
        {
            // An unknown id leaves client null, so the call does nothing.
            Clients.TryGetValue(id, out var client);
            if (client != null)
            {
                client.Close();
                Clients.TryRemove(id, out _);
            }
        }
        public void CloseClientsByIP(IPAddress ip)
        {
            foreach (var item in Clients)
            {
                // Addresses are compared by their string form, so every connection from that host
                // is closed whatever its port; removing entries inside the loop is allowed on a
                // ConcurrentDictionary.
                if (ip.ToString() == item.Value.IPFrom.ToString())
                {
                    item.Value.Close();
                    Clients.TryRemove(item.Key, out _);
                }
            }
        }
        #endregion
        #region "reset"
        /// <summary>
        /// Restarts only the listener; connected clients keep running.
        /// </summary>
        public void Reset()
        {
            CloseServerSocket();
            Open();
        }

        /// <summary>
        /// Drops every client as well, then listens again; the result of Open is not returned.
        /// </summary>
        public void ResetAll()
        {
            CloseAll();
            Open();
        }
        #endregion
        #region "Get Client"
        public TcpIncomingConnection? GetClientByID(Guid id)
        {
            Clients.TryGetValue(id, out var client);
            return client;
        }
        #endregion

        #region "Send"
        /// <summary>
        /// An unknown ID returns false without raising any event; otherwise the result is that of
        /// TcpIncomingConnection.Send.
        /// </summary>
        public bool Send(Guid id, byte[] data)
        {
            var client = GetClientByID(id);
            return (client != null) && client.Send(data);
        }

        #endregion
        #region "events"

        /// <summary>
        /// Removes every subscriber from the three server events; connection events are cleared
        /// separately on each TcpIncomingConnection.
        /// </summary>
        public void ClearEventsHandlers()
        {
            var list = OnBeginAcceptFailed?.GetInvocationList();
            if (list != null)
            {
                foreach (var item in list)
                {
                    OnBeginAcceptFailed -= (EventHandler)item;
                }
            }
            list = OnStartServerSuccessful?.GetInvocationList();
            if (list != null)
            {
                foreach (var item in list)
                {
                    OnStartServerSuccessful -= (EventHandler)item;
                }
            }
            list = OnNewConnection?.GetInvocationList();
            if (list != null)
            {
                foreach (var item in list)
                {
                    OnNewConnection -= (EventHandler<NewConnectionComingEventArgs>)item;
                }
            }
        }
        #endregion

        #region IDisposable Support
        private bool disposedValue = false;
        /// <summary>
        /// Handlers are cleared before CloseAll, so closing sockets reaches no server subscribers;
        /// later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    ClearEventsHandlers();
                    CloseAll();
                }

                disposedValue = true;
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
