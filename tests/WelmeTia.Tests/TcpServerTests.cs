/*
 * Exercises the TCP server and outgoing connection over loopback, and holds the shared helpers
 * that the Modbus tests import statically: a free-port probe, a signal factory and a common
 * timeout. The tests wait on signals set from connection events instead of sleeping.
 */
using System.Net;
using System.Net.Sockets;
using WelmeTia.IO.TCP;
using Xunit;

namespace WelmeTia.Tests;

public class TcpServerTests
{
    /// <summary>
    /// Every await on a signal is bounded by this, so a missing event fails the test instead of
    /// hanging it.
    /// </summary>
    internal static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    /// <summary>TcpServer refuses port 0, so a free loopback port is found at run time.</summary>
    internal static ushort FreePort()
    {
        // Binding to port 0 lets the system choose a free port, which is read back and released
        // for the server to take.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        ushort port = (ushort)((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>
    /// Asynchronous continuations keep awaiting test code from running inline inside the event
    /// handler that completes the signal.
    /// </summary>
    internal static TaskCompletionSource<T> Signal<T>() => new(TaskCreationOptions.RunContinuationsAsynchronously);

    /// <summary>Bytes sent by an outgoing connection arrive at the server's incoming connection, and back.</summary>
    [Fact]
    public async Task DataCrossesBetweenOutgoingAndIncomingConnection()
    {
        using var server = new TcpServer(IPAddress.Loopback, FreePort());
        var incoming = Signal<TcpIncomingConnection>();
        var atServer = Signal<byte[]>();
        server.OnNewConnection += (_, e) =>
        {
            // The data handler is attached before the connection is handed to the test, so it is
            // in place before anything is sent.
            e.ClientSocket.OnDataComing += (_, d) => atServer.TrySetResult(d.Data);
            incoming.TrySetResult(e.ClientSocket);
        };
        Assert.True(server.Open());

        using var client = new TcpOutgoingConnection();
        var connected = Signal<bool>();
        var atClient = Signal<byte[]>();
        client.OnConnectSuccessful += (_, _) => connected.TrySetResult(true);
        client.OnDataComing += (_, d) => atClient.TrySetResult(d.Data);
        Assert.True(client.Connect(IPAddress.Loopback, server.ListenPort));
        await connected.Task.WaitAsync(Wait);
        TcpIncomingConnection connection = await incoming.Task.WaitAsync(Wait);
        Assert.Same(connection, server.GetClientByID(connection.DeviceID));

        client.Send([1, 2, 3]);
        Assert.Equal(new byte[] { 1, 2, 3 }, await atServer.Task.WaitAsync(Wait));
        Assert.True(server.Send(connection.DeviceID, [9, 8]));
        Assert.Equal(new byte[] { 9, 8 }, await atClient.Task.WaitAsync(Wait));
    }

    [Fact]
    public void OpenRefusesPortZero()
    {
        using var server = new TcpServer(IPAddress.Loopback, 0);
        bool started = false;
        server.OnStartServerSuccessful += (_, _) => started = true;
        Assert.False(server.Open());
        Assert.False(started);
    }

    /// <summary>A direct connect to a port nobody listens on reports the failure.</summary>
    [Fact]
    public void DirectConnectToClosedPortFails()
    {
        using var client = new TcpOutgoingConnection();
        bool failed = false;
        client.OnConnectFailed += (_, _) => failed = true;
        // The failure is reported synchronously: Connect returns false and the event has already
        // fired when it returns.
        Assert.False(client.Connect(IPAddress.Loopback, FreePort(), isDirectConnect: true));
        Assert.True(failed);
    }
}
