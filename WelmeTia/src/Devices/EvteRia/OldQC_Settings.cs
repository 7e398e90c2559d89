/*
 * Holds the quality-control settings for one sample type. Each check has an on/off switch, a
 * threshold and an action to take when the threshold is exceeded; the threshold is a single
 * number, a per-species list, or a low-to-high recovery window. The static Create method picks a
 * preset by sample type and then by method, building it from small helpers that each turn one
 * check on. The per-species lists are indexed by peak index, and the GetCorrect methods read them
 * at CurrentPeakIndexOfPrimarySpecie, falling back to fixed values when that index has no entry.
 * Actions are stored as enums but edited through string wrappers that LiteDB does not store, and
 * NeedsToHideThisProperty lets the property editor hide the rows of checks that are off.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using LiteDB;

using WelmeTia.Data.DataProcess;



namespace WelmeTia.Devices.EvteRia;

/// <summary>
/// The constructor is protected, so code outside this class and its subclasses gets instances from
/// the static Create presets or from Clone rather than with new.
/// </summary>
public class OldQC_Settings : ICloneable
{
    #region Class Members

    /// <summary>
    /// The leading spaces in these display names pad the labels of threshold and action rows. The
    /// default here is 0.1, and the calibration-blank preset for EPA_1631 lowers it to 0.01.
    /// </summary>
    [Display(Name = "      Threshold", Description = "Threshold of Standard Deviation of Blank Samples")]
    public double BlankSDThreshold { get; set; } = 0.1;
    /// <summary>
    /// Has a protected setter, so outside code changes the entries only through
    /// SetBlankReadingThresholdList. The list index is the peak index of a species.
    /// </summary>
    [Display(Name = "      Threshold", Description = "Threshold of Readings of each species of Blank Samples")]
    public Customized_List_Double_BlankSamplesReadingsThreshold BlankReadingThresholdList { get; protected set; } = new Customized_List_Double_BlankSamplesReadingsThreshold();

    /// <summary>
    /// Starts at the flush trigger constant of 60000, which is the same value the regular-sample
    /// preset assigns again.
    /// </summary>
    [Display(Name = "      Threshold (Peak Area Unit)", Description = "Threshold of Peak Area (Peak Area Unit)")]
    public double PeakAreaThreshold { get; set; } = Default_System_Flush_PeakArea_Triger_Threshold;
    /// <summary>
    /// Hidden from the editor, which shows PeakArea_TakeActionTypeEditing instead. Unlike most
    /// action fields, which start at the enum's default value, this one starts at Flush.
    /// </summary>
    [Browsable(false)]
    public Types.QC_Action_Type PeakArea_TakeActionType { get; set; } = Types.QC_Action_Type.Flush;


    /// <summary>
    /// Shown in the editor but not editable there. The default is built with the two-argument
    /// DataPoint constructor, while the presets that turn this check on set X_LowRange and
    /// Y_HighRange directly.
    /// </summary>
    [Editable(false)]
    [Display(Name = "      Threshold", Description = "Recovery of the Lowest Standards")]
    public DataPoint TheLowestStandardRecoveryThreshold { get; set; } = new DataPoint(0, 2);
    /// <summary>
    /// Starts at Suspend_Run. CreateWithLowestStandardRecoveryChecking overwrites it with whatever
    /// action the preset passes in.
    /// </summary>
    [Browsable(false)]
     public Types.QC_Action_Type TheLowestStandardRecovery_TakeActionType { get; set; } = Types.QC_Action_Type.Suspend_Run;

    /// <summary>
    /// Each entry is a recovery window for one species, with X_LowRange as the low bound and
    /// Y_HighRange as the high bound, both given as fractions of the expected value.
    /// </summary>
    [Display(Name = "      Threshold", Description = "Threshold of Recovery")]
    public Customized_List_DataPoint_RecoveryThreshold RecoveryThresholdList { get; protected set; } = new Customized_List_DataPoint_RecoveryThreshold();
    
    /// <summary>
    /// One RPD limit per species, read by peak index in the same way as the blank reading list.
    /// </summary>
    [Display(Name = "      Threshold", Description = "Threshold of Relative Percent Difference")]
    public Customized_List_Double_RPDThreshold RPDThresholdList { get; protected set; } = new Customized_List_Double_RPDThreshold();

    #endregion
    
    #region Consatants

    /// <summary>
    /// Used both as the initial value of NumberOfSamplesBetweenTwoMatrixSpikesThreshold and by the
    /// regular-sample preset.
    /// </summary>
    public const int DefaultNumberOfSamplesThatRequiresMatrixSpike = 10;
    public const double Default_System_Flush_PeakArea_Triger_Threshold = 60000;
    /// <summary>
    /// Also serves as the fallback that GetBlankReadingThresholdByPeakIndex returns when the peak
    /// index has no stored blank limit.
    /// </summary>
    public const double Default_System_Flush_PeakArea_Stop_Threshold = 50;
    public const int Default_Flush_Time = 6;

    #endregion

    #region Constructors

    protected OldQC_Settings()
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Hidden from the property editor, so it cannot be changed there.
    /// </summary>
    [Browsable(false)]
    public int QC_SettingsId { get; set; }

    /// <summary>
    /// Selects which entry of the per-species lists the GetCorrect methods read. CreateDefault sets
    /// it to the caller's index, and CreateWithoutPeakIndex leaves it at 0.
    /// </summary>
    [Browsable(false)]
    public int CurrentPeakIndexOfPrimarySpecie { get; set; }


    /// <summary>
    /// The switch row is read-only in the editor, and NeedsToHideThisProperty hides it whenever the
    /// switch is off, so only a preset or code can turn a check on.
    /// </summary>
    [Display(Name = "Checking Standard Deviation of Blank Samples", Description = "Checking Standard Deviation of Blank Samples")]

    [Editable(false)]
    public bool BlankSD_IsChecking { get; set; }

    /// <summary>
    /// Has no initializer, so a new object starts with the enum's default value until a preset
    /// assigns an action.
    /// </summary>
    [Browsable(false)]
    public Types.QC_Action_Type BlankSD_TakeActionType { get; set; }

    /// <summary>
    /// Marked BsonIgnore, so only the enum above is persisted and this string exists only for
    /// editing.
    /// </summary>
    [Display(Name = "      Action Type", Description = "Action to take when exceed the threshold")]
    [BsonIgnore]
    public string BlankSD_TakeActionTypeEditing
    {
        // The getter maps the stored enum to its display name through Types.
        get { return (Types.GetFriendlyName_QC_Action(BlankSD_TakeActionType)); }
        // The current action is passed in with the name; what it is used for is decided in Types.
        set { BlankSD_TakeActionType = (Types.FindQC_Action_TypeByFriendlyName(BlankSD_TakeActionType, value)); }
    }


    /// <summary>
    /// Example: the EPA_1630 calibration-blank preset stores four limits of 0.02, so a peak index
    /// of 2 gives 0.02 and a peak index of 5 gives 50.
    /// </summary>
    [BsonIgnore]
    public double GetCorrectBlankReadingThreshold()
    {
        return GetBlankReadingThresholdByPeakIndex(CurrentPeakIndexOfPrimarySpecie);
    }





    /// <summary>
    /// Same pattern as the blank SD switch: read-only in the editor and hidden while off.
    /// </summary>
    [Display(Name = "Checking Readings of each species of Blank Samples", Description = "Checking Readings of each species of Blank Samples")]

    [Editable(false)]
    public bool BlankReading_IsChecking { get; set; }


    /// <summary>
    /// Clears first, so a null or empty list leaves no thresholds and every lookup falls back to
    /// 50.
    /// </summary>
    public void SetBlankReadingThresholdList(IList<double> list)
    {
        // Clears the existing instance rather than assigning a new one, unlike the private
        // builders, which replace the list outright.
        BlankReadingThresholdList.Clear();
        if (list != null && list.Count > 0)
        {
            // The doubles are copied in, so later changes to the caller's list do not reach these
            // settings.
            BlankReadingThresholdList.AddRange(list);
        }
    }

    /// <summary>
    /// Example: with the list {0.05}, a peak index of 0 returns 0.05, while a peak index of 1 or -1
    /// returns 50.
    /// </summary>
    public double GetBlankReadingThresholdByPeakIndex(int peakIndex)
    {
        // An index outside the list, including any index when the list is empty, falls back to the
        // flush stop threshold (50) rather than throwing, so a blank check always has a limit.
        if (peakIndex < 0 || peakIndex >= BlankReadingThresholdList.Count)
        {
            return Default_System_Flush_PeakArea_Stop_Threshold;
        }


        // Returns the stored value unchanged; there is no scaling by species here.
        return BlankReadingThresholdList[peakIndex];
    }







    /// <summary>
    /// Hidden raw enum; the editor changes it through BlankReading_TakeActionTypeEditing.
    /// </summary>
    [Browsable(false)]
    public Types.QC_Action_Type BlankReading_TakeActionType { get; set; }

    /// <summary>
    /// A string wrapper with the same round trip through Types as the other editing properties;
    /// LiteDB skips it.
    /// </summary>
    [Display(Name = "      Action Type", Description = "Action to take when exceed the threshold")]
    [BsonIgnore]
    public string BlankReading_TakeActionTypeEditing
    {
        get { return (Types.GetFriendlyName_QC_Action(BlankReading_TakeActionType)); }
        set { BlankReading_TakeActionType = (Types.FindQC_Action_TypeByFriendlyName(BlankReading_TakeActionType, value)); }
    }


    /// <summary>
    /// When the regular-sample presets turn this on, a peak area above PeakAreaThreshold leads to
    /// the Flush action.
    /// </summary>
    [Display(Name = "Checking Peak Area", Description = "Checking Peak Area")]

    [Editable(false)]
    public bool PeakArea_IsChecking { get; set; }


    /// <summary>
    /// Edits PeakArea_TakeActionType through its display name, so a value of Flush shows as the
    /// name Types gives it.
    /// </summary>
    [Display(Name = "      Action Type", Description = "Action to take when exceed the threshold")]
    [BsonIgnore]
    public string PeakArea_TakeActionTypeEditing
    {
        get { return (Types.GetFriendlyName_QC_Action(PeakArea_TakeActionType)); }
        set { PeakArea_TakeActionType = (Types.FindQC_Action_TypeByFriendlyName(PeakArea_TakeActionType, value)); }
    }

    /// <summary>
    /// The window this check uses is TheLowestStandardRecoveryThreshold, which is a single window
    /// and not a per-species list.
    /// </summary>
    [Display(Name = "Checking Recovery of the Lowest Standard", Description = "Checking Recovery of the Lowest Standard")]

    [Editable(false)]
    public bool TheLowestStandardRecovery_IsChecking { get; set; }


    /// <summary>
    /// Same editing wrapper pattern, backed by TheLowestStandardRecovery_TakeActionType.
    /// </summary>
    [Display(Name = "      Action Type", Description = "Action to take when exceed the threshold")]
    [BsonIgnore]
    public string TheLowestStandardRecovery_TakeActionTypeEditing
    {
        get { return (Types.GetFriendlyName_QC_Action(TheLowestStandardRecovery_TakeActionType)); }
        set { TheLowestStandardRecovery_TakeActionType = (Types.FindQC_Action_TypeByFriendlyName(TheLowestStandardRecovery_TakeActionType, value)); }
    }

    /// <summary>
    /// Example: the EPA_1631 IPR preset stores one window built from 0.79 and 1.21, so a peak index
    /// of 0 returns that stored DataPoint and any other index returns a new 0-to-10 window.
    /// </summary>
    [BsonIgnore]
    public DataPoint GetCorrectRecoveryThreshold()
    {
        return GetRecoveryThresholdByPeakIndex(CurrentPeakIndexOfPrimarySpecie);
    }



    /// <summary>
    /// The recovery check reads its windows from RecoveryThresholdList at the current peak index.
    /// </summary>
    [Display(Name = "Checking Recovery", Description = "Checking Recovery")]

    [Editable(false)]
    public bool Recovery_IsChecking { get; set; }




    /// <summary>
    /// Stores clones, so the caller's DataPoints can change later without touching these settings.
    /// </summary>
    public void SetRecoveryThresholdList(IList<DataPoint> list)
    {
        // Empties the existing list first, so passing null or an empty list leaves every lookup on
        // the 0-to-10 fallback.
        RecoveryThresholdList.Clear();
        if (list != null && list.Count > 0)
        {
            foreach (var item in list)
            {
                // Clone is called on each entry, so a null entry in the caller's list throws here,
                // and the cast needs each clone to be a DataPoint.
                RecoveryThresholdList.Add((DataPoint)item.Clone());
            }
        }
    }


    /// <summary>
    /// Example: after a preset with four species, indexes 0 to 3 return stored windows and index 4
    /// returns a new 0-to-10 window.
    /// </summary>
    public DataPoint GetRecoveryThresholdByPeakIndex(int peakIndex)
    {
        // An index outside the list falls back to a recovery window of 0 to 10, which accepts
        // almost any recovery; a fresh DataPoint is returned each time, so callers cannot alter a
        // shared fallback.
        if (peakIndex < 0 || peakIndex >= RecoveryThresholdList.Count)
        {
            return new DataPoint() { X_LowRange = 0, Y_HighRange = 10.00 };
        }


        // Unlike the fallback, this returns the stored DataPoint itself, so changing its ranges
        // changes the settings.
        return RecoveryThresholdList[peakIndex];
    }


    /// <summary>
    /// Hidden raw enum for the recovery action; the presets set it to Suspend_Run or Default.
    /// </summary>
    [Browsable(false)]
    public Types.QC_Action_Type Recovery_TakeActionType { get; set; }

    /// <summary>
    /// The editor changes Recovery_TakeActionType through this wrapper, which is not stored.
    /// </summary>
    [Display(Name = "      Action Type", Description = "Action to take when exceed the threshold")]
    [BsonIgnore]
    public string Recovery_TakeActionTypeEditing
    {
        get { return (Types.GetFriendlyName_QC_Action(Recovery_TakeActionType)); }
        set { Recovery_TakeActionType = (Types.FindQC_Action_TypeByFriendlyName(Recovery_TakeActionType, value)); }
    }


    /// <summary>
    /// RSD has one threshold for all species, unlike RPD, which has one per species.
    /// </summary>
    [Display(Name = "Checking Relative Standard Deviation", Description = "Checking Relative Standard Deviation")]

    [Editable(false)]
    public bool RSD_IsChecking { get; set; }

    /// <summary>
    /// Has no initializer, so it is 0 until a preset assigns a value; the standard presets for
    /// EPA_1631, EPA_2457 and EPA_1630 use 0.15.
    /// </summary>
    [Display(Name = "      Threshold", Description = "Threshold of Relative Standard Deviation")]
    public double RSDThreshold { get; set; }

    /// <summary>
    /// Hidden raw enum; the standard presets that turn RSD on set it to Suspend_Run.
    /// </summary>
    [Browsable(false)]
    public Types.QC_Action_Type RSD_TakeActionType { get; set; }

    /// <summary>
    /// A string wrapper for RSD_TakeActionType, converted through Types.
    /// </summary>
    [Display(Name = "      Action Type", Description = "Action to take when exceed the threshold")]
    [BsonIgnore]
    public string RSD_TakeActionTypeEditing
    {
        get { return (Types.GetFriendlyName_QC_Action(RSD_TakeActionType)); }
        set { RSD_TakeActionType = (Types.FindQC_Action_TypeByFriendlyName(RSD_TakeActionType, value)); }
    }




    /// <summary>
    /// Turned on by the matrix-duplicate and matrix-spike-duplicate presets.
    /// </summary>
    [Display(Name = "Checking Relative Percent Difference", Description = "Checking Relative Percent Difference")]

    [Editable(false)]
    public bool RPD_IsChecking { get; set; }

    /// <summary>
    /// Example: the EPA_1630 matrix-duplicate preset stores four limits of 0.35, so a peak index of
    /// 1 returns 0.35 and a peak index of 4 returns 1.
    /// </summary>
    [BsonIgnore]
    public double GetCorrectRPDThreshold()
    {
        return GetRPDThresholdByPeakIndex(CurrentPeakIndexOfPrimarySpecie);
    }



    /// <summary>
    /// A null or empty list leaves no thresholds, and every lookup then gives 1.
    /// </summary>
    public void SetRPDThresholdList(IList<double> list)
    {
        // Keeps the same list instance and drops its old entries before copying in the new ones.
        RPDThresholdList.Clear();
        if (list != null && list.Count > 0)
        {
            RPDThresholdList.AddRange(list);
        }
    }

    /// <summary>
    /// Example: the list {0.2} with a peak index of 0 returns 0.2, and with a peak index of 3
    /// returns 1.
    /// </summary>
    public double GetRPDThresholdByPeakIndex(int peakIndex)
    {
        // An index outside the list, or an empty list, yields 1 as the RPD limit.
        if (peakIndex < 0 || peakIndex >= RPDThresholdList.Count)
        {
            return 1;
        }


        return RPDThresholdList[peakIndex];
    }


 
    /// <summary>
    /// Hidden raw enum for the RPD action; most presets set Default, and the EPA_IO5 duplicate
    /// preset sets Mark_SampleRow.
    /// </summary>
    [Browsable(false)]
    public Types.QC_Action_Type RPD_TakeActionType { get; set; }

    /// <summary>
    /// A string wrapper for RPD_TakeActionType; only the enum is persisted.
    /// </summary>
    [Display(Name = "      Action Type", Description = "Action to take when exceed the threshold")]
    [BsonIgnore]
    public string RPD_TakeActionTypeEditing
    {
        get { return (Types.GetFriendlyName_QC_Action(RPD_TakeActionType)); }
        set { RPD_TakeActionType = (Types.FindQC_Action_TypeByFriendlyName(RPD_TakeActionType, value)); }
    }

    /// <summary>
    /// The R² check applies only to standards; the presets use 0.995, 0.99 or 0.999 depending on
    /// the method.
    /// </summary>
    [Display(Name = "Checking Coefficient of Determination", Description = "Checking Coefficient of Determination")]

    [Editable(false)]
    public bool R2_IsChecking { get; set; }

    /// <summary>
    /// Has no initializer, so it stays 0 unless SetR2Checking assigns a value.
    /// </summary>
    [Display(Name = "      Threshold", Description = "Threshold of Coefficient of Determination")]
    public double R2Threshold { get; set; }

    /// <summary>
    /// Hidden raw enum for the R² action.
    /// </summary>
    [Browsable(false)]
    public Types.QC_Action_Type R2_TakeActionType { get; set; }

    /// <summary>
    /// A string wrapper for R2_TakeActionType, converted through Types like the others.
    /// </summary>
    [Display(Name = "      Action Type", Description = "Action to take when exceed the threshold")]
    [BsonIgnore]
    public string R2_TakeActionTypeEditing
    {
        get { return (Types.GetFriendlyName_QC_Action(R2_TakeActionType)); }
        set { R2_TakeActionType = (Types.FindQC_Action_TypeByFriendlyName(R2_TakeActionType, value)); }
    }

    /// <summary>
    /// Turned on only by the regular-sample preset for the EPA_1631, EPA_2457 and EPA_1630
    /// families.
    /// </summary>
    [Display(Name = "Checking number of samples between two matrix spike", Description = "Checking number of samples between two matrix spike")]

    [Editable(false)]
    public bool NumberOfSamplesBetweenTwoMatrixSpikes_IsChecking { get; set; }

    /// <summary>
    /// Starts at the constant of 10, so even a default object carries that limit while the check is
    /// off.
    /// </summary>
    [Display(Name = "      Threshold", Description = "Threshold of number of samples between two matrix spike")]
    public int NumberOfSamplesBetweenTwoMatrixSpikesThreshold { get; set; } = DefaultNumberOfSamplesThatRequiresMatrixSpike;

    /// <summary>
    /// Hidden raw enum for the matrix-spike spacing action.
    /// </summary>
    [Browsable(false)]
    public Types.QC_Action_Type NumberOfSamplesBetweenTwoMatrixSpikes_TakeActionType { get; set; }

    /// <summary>
    /// A string wrapper for the spacing action; LiteDB skips it.
    /// </summary>
    [Display(Name = "      Action Type", Description = "Action to take when exceed the threshold")]
    [BsonIgnore]
    public string NumberOfSamplesBetweenTwoMatrixSpikes_TakeActionTypeEditing
    {
        get { return (Types.GetFriendlyName_QC_Action(NumberOfSamplesBetweenTwoMatrixSpikes_TakeActionType)); }
        set { NumberOfSamplesBetweenTwoMatrixSpikes_TakeActionType = (Types.FindQC_Action_TypeByFriendlyName(NumberOfSamplesBetweenTwoMatrixSpikes_TakeActionType, value)); }
    }







    /// <summary>
    /// This check compares against the highest calibration standard instead of a stored threshold,
    /// so it has no threshold property.
    /// </summary>
    [Display(Name = "Checking if Peak Area is higher than the highest calibration standard", Description = "Checking if Peak Area is higher than the highest calibration standard")]

    [Editable(false)]
    public bool IfSampleIsHigherThanHighestStandard_IsChecking { get; set; }


    /// <summary>
    /// Hidden raw enum; the regular-sample presets set it to Default.
    /// </summary>
    [Browsable(false)]
    public Types.QC_Action_Type IfSampleIsHigherThanHighestStandard_TakeActionType { get; set; }

    /// <summary>
    /// A string wrapper for the above-highest-standard action.
    /// </summary>
    [Display(Name = "      Action Type", Description = "Action to take when exceed the threshold")]
    [BsonIgnore]
    public string IfSampleIsHigherThanHighestStandard_TakeActionTypeEditing
    {
        get { return (Types.GetFriendlyName_QC_Action(IfSampleIsHigherThanHighestStandard_TakeActionType)); }
        set { IfSampleIsHigherThanHighestStandard_TakeActionType = (Types.FindQC_Action_TypeByFriendlyName(IfSampleIsHigherThanHighestStandard_TakeActionType, value)); }
    }

    #endregion

    #region ICloneable member functions

    /// <summary>
    /// Returns object, so callers cast the result back to OldQC_Settings. Switches, scalar
    /// thresholds, enums and the peak index are carried over by MemberwiseClone.
    /// </summary>
    public object Clone()
    {
        // MemberwiseClone shares the three list instances, so each is replaced below; without
        // that, editing a clone's thresholds would change the source settings too.
        OldQC_Settings qcSettings = (OldQC_Settings)this.MemberwiseClone();

        //==========
        //Customized_List_Double_BlankSamplesReadingsThreshold
        qcSettings.BlankReadingThresholdList = new Customized_List_Double_BlankSamplesReadingsThreshold();
        // Only the source list is null-checked; the clone always gets a new, possibly empty, list.
        if (this.BlankReadingThresholdList != null)
        {
            qcSettings.BlankReadingThresholdList.AddRange(this.BlankReadingThresholdList);
        }

        //==========
        //Customized_List_DataPoint_RecoveryThreshold
        qcSettings.RecoveryThresholdList = new Customized_List_DataPoint_RecoveryThreshold();
        // Each DataPoint is cloned as well, because the recovery ranges are reference objects and
        // sharing them would let edits leak between copies.
        foreach (var item in this.RecoveryThresholdList)
        {
            // Each window is added as its own copy, so the cloned list holds no DataPoint shared
            // with the source.
            qcSettings.RecoveryThresholdList.Add((DataPoint)item.Clone());
        }

        //==========
        //Customized_List_Double_RPDThreshold
        qcSettings.RPDThresholdList = new Customized_List_Double_RPDThreshold();
        // Doubles are values, so AddRange alone is enough to separate the two RPD lists.
        if (this.RPDThresholdList != null)
        {
            qcSettings.RPDThresholdList.AddRange(this.RPDThresholdList);
        }

        // The copy keeps the same CurrentPeakIndexOfPrimarySpecie, so its GetCorrect methods read
        // the same positions.
        return (qcSettings);
    }

    #endregion

    #region String Formating Functions

    /// <summary>
    /// Returns an empty string, so wherever these settings are shown as text their label is blank.
    /// </summary>
    public override string ToString()
    {
        return (string.Empty);
    }


    #endregion

    #region PropertyGrid Property Hiding

    /// <summary>
    /// Returns true for the switch, threshold and action rows of every check that is turned off, so
    /// the property editor shows only active checks. A property not listed here is never hidden.
    /// </summary>
    public bool NeedsToHideThisProperty(string propertyName)
    {
        //=========================
        //   大项的监测 beginning
        if (!BlankSD_IsChecking)
        {
            // Comparing against nameof keeps each match in step if a property is renamed. The
            // switch row itself is listed too, so a check that is off disappears from the editor
            // entirely.
            if ((propertyName == nameof(BlankSD_IsChecking)) || (propertyName == nameof(BlankSDThreshold)) || (propertyName == nameof(BlankSD_TakeActionTypeEditing)))
            {
                return (true);
            }
        }
        if (!BlankReading_IsChecking)
        {
            // For the list-based checks, the whole collection row is hidden rather than single
            // entries.
            if ((propertyName == nameof(BlankReading_IsChecking)) || (propertyName == nameof(BlankReadingThresholdList)) || (propertyName == nameof(BlankReading_TakeActionTypeEditing)))
            {
                return (true);
            }
        }

        // The peak area rows are hidden while the check is off, even though PeakAreaThreshold
        // still holds its value of 60000.
        if (!PeakArea_IsChecking)
        {
            if ((propertyName == nameof(PeakArea_IsChecking)) || (propertyName == nameof(PeakAreaThreshold)) || (propertyName == nameof(PeakArea_TakeActionTypeEditing)))
            {
                return (true);
            }
        }
        if (!TheLowestStandardRecovery_IsChecking)
        {
            // This hides the single lowest-standard window together with its switch and action
            // rows.
            if ((propertyName == nameof(TheLowestStandardRecovery_IsChecking)) || (propertyName == nameof(TheLowestStandardRecoveryThreshold)) || (propertyName == nameof(TheLowestStandardRecovery_TakeActionTypeEditing)))
            {
                return (true);
            }
        }
        if (!Recovery_IsChecking)
        {
            // Hides the recovery switch, the window list and the action row together.
            if ((propertyName == nameof(Recovery_IsChecking)) || (propertyName == nameof(RecoveryThresholdList)) || (propertyName == nameof(Recovery_TakeActionTypeEditing)))
            {
                return (true);
            }
        }
        if (!RSD_IsChecking)
        {
            // Hides the RSD switch, its threshold and its action row.
            if ((propertyName == nameof(RSD_IsChecking)) || (propertyName == nameof(RSDThreshold)) || (propertyName == nameof(RSD_TakeActionTypeEditing)))
            {
                return (true);
            }
        }
        if (!RPD_IsChecking)
        {
            // Hides the RPD switch, its limit list and its action row.
            if ((propertyName == nameof(RPD_IsChecking)) || (propertyName == nameof(RPDThresholdList)) || (propertyName == nameof(RPD_TakeActionTypeEditing)))
            {
                return (true);
            }
        }
        if (!R2_IsChecking)
        {
            // Hides the R² switch, its threshold and its action row.
            if ((propertyName == nameof(R2_IsChecking)) || (propertyName == nameof(R2Threshold)) || (propertyName == nameof(R2_TakeActionTypeEditing)))
            {
                return (true);
            }
        }

        if (!NumberOfSamplesBetweenTwoMatrixSpikes_IsChecking)
        {
            // The spacing threshold is hidden with its switch and action rows even though it keeps
            // its default of 10.
            if ((propertyName == nameof(NumberOfSamplesBetweenTwoMatrixSpikes_IsChecking)) || (propertyName == nameof(NumberOfSamplesBetweenTwoMatrixSpikesThreshold)) || (propertyName == nameof(NumberOfSamplesBetweenTwoMatrixSpikes_TakeActionTypeEditing)))
            {
                return (true);
            }
        }
        // This check has no threshold of its own, so only its switch and action rows are hidden.
        if (!IfSampleIsHigherThanHighestStandard_IsChecking)
        {
            if ((propertyName == nameof(IfSampleIsHigherThanHighestStandard_IsChecking)) || (propertyName == nameof(IfSampleIsHigherThanHighestStandard_TakeActionTypeEditing)))
            {
                return (true);
            }
        }


        // Unknown names and all rows of enabled checks stay visible.
        return (false);
    }


    #endregion

    #region Static Functions ( Speceifically for the manufactural Detecting Functions )

    /// <summary>
    /// True when at least one check is enabled; a settings object from CreateDefault has none.
    /// </summary>
    public bool HasQCCheckingItem()
    {
        // Reads only the switches, so a check that is off with a non-zero threshold does not
        // count.
        return (
                (BlankSD_IsChecking) ||
                (BlankReading_IsChecking) ||
                (PeakArea_IsChecking) ||
                (TheLowestStandardRecovery_IsChecking) ||
                (Recovery_IsChecking) ||
                (RSD_IsChecking) ||
                (RPD_IsChecking) ||
                (R2_IsChecking) ||
                (NumberOfSamplesBetweenTwoMatrixSpikes_IsChecking) ||
                (IfSampleIsHigherThanHighestStandard_IsChecking)
               );
    }

    /// <summary>
    /// Builds the preset checks for one sample type under one method. Clean and any unlisted sample
    /// type get the empty default, which turns no check on.
    /// </summary>
    public static OldQC_Settings Create(Types.MethodType ePA_MethodType, Types.SampleTypeOf26002700 sampleTypeOf26002700, int peakIndexOfPrimarySpecie)
    {
        // Example: Create(EPA_1630, MatrixSpikeDuplicates, 2) goes to
        // CreateForMatrixSpikeDuplicates, which builds four 0.65-to-1.35 recovery windows through
        // CreateForMatrixSpike, then adds four RPD limits of 0.35 and keeps peak index 2.
        switch (sampleTypeOf26002700)
        {
            case Types.SampleTypeOf26002700.Blank_Calibration:
                return (CreateForCalibrationBlank(ePA_MethodType, peakIndexOfPrimarySpecie));
            case Types.SampleTypeOf26002700.Blank_Prepared:
                return (CreateForPreparedBlank(ePA_MethodType, peakIndexOfPrimarySpecie));
            case Types.SampleTypeOf26002700.Standard:
                return (CreateForStandard(ePA_MethodType, peakIndexOfPrimarySpecie));
            case Types.SampleTypeOf26002700.IPR:
                return (CreateForIPR(ePA_MethodType, peakIndexOfPrimarySpecie));
            case Types.SampleTypeOf26002700.OPR:
                return (CreateForOPR(ePA_MethodType, peakIndexOfPrimarySpecie));
            case Types.SampleTypeOf26002700.MatrixDuplicates:
                return (CreateForMatrixDuplicates(ePA_MethodType, peakIndexOfPrimarySpecie));
            case Types.SampleTypeOf26002700.MatrixSpike:
                return (CreateForMatrixSpike(ePA_MethodType, peakIndexOfPrimarySpecie));
            case Types.SampleTypeOf26002700.MatrixSpikeDuplicates:
                return (CreateForMatrixSpikeDuplicates(ePA_MethodType, peakIndexOfPrimarySpecie));
            case Types.SampleTypeOf26002700.CRM_LCS:
                return (CreateForCRM_LCS(ePA_MethodType, peakIndexOfPrimarySpecie));
            case Types.SampleTypeOf26002700.RegularSample:
                return (CreateForRegularSample(ePA_MethodType, peakIndexOfPrimarySpecie));
            // Clean shares the default branch, so both give CreateDefault with the caller's peak
            // index.
            case Types.SampleTypeOf26002700.Clean:
            default:
                return (CreateDefault(peakIndexOfPrimarySpecie));
        }
    }

    /// <summary>
    /// Methods not named here get CreateDefault, which keeps the peak index but turns no check on.
    /// </summary>
    private static OldQC_Settings CreateForCalibrationBlank(Types.MethodType ePA_MethodType, int peakIndexOfPrimarySpecie)
    {
        switch (ePA_MethodType)
        {
            case Types.MethodType.EPA_1631:
            case Types.MethodType.EPA_1631_V2:
                // Blank readings must stay under 0.05 for the single species, and the spread of
                // blanks under 0.01.
                OldQC_Settings qcSettings = CreateWithBlankReadingChecking(peakIndexOfPrimarySpecie, 0.05, 1);
                // Adds the blank SD check to the object the blank-reading builder returned, so
                // both checks are on together for EPA_1631.
                qcSettings.BlankSD_IsChecking = true;
                qcSettings.BlankSDThreshold = 0.01;
                // Both blank checks for EPA_1631 use the Default action rather than suspending the
                // run.
                qcSettings.BlankSD_TakeActionType = Types.QC_Action_Type.Default;
                return (qcSettings);
            case Types.MethodType.EPA_2457:
            case Types.MethodType.EPA_2457_V2:
                // One species with a blank reading limit of 5.
                return (CreateWithBlankReadingChecking(peakIndexOfPrimarySpecie, 5, 1));
            case Types.MethodType.EPA_1630:
                // Four threshold entries are made here, one per species, each with a limit of
                // 0.02, so peak indexes 0 to 3 resolve to stored values.
                return (CreateWithBlankReadingChecking(peakIndexOfPrimarySpecie, 0.02, 4));
            case Types.MethodType.ASTM_D6350_NaturalGas:
            case Types.MethodType.ASTM_D6350_NaturalGas_V2:
            case Types.MethodType.EPA_IO5:
            case Types.MethodType.EPA_IO5_V2:
                // These methods turn no blank check on; only the lowest-standard recovery range of
                // 0 to 2 is set.
                return (CreateWithDefaultRecoveryRange());
            default:
                return (CreateDefault(peakIndexOfPrimarySpecie));
        }
    }

    /// <summary>
    /// Every listed method gets the same preset, with no check turned on. Only methods outside the
    /// list take CreateDefault, which keeps the peak index.
    /// </summary>
    private static OldQC_Settings CreateForPreparedBlank(Types.MethodType ePA_MethodType, int peakIndexOfPrimarySpecie)
    {
        switch (ePA_MethodType)
        {
            case Types.MethodType.EPA_1631:
            case Types.MethodType.EPA_1631_V2:
            case Types.MethodType.EPA_2457:
            case Types.MethodType.EPA_2457_V2:
            case Types.MethodType.EPA_1630:
            case Types.MethodType.ASTM_D6350_NaturalGas:
            case Types.MethodType.ASTM_D6350_NaturalGas_V2:
            case Types.MethodType.EPA_IO5:
            case Types.MethodType.EPA_IO5_V2:
                return (CreateWithDefaultRecoveryRange());
            default:
                return (CreateDefault(peakIndexOfPrimarySpecie));
        }
    }

    /// <summary>
    /// The standard presets check calibration quality: the lowest-standard window, RSD and R²,
    /// chosen per method.
    /// </summary>
    private static OldQC_Settings CreateForStandard(Types.MethodType ePA_MethodType, int peakIndexOfPrimarySpecie)
    {
        // Declared before the switch so that several case groups can assign and reuse it.
        OldQC_Settings qcSettings;
        switch (ePA_MethodType)
        {
            case Types.MethodType.EPA_1631:
            case Types.MethodType.EPA_1631_V2:
                // The lowest standard must recover between 75% and 125%, given as fractions 0.75
                // and 1.25, and the run is suspended otherwise.
                qcSettings = CreateWithLowestStandardRecoveryChecking(peakIndexOfPrimarySpecie, 0.75, 1.25, Types.QC_Action_Type.Suspend_Run);
                // SetRSDChecking and SetR2Checking change and return the same object, so the three
                // checks are chained onto one instance.
                SetRSDChecking(qcSettings, 0.15, Types.QC_Action_Type.Suspend_Run);
                return (SetR2Checking(qcSettings, 0.995, Types.QC_Action_Type.Suspend_Run));
            case Types.MethodType.EPA_2457:
            case Types.MethodType.EPA_2457_V2:
            case Types.MethodType.EPA_1630:
                qcSettings = CreateWithLowestStandardRecoveryChecking(peakIndexOfPrimarySpecie, 0.75, 1.25, Types.QC_Action_Type.Suspend_Run);
                // The EPA_2457 and EPA_1630 families check the lowest standard and RSD but not R².
                return (SetRSDChecking(qcSettings, 0.15, Types.QC_Action_Type.Suspend_Run));
            case Types.MethodType.ASTM_D6350_NaturalGas:
            case Types.MethodType.ASTM_D6350_NaturalGas_V2:
                // Only the calibration fit is checked here, with R² at 0.99 and the default
                // action.
                return (SetR2Checking(CreateDefault(peakIndexOfPrimarySpecie), 0.99, Types.QC_Action_Type.Default));
            case Types.MethodType.EPA_IO5:
            case Types.MethodType.EPA_IO5_V2:
                // A narrow 95% to 105% window and R² of 0.999 are used for these methods.
                qcSettings = CreateWithLowestStandardRecoveryChecking(peakIndexOfPrimarySpecie, 0.95, 1.05, Types.QC_Action_Type.Default);
                return (SetR2Checking(qcSettings, 0.999, Types.QC_Action_Type.Default));
            default:
                return (CreateDefault(peakIndexOfPrimarySpecie));
        }
    }

    /// <summary>
    /// For the EPA presets, the species count passed here sets how many recovery windows are
    /// stored, and all of them suspend the run on failure.
    /// </summary>
    private static OldQC_Settings CreateForIPR(Types.MethodType ePA_MethodType, int peakIndexOfPrimarySpecie)
    {
        switch (ePA_MethodType)
        {
            case Types.MethodType.EPA_1631:
            case Types.MethodType.EPA_1631_V2:
                // Recovery windows are fractions; for example 0.79 to 1.21 accepts a measured
                // value from 79% to 121% of the expected one.
                return (SetRecoveryChecking(CreateDefault(peakIndexOfPrimarySpecie), 0.79, 1.21, 1, Types.QC_Action_Type.Suspend_Run));
            case Types.MethodType.EPA_2457:
            case Types.MethodType.EPA_2457_V2:
                return (SetRecoveryChecking(CreateDefault(peakIndexOfPrimarySpecie), 0.78, 1.08, 1, Types.QC_Action_Type.Suspend_Run));
            case Types.MethodType.EPA_1630:
                // Four entries, one per species, each from 0.69 to 1.31.
                return (SetRecoveryChecking(CreateDefault(peakIndexOfPrimarySpecie), 0.69, 1.31, 4, Types.QC_Action_Type.Suspend_Run));
            case Types.MethodType.ASTM_D6350_NaturalGas:
            case Types.MethodType.ASTM_D6350_NaturalGas_V2:
            case Types.MethodType.EPA_IO5:
            case Types.MethodType.EPA_IO5_V2:
                // No peak index is stored, so CurrentPeakIndexOfPrimarySpecie stays 0.
                return (CreateWithoutPeakIndex());
            default:
                return (CreateDefault(peakIndexOfPrimarySpecie));
        }
    }

    /// <summary>
    /// Same layout as the IPR presets but with different windows; for example EPA_2457 uses 0.76 to
    /// 1.13, which is not centred on 1.
    /// </summary>
    private static OldQC_Settings CreateForOPR(Types.MethodType ePA_MethodType, int peakIndexOfPrimarySpecie)
    {
        switch (ePA_MethodType)
        {
            case Types.MethodType.EPA_1631:
            case Types.MethodType.EPA_1631_V2:
                return (SetRecoveryChecking(CreateDefault(peakIndexOfPrimarySpecie), 0.77, 1.23, 1, Types.QC_Action_Type.Suspend_Run));
            case Types.MethodType.EPA_2457:
            case Types.MethodType.EPA_2457_V2:
                return (SetRecoveryChecking(CreateDefault(peakIndexOfPrimarySpecie), 0.76, 1.13, 1, Types.QC_Action_Type.Suspend_Run));
            case Types.MethodType.EPA_1630:
                return (SetRecoveryChecking(CreateDefault(peakIndexOfPrimarySpecie), 0.67, 1.33, 4, Types.QC_Action_Type.Suspend_Run));
            case Types.MethodType.ASTM_D6350_NaturalGas:
            case Types.MethodType.ASTM_D6350_NaturalGas_V2:
                // Natural gas methods get no OPR check and leave the peak index at 0.
                return (CreateWithoutPeakIndex());
            case Types.MethodType.EPA_IO5:
            case Types.MethodType.EPA_IO5_V2:
                // EPA_IO5 gets a narrow 0.95-to-1.05 window with the Default action instead of
                // suspending the run.
                return (SetRecoveryChecking(CreateDefault(peakIndexOfPrimarySpecie), 0.95, 1.05, 1, Types.QC_Action_Type.Default));
            default:
                return (CreateDefault(peakIndexOfPrimarySpecie));
        }
    }

    /// <summary>
    /// Only RPD is checked for matrix duplicates. The species count is 4 for EPA_1630 and 1 for the
    /// other listed methods.
    /// </summary>
    private static OldQC_Settings CreateForMatrixDuplicates(Types.MethodType ePA_MethodType, int peakIndexOfPrimarySpecie)
    {
        switch (ePA_MethodType)
        {
            case Types.MethodType.EPA_1631:
            case Types.MethodType.EPA_1631_V2:
                // RPD limits are fractions; 0.2 means two duplicates may differ by up to 20%.
                return (SetRPDChecking(CreateDefault(peakIndexOfPrimarySpecie), 0.2, 1, Types.QC_Action_Type.Default));
            case Types.MethodType.EPA_2457:
            case Types.MethodType.EPA_2457_V2:
                return (SetRPDChecking(CreateDefault(peakIndexOfPrimarySpecie), 0.1, 1, Types.QC_Action_Type.Default));
            case Types.MethodType.EPA_1630:
                return (SetRPDChecking(CreateDefault(peakIndexOfPrimarySpecie), 0.35, 4, Types.QC_Action_Type.Default));
            case Types.MethodType.ASTM_D6350_NaturalGas:
            case Types.MethodType.ASTM_D6350_NaturalGas_V2:
                return (CreateWithoutPeakIndex());
            case Types.MethodType.EPA_IO5:
            case Types.MethodType.EPA_IO5_V2:
                // Here a breach marks the sample row instead of taking the default action.
                return (SetRPDChecking(CreateDefault(peakIndexOfPrimarySpecie), 0.15, 1, Types.QC_Action_Type.Mark_SampleRow));
            default:
                return (CreateDefault(peakIndexOfPrimarySpecie));
        }
    }

    /// <summary>
    /// Every listed matrix-spike preset uses the Default action, so a recovery failure here does
    /// not suspend the run.
    /// </summary>
    private static OldQC_Settings CreateForMatrixSpike(Types.MethodType ePA_MethodType, int peakIndexOfPrimarySpecie)
    {
        switch (ePA_MethodType)
        {
            case Types.MethodType.EPA_1631:
            case Types.MethodType.EPA_1631_V2:
                return (SetRecoveryChecking(CreateDefault(peakIndexOfPrimarySpecie), 0.71, 1.25, 1, Types.QC_Action_Type.Default));
            case Types.MethodType.EPA_2457:
            case Types.MethodType.EPA_2457_V2:
                return (SetRecoveryChecking(CreateDefault(peakIndexOfPrimarySpecie), 0.63, 1.11, 1, Types.QC_Action_Type.Default));
            case Types.MethodType.EPA_1630:
                return (SetRecoveryChecking(CreateDefault(peakIndexOfPrimarySpecie), 0.65, 1.35, 4, Types.QC_Action_Type.Default));
            case Types.MethodType.ASTM_D6350_NaturalGas:
            case Types.MethodType.ASTM_D6350_NaturalGas_V2:
            case Types.MethodType.EPA_IO5:
            case Types.MethodType.EPA_IO5_V2:
                // The natural gas and EPA_IO5 families share one 0.75-to-1.25 window.
                return (SetRecoveryChecking(CreateDefault(peakIndexOfPrimarySpecie), 0.75, 1.25, 1, Types.QC_Action_Type.Default));
            default:
                return (CreateDefault(peakIndexOfPrimarySpecie));
        }
    }

    /// <summary>
    /// Because the recovery part comes from CreateForMatrixSpike, a change to a matrix-spike window
    /// also changes the duplicate-spike preset for the same method.
    /// </summary>
    private static OldQC_Settings CreateForMatrixSpikeDuplicates(Types.MethodType ePA_MethodType, int peakIndexOfPrimarySpecie)
    {
        switch (ePA_MethodType)
        {
            case Types.MethodType.EPA_1631:
            case Types.MethodType.EPA_1631_V2:
                // Duplicate spikes start from the matrix spike preset, so they check both recovery
                // and RPD; both calls must use the same method so the species counts agree.
                return (SetRPDChecking(CreateForMatrixSpike(ePA_MethodType, peakIndexOfPrimarySpecie), 0.24, 1, Types.QC_Action_Type.Default));
            case Types.MethodType.EPA_2457:
            case Types.MethodType.EPA_2457_V2:
                return (SetRPDChecking(CreateForMatrixSpike(ePA_MethodType, peakIndexOfPrimarySpecie), 0.18, 1, Types.QC_Action_Type.Default));
            case Types.MethodType.EPA_1630:
                // Four species, matching the four recovery windows the matrix spike preset sets
                // for this method.
                return (SetRPDChecking(CreateForMatrixSpike(ePA_MethodType, peakIndexOfPrimarySpecie), 0.35, 4, Types.QC_Action_Type.Default));
            case Types.MethodType.ASTM_D6350_NaturalGas:
            case Types.MethodType.ASTM_D6350_NaturalGas_V2:
            case Types.MethodType.EPA_IO5:
            case Types.MethodType.EPA_IO5_V2:
                return (SetRPDChecking(CreateForMatrixSpike(ePA_MethodType, peakIndexOfPrimarySpecie), 0.25, 1, Types.QC_Action_Type.Default));
            default:
                return (CreateDefault(peakIndexOfPrimarySpecie));
        }
    }

    /// <summary>
    /// Reference-material presets check recovery only, with a wide 0-to-2 window.
    /// </summary>
    private static OldQC_Settings CreateForCRM_LCS(Types.MethodType ePA_MethodType, int peakIndexOfPrimarySpecie)
    {
        switch (ePA_MethodType)
        {
            case Types.MethodType.EPA_1631:
            case Types.MethodType.EPA_1631_V2:
            case Types.MethodType.EPA_2457:
            case Types.MethodType.EPA_2457_V2:
                // A window of 0 to 2 accepts recoveries from 0% to 200%.
                return (SetRecoveryChecking(CreateDefault(peakIndexOfPrimarySpecie), 0, 2, 1, Types.QC_Action_Type.Default));
            case Types.MethodType.EPA_1630:
                return (SetRecoveryChecking(CreateDefault(peakIndexOfPrimarySpecie), 0, 2, 4, Types.QC_Action_Type.Default));
            case Types.MethodType.ASTM_D6350_NaturalGas:
            case Types.MethodType.ASTM_D6350_NaturalGas_V2:
            case Types.MethodType.EPA_IO5:
            case Types.MethodType.EPA_IO5_V2:
                // These methods turn no CRM_LCS check on and leave the peak index at 0.
                return (CreateWithoutPeakIndex());
            default:
                return (CreateDefault(peakIndexOfPrimarySpecie));
        }
    }

    /// <summary>
    /// Regular samples get operational checks instead of recovery or RPD checks.
    /// </summary>
    private static OldQC_Settings CreateForRegularSample(Types.MethodType ePA_MethodType, int peakIndexOfPrimarySpecie)
    {
        // Starts from the empty default so methods not listed below return a settings object with
        // every check off.
        OldQC_Settings qcSettings = CreateDefault(peakIndexOfPrimarySpecie);
        switch (ePA_MethodType)
        {
            case Types.MethodType.EPA_1631:
            case Types.MethodType.EPA_1631_V2:
            case Types.MethodType.EPA_2457:
            case Types.MethodType.EPA_2457_V2:
            case Types.MethodType.EPA_1630:
                // Counts samples between matrix spikes, with the default limit of 10.
                qcSettings.NumberOfSamplesBetweenTwoMatrixSpikes_IsChecking = true;
                qcSettings.NumberOfSamplesBetweenTwoMatrixSpikesThreshold = DefaultNumberOfSamplesThatRequiresMatrixSpike;
                qcSettings.NumberOfSamplesBetweenTwoMatrixSpikes_TakeActionType = Types.QC_Action_Type.Default;
                // Turns on the flush check that uses the peak area threshold.
                qcSettings.PeakArea_IsChecking = true;
                // A peak area above 60000 triggers a flush.
                qcSettings.PeakAreaThreshold = Default_System_Flush_PeakArea_Triger_Threshold;
                qcSettings.PeakArea_TakeActionType = Types.QC_Action_Type.Flush;
                // The above-highest-standard check is on for every method listed in this switch.
                qcSettings.IfSampleIsHigherThanHighestStandard_IsChecking = true;
                qcSettings.IfSampleIsHigherThanHighestStandard_TakeActionType = Types.QC_Action_Type.Default;
                break;
            case Types.MethodType.ASTM_D6350_NaturalGas:
            case Types.MethodType.ASTM_D6350_NaturalGas_V2:
            case Types.MethodType.EPA_IO5:
            case Types.MethodType.EPA_IO5_V2:
                // The natural gas and EPA_IO5 families check only whether a sample is above the
                // highest standard.
                qcSettings.IfSampleIsHigherThanHighestStandard_IsChecking = true;
                qcSettings.IfSampleIsHigherThanHighestStandard_TakeActionType = Types.QC_Action_Type.Default;
                break;
        }
        return (qcSettings);
    }

    /// <summary>
    /// Same as CreateWithoutPeakIndex but keeps the given peak index, which the threshold getters
    /// use to pick a per-species value.
    /// </summary>
    private static OldQC_Settings CreateDefault(int peakIndexOfPrimarySpecie)
    {
        // Builds on CreateWithoutPeakIndex, then records which species' entries the GetCorrect
        // methods should read.
        OldQC_Settings qcSettings = CreateWithoutPeakIndex();
        qcSettings.CurrentPeakIndexOfPrimarySpecie = peakIndexOfPrimarySpecie;
        return (qcSettings);
    }

    private static OldQC_Settings CreateWithoutPeakIndex()
    {
        // The lowest-standard window is 0 to 2 but its check stays off.
        return (new OldQC_Settings() { TheLowestStandardRecoveryThreshold = new DataPoint() { X_LowRange = 0, Y_HighRange = 2 } });
    }

    /// <summary>
    /// Builds the window with the two-argument DataPoint constructor and turns no check on.
    /// </summary>
    private static OldQC_Settings CreateWithDefaultRecoveryRange()
    {
        return (new OldQC_Settings() { TheLowestStandardRecoveryThreshold = new DataPoint(0, 2) });
    }

    /// <summary>
    /// Fills one equal threshold per species so every peak index below numberOfSpecies resolves to
    /// a stored limit; a count of 0 leaves the list empty and lookups use the fallback of 50.
    /// </summary>
    private static OldQC_Settings CreateWithBlankReadingChecking(int peakIndexOfPrimarySpecie, double threshold, int numberOfSpecies)
    {
        // Starts from CreateWithDefaultRecoveryRange, so the lowest-standard window exists but its
        // check stays off.
        OldQC_Settings qcSettings = CreateWithDefaultRecoveryRange();
        qcSettings.CurrentPeakIndexOfPrimarySpecie = peakIndexOfPrimarySpecie;
        qcSettings.BlankReading_IsChecking = true;
        // A new list is assigned instead of clearing the one made by the initializer.
        qcSettings.BlankReadingThresholdList = new Customized_List_Double_BlankSamplesReadingsThreshold();
        // A count of zero or less skips the loop and leaves the new list empty.
        for (int i = 0; i < numberOfSpecies; i++)
        {
            qcSettings.BlankReadingThresholdList.Add(threshold);
        }
        qcSettings.BlankReading_TakeActionType = Types.QC_Action_Type.Default;
        return (qcSettings);
    }

    /// <summary>
    /// Builds a settings object where only the lowest-standard recovery check is on, with the given
    /// window and action.
    /// </summary>
    private static OldQC_Settings CreateWithLowestStandardRecoveryChecking(int peakIndexOfPrimarySpecie, double lowRange, double highRange, Types.QC_Action_Type actionType)
    {
        // Sets the peak index in the same initializer, so the per-species getters still resolve
        // for this preset.
        return (new OldQC_Settings()
        {
            CurrentPeakIndexOfPrimarySpecie = peakIndexOfPrimarySpecie,
            TheLowestStandardRecovery_IsChecking = true,
            TheLowestStandardRecoveryThreshold = new DataPoint() { X_LowRange = lowRange, Y_HighRange = highRange },
            TheLowestStandardRecovery_TakeActionType = actionType
        });
    }

    /// <summary>
    /// Changes and returns the object it is given, so a call can be nested inside another builder
    /// call.
    /// </summary>
    private static OldQC_Settings SetRSDChecking(OldQC_Settings qcSettings, double threshold, Types.QC_Action_Type actionType)
    {
        qcSettings.RSD_IsChecking = true;
        qcSettings.RSDThreshold = threshold;
        qcSettings.RSD_TakeActionType = actionType;
        return (qcSettings);
    }

    /// <summary>
    /// Like SetRSDChecking, this changes the passed object rather than copying it.
    /// </summary>
    private static OldQC_Settings SetR2Checking(OldQC_Settings qcSettings, double threshold, Types.QC_Action_Type actionType)
    {
        qcSettings.R2_IsChecking = true;
        qcSettings.R2Threshold = threshold;
        qcSettings.R2_TakeActionType = actionType;
        return (qcSettings);
    }

    /// <summary>
    /// Replaces any recovery list with numberOfSpecies copies of the same window; each copy is a
    /// separate DataPoint, so editing one species leaves the others as they are.
    /// </summary>
    private static OldQC_Settings SetRecoveryChecking(OldQC_Settings qcSettings, double lowRange, double highRange, int numberOfSpecies, Types.QC_Action_Type actionType)
    {
        qcSettings.Recovery_IsChecking = true;
        // Assigns a new list, so windows set earlier on this object are dropped rather than
        // merged.
        qcSettings.RecoveryThresholdList = new Customized_List_DataPoint_RecoveryThreshold();
        for (int i = 0; i < numberOfSpecies; i++)
        {
            // Builds each window with the two-argument DataPoint constructor.
            qcSettings.RecoveryThresholdList.Add(new DataPoint(lowRange, highRange));
        }
        qcSettings.Recovery_TakeActionType = actionType;
        return (qcSettings);
    }

    /// <summary>
    /// Replaces any RPD list with numberOfSpecies copies of the same limit and turns the check on.
    /// </summary>
    private static OldQC_Settings SetRPDChecking(OldQC_Settings qcSettings, double threshold, int numberOfSpecies, Types.QC_Action_Type actionType)
    {
        qcSettings.RPD_IsChecking = true;
        // Replaces the RPD list; a count of zero or less leaves it empty, so lookups return 1.
        qcSettings.RPDThresholdList = new Customized_List_Double_RPDThreshold();
        for (int i = 0; i < numberOfSpecies; i++)
        {
            qcSettings.RPDThresholdList.Add(threshold);
        }
        qcSettings.RPD_TakeActionType = actionType;
        return (qcSettings);
    }


    #endregion

    #region CustomizedList

    /// <summary>
    /// The ToString overrides give the property editor a readable label for the collection row.
    /// </summary>
    public class Customized_List_Double_BlankSamplesReadingsThreshold : List<double>
    {
        /// <summary>
        /// The editor uses this text for the collection row instead of the default type name.
        /// </summary>
        public override string ToString()
        {
            return ("Thresholds of readings of Blank Samples of different species of mercury");
        }

        public Customized_List_Double_BlankSamplesReadingsThreshold()
        {
        }
    }

    /// <summary>
    /// Follows the same pattern for the RPD limits; the entries are fractions indexed by peak
    /// index.
    /// </summary>
    public class Customized_List_Double_RPDThreshold : List<double>
    {
        public override string ToString()
        {
            return ("Thresholds of Relative Percent Difference of different species of mercury");
        }

        public Customized_List_Double_RPDThreshold()
        {
        }
    }

    /// <summary>
    /// Holds DataPoint references, which Clone and SetRecoveryThresholdList copy one by one.
    /// </summary>
    public class Customized_List_DataPoint_RecoveryThreshold : List<DataPoint>
    {
        public override string ToString()
        {
            return ("Thresholds of recovery of different species of mercury");
        }

        public Customized_List_DataPoint_RecoveryThreshold()
        {
        }
    }

    #endregion


}
