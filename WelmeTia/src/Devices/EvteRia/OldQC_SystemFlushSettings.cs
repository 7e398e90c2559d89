/*
 * Holds the system-flush settings: the number of flush cycles, a peak-area threshold that triggers
 * a flush, a lower threshold that stops it, and whether to stop at the maximum number of cycles.
 * The setters correct input as it arrives. A cycle count outside 1 to 10 becomes 1. A non-positive
 * threshold goes back to its default. Otherwise each threshold is pushed so the trigger stays at
 * least 1 above the stop value. Each threshold setter reads the other's current value, so the
 * order of assignment changes the result. Clone is a plain memberwise copy.
 */
using WelmeTia.Devices.CustomEditors_SyncFusion;
using LiteDB;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
namespace WelmeTia.Devices.EvteRia;

[Editor(typeof(double), typeof(Obsolete_DoubleType_Editor))]
public class OldQC_SystemFlushSettings : ICloneable
{
    private        int    _FlushTimes                  = OldQC_Settings.Default_Flush_Time;
    /// <summary>
    /// Both thresholds start from the defaults in OldQC_Settings. The first assignment to either
    /// setter compares against these starting values.
    /// </summary>
    private        double _TriggeredThresholdOfPeakArea { get; set; } = OldQC_Settings.Default_System_Flush_PeakArea_Triger_Threshold;
    private        double _StopThresholdOfPeakArea { get; set; } = OldQC_Settings.Default_System_Flush_PeakArea_Stop_Threshold;

    /// <summary>
    /// Bounds of the range FlushTimes accepts.
    /// </summary>
    public const   int    MinimumFlushTimes            = 1;
    public const   int    MaximumFlushTimes            = 10;

    [Display(Name = "Stop Flush when reaches the maximum flush cycles"                        , Description = "Stop Flush when reaches the maximum flush cycles")]
    public         bool   StopWhenReachesMaximumCycles { get; set; } = true;

    [BsonIgnore]
    [Display(Name = "Flush cycles"                                            , Description = "Flush how many times when exceed the threshold.")]
    public virtual int    FlushTimes
    {
        get => _FlushTimes;
        set
        {
            // Out-of-range values are not clamped to the nearest bound. Both 12 and 0 end up as 1.
            if (value > MaximumFlushTimes)
            {
                _FlushTimes = 1;
            }
            else if (value < MinimumFlushTimes)
            {
                _FlushTimes = 1;
            }
            else
            {
                _FlushTimes = value;
            }
        }
    }


    [BsonIgnore]
    [Display(Name = "Threshold of Peak Area to trigger flush (Peak Area Unit)"                 , Description = "Threshold of Peak Area to trigger flush (Peak Area Unit)")]
    public virtual double TriggeredThresholdOfPeakArea
    {
        get => _TriggeredThresholdOfPeakArea;
        set
        {
            if (value > 0.0)
            {
                // The trigger threshold must exceed the stop threshold by more than 1, or it is
                // raised to exactly stop + 1. With stop at 10, a value of 50 is kept, but 11 or 5
                // is stored as 11.
                if (value > _StopThresholdOfPeakArea + 1)
                {
                    _TriggeredThresholdOfPeakArea = value;
                }
                else
                {
                    _TriggeredThresholdOfPeakArea = _StopThresholdOfPeakArea + 1;
                }
            }
            else
            {
                // The default is stored as is, without the comparison to the stop threshold above.
                _TriggeredThresholdOfPeakArea = OldQC_Settings.Default_System_Flush_PeakArea_Triger_Threshold;
            }
        }
    }

    
    [BsonIgnore]
    [Display(Name = "Threshold of Peak Area to stop flush (Peak Area Unit)"                    , Description = "Threshold of Peak Area to stop flush (Peak Area Unit)")]
    public virtual double StopThresholdOfPeakArea
    {
        get => _StopThresholdOfPeakArea;
        set
        {
            if (value > 0.0)
            {
                // This mirrors the trigger setter. With the trigger at 100, a value of 40 is kept,
                // but 99 or 150 is stored as 99.
                if (value < _TriggeredThresholdOfPeakArea - 1)
                {
                    _StopThresholdOfPeakArea = value;
                }
                else
                {
                    _StopThresholdOfPeakArea = _TriggeredThresholdOfPeakArea - 1;
                }
            }
            else
            {
                _StopThresholdOfPeakArea = OldQC_Settings.Default_System_Flush_PeakArea_Stop_Threshold;
            }
        }
    }

