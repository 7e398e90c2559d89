using WelmeTia.Devices;
using WelmeTia.Devices.DataFrame;
using Xunit;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Tests;

public class FrameTests
{
    /// <summary>
    /// The 52-byte frame the detector board reports after taking the written settings: 'D', 47, then the
    /// settings at their places (low byte first), the checksum of bytes 0-49 at 50 and 'E' at 51.
    /// </summary>
    private static byte[] BoardFrame(WriteFrameOf2700Board gain, WriteFrameOf2700Board hv, WriteFrameOf2700Board lampTemperature, WriteFrameOf2700Board dout)
    {
        var f = new byte[ReadFrameOf2700Board.LengthOfDataFrameOf2700Board];
        void Put(int at, WriteFrameOf2700Board written, int bytes) => Array.Copy(written.Output, 4, f, at, bytes);
        f[0] = (byte)'D';
        f[1] = 47;
        Put(3, gain, 2);
        Put(10, hv, 2);
        Put(30, lampTemperature, 3);
        Put(40, dout, 3);
        f[48] = 0x02;                                                   // PMT data filter on, no error
        f[50] = (byte)f[..50].Sum(b => b);
        f[51] = (byte)'E';
        return f;
    }

    /// <summary>Lamp and detector setup: each setting written to the board comes back in the board's frame as read by the device.</summary>
    [Theory]
    [InlineData(BoardADCType.UDM)]
    [InlineData(BoardADCType.Old)]
    public void SettingsWrittenToTheBoardReadBack(BoardADCType board)
    {
        var gain = new WriteFrameOf2700Board(board) { SetPmtGainDouble = 0.5 };
        var hv = new WriteFrameOf2700Board(board) { SetPmtHVDouble = 0.8 };
        var lampTemperature = new WriteFrameOf2700Board(board) { SetLampTemperatureDouble = 45.0 };
        var dout = new WriteFrameOf2700Board(board) { SetLampDoutDouble = 1.25 };

        byte[] written = lampTemperature.Output;
        Assert.Equal(WriteFrameOf2700Board.LengthOfWriteFrameOf2700Board, written.Length);
        Assert.Equal(new byte[] { (byte)'C', 4, 0, 7 }, written[..4]);
        Assert.Equal(lampTemperature.CommandSetValue, (uint)(written[4] | written[5] << 8 | written[6] << 16));
        Assert.Equal((byte)written[..7].Sum(b => b), written[7]);
        Assert.Equal((byte)'E', written[8]);

        // The device takes the frame as the hex fields of its status reply 30.
        var read = new ReadFrameOf2700Board(board);
        Assert.True(read.InputHexStringArray(BoardFrame(gain, hv, lampTemperature, dout).Select(b => b.ToString("X2")).ToArray()));

        Assert.Equal(511u, read.PmtGainInt);                            // 0.5 of 1023, cut down
        Assert.Equal(board == BoardADCType.UDM ? 511 / 1023.0 : 0, read.PmtGainDouble, 6);
        Assert.Equal(0.8, read.PmtHvSetDouble, 2);
        Assert.Equal(45.0, read.LampTempSetDouble, 1);
        Assert.Equal(1.25, read.LampDoutSetDouble, 6);
        Assert.True(read.DetectorBoardStatus_PMT_Data_Filter);
        Assert.Equal("OK", read.DetectorBoardStatusString);
    }

    /// <summary>A frame with a wrong checksum, a short frame or a field that is not hex is refused and the last good frame is kept.</summary>
    [Fact]
    public void BadFramesAreRefused()
    {
        var setting = new WriteFrameOf2700Board(BoardADCType.UDM) { SetPmtGainInt = 300 };
        byte[] good = BoardFrame(setting, setting, setting, setting);
        var read = new ReadFrameOf2700Board(BoardADCType.UDM);
        Assert.True(read.InputRawData(good));

        byte[] badSum = (byte[])good.Clone();
        badSum[50]++;
        Assert.False(read.InputRawData(badSum));
        Assert.False(read.InputRawData(good[..51]));
        string[] hex = good.Select(b => b.ToString("X2")).ToArray();
        Assert.False(read.InputHexStringArray(hex[..51]));
        hex[20] = "G0";
        Assert.False(read.InputHexStringArray(hex));

        Assert.Equal(good, read.OutputRawData());
        Assert.Equal(300u, read.PmtGainInt);
    }

    /// <summary>A board frame whose header arrives with less than a frame queued is read whole once the rest comes.</summary>
    [Fact]
    public void AFrameSplitAfterItsHeaderIsReadOnTheNextRead()
    {
        var setting = new WriteFrameOf2700Board(BoardADCType.UDM) { SetPmtGainInt = 300 };
        byte[] frame = BoardFrame(setting, setting, setting, setting);
        var device = new Device26002700();
        int frames = 0;
        device.OnReceived2700BoardData += (_, _) => frames++;

        device.Process2700BoardFrame([.. new byte[10], .. frame[..50]], true);
        device.Process2700BoardFrame(frame[50..], true);

        Assert.Equal(1, frames);
    }
}
