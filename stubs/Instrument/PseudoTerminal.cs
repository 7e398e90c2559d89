// Stand-in for the instrument's serial cable: a Linux pseudo-terminal. The program opens the slave
// side (/dev/pts/N) as its COM port; this side reads what it sends and writes the answers.
using System.Runtime.InteropServices;
using System.Text;

namespace Instrument;

/// <summary>
/// A raw-mode pseudo-terminal that hands each line from the far side (bytes up to CR; LF bytes
/// that start a line are dropped) to <c>answer</c> and writes back what that returns.
/// </summary>
public sealed class PseudoTerminal : IDisposable
{
    private const int O_RDWR = 2, O_NOCTTY = 0x100, TCSANOW = 0;
    private const short POLLIN = 1;

    [StructLayout(LayoutKind.Sequential)]
    private struct PollFd { public int Fd; public short Events; public short REvents; }

    [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
    [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int ptsname_r(int fd, byte[] buf, nint len);
    [DllImport("libc", SetLastError = true)] private static extern int tcgetattr(int fd, byte[] termios);
    [DllImport("libc", SetLastError = true)] private static extern int tcsetattr(int fd, int action, byte[] termios);
    [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
    [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
    [DllImport("libc", SetLastError = true)] private static extern int close(int fd);
    [DllImport("libc", SetLastError = true)] private static extern nint read(int fd, byte[] buf, nint count);
    [DllImport("libc", SetLastError = true)] private static extern nint write(int fd, byte[] buf, nint count);
    [DllImport("libc", SetLastError = true)] private static extern int poll(ref PollFd fds, nuint nfds, int timeout);

    private readonly int _master, _slave;
    private readonly Func<byte[], byte[]?> _answer;
    private readonly Thread _pump;
    private volatile bool _running = true;

    /// <summary>The path the program opens as its serial port, e.g. /dev/pts/3.</summary>
    public string SlavePath { get; }

    public PseudoTerminal(Func<byte[], byte[]?> answer)
    {
        _answer = answer;
        _master = posix_openpt(O_RDWR | O_NOCTTY);
        if (_master < 0 || grantpt(_master) != 0 || unlockpt(_master) != 0)
            throw new IOException($"No pseudo-terminal: errno {Marshal.GetLastPInvokeError()}");

        var name = new byte[128];
        if (ptsname_r(_master, name, name.Length) != 0)
            throw new IOException($"ptsname_r failed: errno {Marshal.GetLastPInvokeError()}");
        SlavePath = Encoding.ASCII.GetString(name, 0, Array.IndexOf(name, (byte)0));

        // Raw mode: no echo, no line editing, no CR/LF translation (termios is at most 60 bytes).
        var termios = new byte[256];
        tcgetattr(_master, termios);
        cfmakeraw(termios);
        tcsetattr(_master, TCSANOW, termios);

        // Holding the slave open keeps the master readable while the program closes and reopens
        // its port; this side never reads the slave, so the program still gets every answer.
        _slave = open(SlavePath, O_RDWR | O_NOCTTY);

        // Numbers in answers are written with the invariant culture.
        _pump = new Thread(Pump) { IsBackground = true, Name = "pty " + SlavePath, CurrentCulture = System.Globalization.CultureInfo.InvariantCulture };
        _pump.Start();
    }

    private void Pump()
    {
        var buffer = new byte[4096];
        var line = new List<byte>();
        while (_running)
        {
            var fd = new PollFd { Fd = _master, Events = POLLIN };
            if (poll(ref fd, 1, 50) <= 0 || (fd.REvents & POLLIN) == 0)
                continue;

            nint count = read(_master, buffer, buffer.Length);
            if (count <= 0)
            {
                Thread.Sleep(20);
                continue;
            }

            for (int i = 0; i < count; i++)
            {
                byte b = buffer[i];
                if (b == 13)
                {
                    byte[]? reply = _answer(line.ToArray());
                    line.Clear();
                    if (reply != null)
                        Write(reply);
                }
                else if (b != 10 || line.Count > 0)
                {
                    line.Add(b);
                }
            }
        }
    }

    private void Write(byte[] data)
    {
        for (int offset = 0; offset < data.Length;)
        {
            nint written = write(_master, offset == 0 ? data : data[offset..], data.Length - offset);
            if (written <= 0)
                return;
            offset += (int)written;
        }
    }

    public void Dispose()
    {
        if (!_running)
            return;
        _running = false;
        _pump.Join();
        if (_slave >= 0)
            close(_slave);
        close(_master);
    }
}
