/*
 * Carries one 2700 board reading: a data point, the parsed frame when one is present, and flags
 * for first reading, board reading and instrument polling.
 */
using WelmeTia.Devices.DataFrame;

namespace WelmeTia.Devices;

public class Received2700BoardDataEventArgs : BaseEventArgs
{

    /// <summary>
    /// (0x dd.ddd2)
    /// </summary>
    public double DataPoint { get; set; }

    public bool IsTheFirstReading { get; set; }

    public ReadFrameOf2700Board? DataFrame { get; set; }

    public bool IsBoardReading { get; set; }

    public bool IsInstrumentPolling { get; set; }
}
