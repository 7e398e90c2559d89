namespace WelmeTia.Devices;

public class ReceivedAD24DataEventArgs : BaseEventArgs
{
    public byte[]? RawData { get; set; }

    /// <summary>
    /// Readings decoded from RawData; either array may be null.
    /// </summary>
    public double[]? Data { get; set; }

    /// <summary>
    /// serves as an <b>index</b>, should be <b>one-based</b>
    /// </summary>
    public int ReadingLineCounter { get; set; }

    public bool IsTheFirstReading { get; set; }
}
