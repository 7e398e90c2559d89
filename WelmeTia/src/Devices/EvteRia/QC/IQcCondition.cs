using System.Diagnostics.CodeAnalysis;
using WelmeTia.Data.DataProcess;
using WelmeTia.DataTypeTemplates;
using WelmeTia.Devices.EvteRia.Worksheet;

namespace WelmeTia.Devices.EvteRia.QC;

/// <summary>
/// A QC rule applied to worksheet items. Only the value members that match QcConditionType have any
/// effect; the others are ignored.
/// </summary>
public interface IQcCondition : ICloneable
{
    #region Basic
    public string Name { get; }
    public string Description { get; }
    public string GetDescription();
    /// <summary>
    /// Running QC conditions or not.
    /// </summary>
    public bool IsEnabled { get; set; }
    #endregion

    #region QcConditionType
    public Types.QC_Target_Type QCTargetType { get; }
    public Types.QC_Condition_Type QcConditionType { get; }
    #endregion

    #region QcConditionType(For User Interface)
    /// <summary>
    /// Used for running db cmd
    /// </summary>
    public bool IsQcConditionIntegerValue { get; }
    /// <summary>
    /// Used for user interface display
    /// </summary>
    public string VisibilityQcConditionIntegerValue { get; }
    /// <summary>
    /// Used for running db cmd
    /// </summary>
    public bool IsQcConditionIntegerValueRange { get; }
    /// <summary>
    /// A string for user interface binding that goes with IsQcConditionIntegerValueRange.
    /// </summary>
    public string VisibilityQcConditionIntegerValueRange { get; }
    /// <summary>
    /// Used for running db cmd
    /// </summary>
    public bool IsQcConditionFloatingValueInPercentage { get; }
    /// <summary>
    /// A string for user interface binding that goes with IsQcConditionFloatingValueInPercentage.
    /// </summary>
    public string VisibilityQcConditionFloatingValueInPercentage { get; }
    /// <summary>
    /// Used for running db cmd
    /// </summary>
    public bool IsQcConditionFloatingValueNotInPercentage { get; }
    /// <summary>
    /// A string for user interface binding that goes with
    /// IsQcConditionFloatingValueNotInPercentage.
    /// </summary>
    public string VisibilityQcConditionFloatingValueNotInPercentage { get; }
    /// <summary>
    /// Used for running db cmd
    /// </summary>
    public bool IsQcConditionFloatingRangeInPercentage { get; }
    /// <summary>
    /// A string for user interface binding that goes with IsQcConditionFloatingRangeInPercentage.
    /// </summary>
    public string VisibilityQcConditionFloatingRangeInPercentage { get; }
    /// <summary>
    /// Used for running db cmd
    /// </summary>
    public bool IsQcConditionFloatingRangeNotInPercentage { get; }
    /// <summary>
    /// A string for user interface binding that goes with
    /// IsQcConditionFloatingRangeNotInPercentage.
    /// </summary>
    public string VisibilityQcConditionFloatingRangeNotInPercentage { get; }
    /// <summary>
    /// Used for running db cmd
    /// </summary>
    public bool IsQcConditionFloatingRange { get; }
    /// <summary>
    /// A string for user interface binding that goes with IsQcConditionFloatingRange.
    /// </summary>
    public string VisibilityQcConditionFloatingRange { get; }
    /// <summary>
    /// Used for running db cmd
    /// </summary>
    public bool IsQcConditionTimeSpanRange { get; }
    /// <summary>
    /// A string for user interface binding that goes with IsQcConditionTimeSpanRange.
    /// </summary>
    public string VisibilityQcConditionTimeSpanRange { get; }
    /// <summary>
    /// Used for running db cmd
    /// </summary>
    public bool IsQcConditionNotNumberAndDateTime { get; }
    /// <summary>
    /// A string for user interface binding that goes with IsQcConditionNotNumberAndDateTime.
    /// </summary>
    public string VisibilityQcConditionNotNumberAndDateTime { get; }
    #endregion

    #region QcCheckpointTypes
    /// <summary>
    /// The checkpoints at which this condition is evaluated.
    /// </summary>
    public IEnumerable<Types.QC_Checkpoint_Type> QcCheckpointTypes { get; }
    #endregion

    #region QCTargetSampleTypes
    /// <summary>
    /// The sample types this condition applies to.
    /// </summary>
    public IEnumerable<Types.SampleTypeOf26002700> QCTargetSampleTypes { get; }
    #endregion

    #region Actions
    /// <summary>
    /// The Action that is meant to take when the QC condition is met.
    /// </summary>
    public IQcActions Actions { get; set; }
    /// <summary>
    /// Only use when creating a new QC condition and needing to select some existing QC actions.
    /// </summary>
    public IQcActions GetAllActions();
    /// <summary>
    /// Returns the actions that fit the given target, checkpoints, condition type and sample types.
    /// </summary>
    public IQcActions GetActionsByConditions(Types.QC_Target_Type qcTargetType, IEnumerable<Types.QC_Checkpoint_Type> qcCheckpointTypes, Types.QC_Condition_Type qcConditionType, IEnumerable<Types.SampleTypeOf26002700> qcTargetSampleTypes);

    /// <summary>
    /// This is a workable list. Every time this value is changed, the Actions will be updated accordingly.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<object> SelectedActionFriendlyNameList { get; set; }
    #endregion

    #region Methods
    /// <summary>
    /// This method is used to check if the syrelorWorksheetItem passes the QC condition.
    /// </summary>
    public bool CheckIfPassedQcCondition(SyrelorWorksheet syrelorWorksheet, SyrelorWorksheetItem syrelorWorksheetItem);