    /// <summary>
    /// Yes/No text for StopWhenReachesMaximumCycles, used by ToStringWithDetails. It is hidden from
    /// property browsing.
    /// </summary>
    [BsonIgnore]
    [Browsable(false)]
    public string StopWhenReachesMaximumCycles_Display
    {
        get
        {
            if (StopWhenReachesMaximumCycles == false)
            {
                return "No";
            }
            else
            {
                return "Yes";
            }
        }
    }

    /// <summary>
    /// A memberwise copy is enough here, because every field is an int, double or bool.
    /// </summary>
    public object Clone()
    {
        return MemberwiseClone();
    }

    /// <summary>
    /// Every branch builds the same default instance, so the method type does not change the
    /// result.
    /// </summary>
    public static OldQC_SystemFlushSettings Create(Types.MethodType methodType)
    {
        return methodType switch
        {
            Types.MethodType.EPA_1631         or
            Types.MethodType.EPA_1631_V2      => new OldQC_SystemFlushSettings(),
            Types.MethodType.EPA_2457         or
            Types.MethodType.EPA_2457_V2      => new OldQC_SystemFlushSettings(),
            Types.MethodType.EPA_IO5          or
            Types.MethodType.EPA_IO5_V2       => new OldQC_SystemFlushSettings(),
            Types.MethodType.ASTM_D6350_NaturalGas or
            Types.MethodType.ASTM_D6350_NaturalGas_V2 => new OldQC_SystemFlushSettings(),
            Types.MethodType.EPA_1630         => new OldQC_SystemFlushSettings(),
            _                                 => new OldQC_SystemFlushSettings(),
        };
    }
    /// <summary>
    /// Initializers run in the order written: FlushTimes, then the trigger, then the stop
    /// threshold. Each value still goes through its setter. A flushTimes of 15 passes the &gt; 0
    /// test, but the setter turns it into 1. If the starting stop threshold were 10, a trigger of 5
    /// would become 11, and a stop of 50 would then become 10.
    /// </summary>
    public static OldQC_SystemFlushSettings Create(int flushTimes, double triggeredThresholdOfPeakArea, double stopThresholdOfPeakArea)
    {
        return new OldQC_SystemFlushSettings
        {
            FlushTimes                = flushTimes > 0                ? flushTimes                : OldQC_Settings.Default_Flush_Time,
            TriggeredThresholdOfPeakArea              = triggeredThresholdOfPeakArea > 0.0              ? triggeredThresholdOfPeakArea              : OldQC_Settings.Default_System_Flush_PeakArea_Triger_Threshold,
            StopThresholdOfPeakArea   = stopThresholdOfPeakArea > 0.0 ? stopThresholdOfPeakArea : OldQC_Settings.Default_System_Flush_PeakArea_Stop_Threshold,
        };
    }

    /// <summary>
    /// Returns an empty string. ToStringWithDetails gives the readable form.
    /// </summary>
    public override string ToString()
    {
        return string.Empty;
    }

    /// <summary>
    /// Produces four numbered lines separated by "\n", and the last line shows Yes or No.
    /// </summary>
    public string ToStringWithDetails()
    {
        return $"1. Flush Times: {FlushTimes}\n" +
               $"2. Triggered Threshold Of Peak Area: {TriggeredThresholdOfPeakArea}\n" +
               $"3. Stop Threshold Of Peak Area: {StopThresholdOfPeakArea}\n" +
               $"4. Stop When Reaches Maximum Cycles: {StopWhenReachesMaximumCycles_Display}";
    }
}
