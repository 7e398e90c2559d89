// Stand-in for a Modbus TCP device (slave): it listens on 127.0.0.1 and answers from the holding
// register table it keeps. Frames follow the MBAP layout WelmeTia's ModbusMessage parses: bytes 0-1
// transaction id, 2-3 protocol id, 4-5 length of what follows, 6 unit id, 7 function code, then
// the PDU data, all big endian.
using System.Net;
using System.Net.Sockets;

namespace ModbusDevice;

public sealed class ModbusTcpDevice : IDisposable
{
    private readonly TcpListener listener = new(IPAddress.Loopback, 0);
    private readonly CancellationTokenSource stop = new();

    /// <summary>Holding registers 0..n-1 (function codes 0x03 and 0x06).</summary>
    public ushort[] HoldingRegisters { get; }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public ModbusTcpDevice(int registerCount = 16)
    {
        HoldingRegisters = new ushort[registerCount];
        listener.Start();
        _ = AcceptLoopAsync();
    }

    private async Task AcceptLoopAsync()
    {
        try
        {
            while (!stop.IsCancellationRequested)
                _ = ServeAsync(await listener.AcceptTcpClientAsync(stop.Token));
        }
        catch (Exception) when (stop.IsCancellationRequested) { }
    }

    private async Task ServeAsync(TcpClient client)
    {
        using (client)
        {
            NetworkStream stream = client.GetStream();
            byte[] header = new byte[7];
            try
            {
                while (true)
                {
                    await stream.ReadExactlyAsync(header, stop.Token);
                    byte[] pdu = new byte[(header[4] << 8 | header[5]) - 1];
                    await stream.ReadExactlyAsync(pdu, stop.Token);

                    byte[] reply = Answer(pdu);
                    byte[] frame = new byte[7 + reply.Length];
                    Array.Copy(header, frame, 4);            // transaction and protocol id echoed
                    frame[4] = (byte)((reply.Length + 1) >> 8);
                    frame[5] = (byte)(reply.Length + 1);
                    frame[6] = header[6];                    // unit id
                    reply.CopyTo(frame, 7);
                    await stream.WriteAsync(frame, stop.Token);
                }
            }
            catch (Exception) { }    // peer closed or device stopped
        }
    }

    /// <summary>Builds the response PDU (function code first) for one request PDU.</summary>
    private byte[] Answer(byte[] pdu)
    {
        byte func = pdu[0];
        int address = pdu.Length >= 3 ? pdu[1] << 8 | pdu[2] : -1;
        int value = pdu.Length >= 5 ? pdu[3] << 8 | pdu[4] : -1;
        lock (HoldingRegisters)
        {
            switch (func)
            {
                case 0x03:    // read holding registers: address, count -> byte count, values
                    if (address < 0 || value < 1 || address + value > HoldingRegisters.Length)
                        return [(byte)(func | 0x80), 0x02];
                    byte[] read = new byte[2 + 2 * value];
                    read[0] = func;
                    read[1] = (byte)(2 * value);
                    for (int i = 0; i < value; i++)
                    {
                        read[2 + 2 * i] = (byte)(HoldingRegisters[address + i] >> 8);
                        read[3 + 2 * i] = (byte)HoldingRegisters[address + i];
                    }
                    return read;
                case 0x06:    // write single register: address, value -> echo of the request
                    if (address < 0 || value < 0 || address >= HoldingRegisters.Length)
                        return [(byte)(func | 0x80), 0x02];
                    HoldingRegisters[address] = (ushort)value;
                    return pdu[..5];
                default:
                    return [(byte)(func | 0x80), 0x01];    // illegal function
            }
        }
    }

    public void Dispose()
    {
        stop.Cancel();
        listener.Stop();
    }
}