    /// <summary>
    /// Prepares the condition for use.
    /// </summary>
    public void Initialize();
    #endregion

    #region FloatingValueRange (only effective when QcConditionType is Floating_Value_Range or Floating_Value_Range_In_Percentage)
    /// <summary>
    /// (Only effective when QcConditionType is Floating_Value_Range or Floating_Value_Range_In_Percentage)
    /// </summary>
    public DataPoint FloatingValueRange { get; set; }
    /// <summary>
    /// (Only effective when QcConditionType is Floating_Value_Range or Floating_Value_Range_In_Percentage)
    /// </summary>
    public DataPoint FloatingValueRangeInPercentage { get; set; }

    /// <summary>
    /// (Only effective when QcConditionType is Floating_Value_Range or Floating_Value_Range_In_Percentage)
    /// </summary>
    public bool IsFloatingValueRangeDisplayedAsPercentage { get; }

    /// <summary>
    /// These flags choose whether each bound of the floating range counts as inside it.
    /// </summary>
    public bool IsIncludingLowBoundOfFloatingValueRange { get; }
    public bool IsIncludingHighBoundOfFloatingValueRange { get; }
    /// <summary>
    /// The bounds are inclusive or exclusive according to the two flags above.
    /// </summary>
    public bool IsWithinFloatingValueRange(double value);
    #endregion

    #region FloatingValue (only effective when QcConditionType is Floating_Value_Above/Below_xxx)
    /// <summary>
    /// (Only effective when QcConditionType is Floating_Value_Above/Below_xxx)
    /// </summary>
    public double FloatingValue { get; set; }
    /// <summary>
    /// (Only effective when QcConditionType is Floating_Value_Above/Below_xxx)
    /// </summary>
    public double FloatingValueInPercentage { get; set; }

    /// <summary>
    /// (Only effective when QcConditionType is Floating_Value_Above/Below_xxx)
    /// </summary>
    public bool IsFloatingValueDisplayedAsPercentage { get; }

    /// <summary>
    /// (Only effective when QcConditionType is Floating_Value_Above/Below_xxx, &lt;= and &gt;= must use the same percentage value)
    /// </summary>
    public bool IsIncludingFloatingValue { get; }
    /// <summary>
    /// (Only effective when QcConditionType is Floating_Value_Above/Below_xxx)
    /// </summary>
    public bool IsAboveFloatingValue(double value);
    /// <summary>
    /// (Only effective when QcConditionType is Floating_Value_Above/Below_xxx)
    /// </summary>
    public bool IsBelowFloatingValue(double value);

    #endregion

    #region IntegerValueRange (only effective when QcConditionType is Integer_Value_Range)
    /// <summary>
    /// (Only effective when QcConditionType is Integer_Value_Range)
    /// </summary>
    [NotNull]
    public DataPoint<int> IntegerValueRange { get; set; }

    /// <summary>
    /// These flags choose whether each bound of IntegerValueRange counts as inside it.
    /// </summary>
    public bool IsIncludingLowBoundOfIntegerValueRange { get; }
    public bool IsIncludingHighBoundOfIntegerValueRange { get; }
    /// <summary>
    /// (Only effective when QcConditionType is Integer_Value_Range)
    /// </summary>
    public bool IsWithinIntegerValueRange(int value);
    #endregion

    #region IntegerValue (only effective when QcConditionType is Integer_Value_Above/Below_xxx)
    /// <summary>
    /// (Only effective when QcConditionType is Integer_Value_Above/Below_xxx)
    /// </summary>
    public int IntegerValue { get; set; }
    /// <summary>
    /// (Only effective when QcConditionType is Integer_Value_Above/Below_xxx, &lt;= and &gt;= must use the same percentage value)
    /// </summary>
    public bool IsIncludingIntegerValue { get; }
    /// <summary>
    /// (Only effective when QcConditionType is Integer_Value_Above/Below_xxx)
    /// </summary>
    public bool IsAboveIntegerValue(int value);
    /// <summary>
    /// (Only effective when QcConditionType is Integer_Value_Above/Below_xxx)
    /// </summary>
    public bool IsBelowIntegerValue(int value);

    #endregion

    #region TimeSpanRange (only effective when QcConditionType is Time_Span_Range)
    /// <summary>
    /// (Only effective when QcConditionType is Time_Span_Range
    /// </summary>
    public TimeSpan TimeSpanRange { get; }
    /// <summary>
    /// (Only effective when QcConditionType is Time_Span_Range
    /// </summary>
    public double TimeSpanRangeInHours { get; set; }
    /// <summary>
    /// These flags choose whether each bound of the time span range counts as inside it.
    /// </summary>
    public bool IsIncludingLowBoundOfTimeSpanRange { get; }
    public bool IsIncludingHighBoundOfTimeSpanRange { get; }
    /// <summary>
    /// (Only effective when QcConditionType is Time_Span_Range
    /// </summary>
    public bool IsWithinTimeSpanRange(DateTimeOffset checkingDateTime, DateTimeOffset baseDateTime);
    #endregion
}

/// <summary>
/// Static abstract, so it is called on the implementing type rather than on an instance.
/// </summary>
public interface IQcConditionForMethodFactory
{
    /// <summary>
    /// Builds the condition set for a method.
    /// </summary>
    public static abstract IQcConditions Create();
}

public interface IQcConditionForSampleTypeFactory
{
    /// <summary>
    /// The method type that the created conditions belong to.
    /// </summary>
    public Types.MethodType MethodType { get; init; }
    /// <summary>
    /// Static abstract. Builds the conditions for a single sample type.
    /// </summary>
    public static abstract IQcConditions CreateQcConditionForSampleType(Types.SampleTypeOf26002700 sampleType);
}
