/*
 * Holds shared TCP defaults and helpers: constants used by TcpServer and TcpIncomingConnection,
 * routines that close listener and connection sockets, and queries that list the machine's
 * adapters and their IPv4 addresses as strings. The two close helpers differ: CloseListener also
 * nulls the caller's variable through ref, while CloseSocket shuts down both directions first and
 * only closes the object it receives.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using WelmeTia.Utilities;

namespace WelmeTia.IO.TCP
{
    public static class Utilities_Tcp
    {
        /// <summary>
        /// 502 is the registered TCP port for Modbus.
        /// </summary>
        public const ushort DefaultModBusServerPort = 502;
        public const int DefaultBufferSize = 2048;
        public const int DefaultMaxConnections = 1000;

        public static void CloseListener(ref Socket socket)
        {
            if (socket != null)
            {
                socket.Close();
                socket.Dispose();
            }
            socket = null;
        }

        /// <summary>
        /// Shutdown errors are logged and swallowed so Close and Dispose still run; a null socket
        /// is ignored.
        /// </summary>
        public static void CloseSocket(Socket? socket)
        {
            if (socket != null)
            {
                try
                {
                    socket.Shutdown(SocketShutdown.Both);
                }
                catch (SocketException ex)
                {   
                    DebugTools.HandleException(ex);
                }
                catch (ObjectDisposedException ex)
                {   
                    DebugTools.HandleException(ex);
                }
                socket.Close();
                socket.Dispose();
            }
        }

        /// <summary>
        /// Closes all clients and the listener but leaves the server object usable, so Open can
        /// start it again.
        /// </summary>
        public static void CloseServer(ref TcpServer serverSocket)
        {
            serverSocket.CloseAll();
        }
        /// <summary>
        /// Concatenates the IPv4 addresses of every adapter in adapter order; no adapter is
        /// filtered out, so loopback and down adapters contribute too.
        /// </summary>
        public static List<string> GetIPAddresses()
        {
            var adapterIPs = new List<string>();

            foreach (NetworkInterface adapter in GetNetworkAdapters())
            {
                adapterIPs.AddRange(GetIPAddresses(adapter).ToArray());
                var mac = adapter.GetPhysicalAddress().ToString();
            }
            return adapterIPs;
        }
        public static List<string> GetIPAddresses(NetworkInterface adapter)
        {
            List<string> adapterIPs = new List<string>();
            // A null adapter yields an empty list.
            if (adapter != null)
            {
                IPAddress? adapterIP;
                foreach (UnicastIPAddressInformation ip in adapter.GetIPProperties().UnicastAddresses)
                {
                    adapterIP = ip.Address;
                    // InterNetwork keeps only IPv4 addresses; IPv6 unicast addresses are skipped.
                    if (adapterIP.AddressFamily == AddressFamily.InterNetwork)
                        adapterIPs.Add(adapterIP.ToString());
                }
            }
            return adapterIPs;
        }
        public static List<NetworkInterface> GetNetworkAdapters()
        {
            return [.. NetworkInterface.GetAllNetworkInterfaces()];
        }
    }
}
