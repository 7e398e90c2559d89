namespace WelmeTia.Data.DataProcess.Peak;

/// <summary>
/// Represents different methods for smoothing data (e.g., a time series).
/// </summary>
public enum SmoothingMethod
{
    /// <summary>
    /// Represents the SMA method.
    /// </summary>
    Simple_Moving_Average = 0x00,       // Simple Moving Average
    /// <summary>
    /// Represents the EMA method.
    /// </summary>
    Exponential_Moving_Average = 0x01   // Exponential Moving Average
}
