using System.Net;
using System.Net.Sockets;
using ModbusDevice;
using WelmeTia.IO.TCP;
using WelmeTia.Modbus;
using Xunit;
using static WelmeTia.Tests.TcpServerTests;

namespace WelmeTia.Tests;

/// <summary>
/// A Modbus master (plain TcpClient) talks to ModbusViaTCP's server; the proxy opens its own link to
/// the slave (the ModbusDevice stand-in) on the first request and hands the reply back.
/// </summary>
public sealed class ModbusTests : IDisposable
{
    private readonly ModbusTcpDevice device = new(16);
    private readonly ModbusViaTCP proxy = new();
    private readonly TcpClient master = new();

    public ModbusTests()
    {
        proxy.TCPMasterRemoteIP = IPAddress.Loopback;
        proxy.TCPMasterRemotePort = (ushort)device.Port;
        ushort port = FreePort();
        Assert.True(proxy.StartTCPServer(IPAddress.Loopback, port, 2048, 10));

        // Requests are sent only once the proxy has hooked the accepted connection.
        var accepted = Signal<bool>();
        proxy.OnNewConnectionComing += (_, _) => accepted.TrySetResult(true);
        master.Connect(IPAddress.Loopback, port);
        accepted.Task.WaitAsync(Wait).GetAwaiter().GetResult();
    }

    public void Dispose()
    {
        master.Dispose();
        proxy.Dispose();
        device.Dispose();
    }

    /// <summary>MBAP frame: transaction id, protocol 0, length 6, unit 1, function, two big-endian words.</summary>
    private static byte[] Frame(ushort transaction, byte function, ushort address, ushort value)
        => [(byte)(transaction >> 8), (byte)transaction, 0, 0, 0, 6, 1, function,
            (byte)(address >> 8), (byte)address, (byte)(value >> 8), (byte)value];

    private async Task<byte[]> RoundTrip(byte[] request)
    {
        using var cts = new CancellationTokenSource(Wait);
        NetworkStream stream = master.GetStream();
        await stream.WriteAsync(request, cts.Token);
        byte[] header = new byte[7];
        await stream.ReadExactlyAsync(header, cts.Token);
        byte[] reply = new byte[6 + (header[4] << 8 | header[5])];
        header.CopyTo(reply, 0);
        await stream.ReadExactlyAsync(reply.AsMemory(7), cts.Token);
        return reply;
    }

    /// <summary>The stored session of the newest message in the live queue (which is emptied).</summary>
    private ModbusRequestAndResponse LastSession()
    {
        ModbusMessage message = null, last = null;
        while (proxy.ModbusComm.DequeueAMessage(ref message))
            last = message;
        return proxy.ModbusComm.PeekMessage(last.IndexKey);
    }

    [Fact]
    public async Task WriteAndReadHoldingRegistersThroughProxy()
    {
        device.HoldingRegisters[3] = 0x1234;
        byte[] write = Frame(1, 0x06, 4, 0xBEEF);
        Assert.Equal(write, await RoundTrip(write));    // a single write is echoed
        Assert.Equal(0xBEEF, device.HoldingRegisters[4]);

        byte[] reply = await RoundTrip(Frame(2, 0x03, 3, 2));
        Assert.Equal(new byte[] { 0, 2, 0, 0, 0, 7, 1, 0x03, 4, 0x12, 0x34, 0xBE, 0xEF }, reply);

        // The read and its reply are filed as one session.
        ModbusRequestAndResponse session = LastSession();
        Assert.Equal(3, session.Request.Message.DataAddress);
        Assert.Equal(2, session.Request.Message.TotalNumberOfRequestData);
        Assert.True(session.Response.Message.IsCorrectMessage);
        Assert.Equal(4, session.Response.Message.TotalNumberOfResponseData);
        Assert.Equal(new byte[] { 0x12, 0x34, 0xBE, 0xEF }, session.Response.Message.RespondDataBody);
    }

    /// <summary>An exception reply (function code | 0x80) is passed on but filed as incorrect.</summary>
    [Fact]
    public async Task ExceptionReplyIsMarkedIncorrect()
    {
        byte[] reply = await RoundTrip(Frame(7, 0x03, 15, 2));    // past the end of the table
        Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 3, 1, 0x83, 0x02 }, reply);

        ModbusRequestAndResponse session = LastSession();
        Assert.True(session.Request.Message.IsCorrectMessage);
        Assert.Equal(0x83, session.Response.Message.FuncCode);
        Assert.False(session.Response.Message.IsCorrectMessage);
    }

    /// <summary>
    /// A request too short for its function code is filed as a wrong request and not forwarded: were
    /// it forwarded, the device would read the next frame into it and the write below would fail.
    /// </summary>
    [Fact]
    public async Task TruncatedRequestIsNotForwarded()
    {
        var filed = Signal<bool>();
        proxy.OnNewModbusCommComing += (_, _) => filed.TrySetResult(true);
        await master.GetStream().WriteAsync(Frame(1, 0x06, 4, 0xBEEF).AsMemory(0, 10));
        await filed.Task.WaitAsync(Wait);
        ModbusRequestAndResponse wrong = LastSession();
        Assert.Null(wrong.Request);
        Assert.Equal(ModbusMessage.ModbusMessageType.WrongRequest, wrong.WrongRequest.Message.MessageType);

        byte[] write = Frame(2, 0x06, 5, 0x0102);
        Assert.Equal(write, await RoundTrip(write));
        Assert.Equal(0, device.HoldingRegisters[4]);
        Assert.Equal(0x0102, device.HoldingRegisters[5]);
    }

    /// <summary>
    /// With a little-endian data setting, a write-multiple request has only its register data swapped
    /// (not the byte count), and a write reply, which carries no data, passes through unchanged.
    /// </summary>
    [Fact]
    public void LittleEndianDataSettingSwapsOnlyTheDataOfWriteFrames()
    {
        var littleEndian = new ModbusEndiannessAndAddressOffset { Endianness = ModbusEndiannessAndAddressOffset.ModbusEndianness.InsideLittleEndian };
        var bigEndian = new ModbusEndiannessAndAddressOffset();
        ModbusMessage Parse(byte[] frame, ModbusMessage.ModbusMessageType type) => new(frame, DateTime.Now, type, littleEndian, "", "", bigEndian, bigEndian);

        byte[] request = [0, 1, 0, 0, 0, 11, 1, 0x10, 0, 4, 0, 2, 4, 0x11, 0x22, 0x33, 0x44];
        Assert.Equal([4, 0x22, 0x11, 0x44, 0x33], Parse(request, ModbusMessage.ModbusMessageType.Request).Message.SendingMessage[12..]);
        byte[] reply = [0, 1, 0, 0, 0, 6, 1, 0x10, 0, 4, 0, 2];
        Assert.Equal(reply, Parse(reply, ModbusMessage.ModbusMessageType.Response).Message.SendingMessage);
        // Registers read under the same setting take their low byte first, as the frame above does.
        Assert.Equal([0x2211, 0x4433], Utilities_Modbus.BytesToUShortsForImcompatibleModbus([0x11, 0x22, 0x33, 0x44], littleEndian));
    }
}
