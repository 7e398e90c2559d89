/*
 * Defines a cloneable collection of QC conditions. Implementations create it through static
 * factories and add conditions to it, cloning them by default. They then check a worksheet item
 * against it, reporting which actions to take and which conditions failed.
 */
using System.Diagnostics.CodeAnalysis;
using WelmeTia.Devices.EvteRia.Worksheet;

namespace WelmeTia.Devices.EvteRia.QC;

public interface IQcConditions : ICloneable
{
    public List<IQcCondition> Conditions { get; }
    public void AddCondition(IQcCondition condition, bool isCloning = true);
    public void AddConditions(IEnumerable<IQcCondition> conditions, bool isCloning = true);
    public void AddConditions(IQcConditions conditions, bool isCloning = true);

    public static abstract IQcConditions CreateDefault();
    public static abstract IQcConditions Create(Types.MethodType methodType);
    public static abstract IQcConditions CreateEmpty();

    /// <summary>
    /// Narrows the check by target, checkpoint and sample types. The out parameters return the
    /// actions to run and the conditions that were not passed.
    /// </summary>
    public bool CheckIfPassedQcConditions(IEnumerable<Types.QC_Target_Type> qCTargetTypeList, IEnumerable<Types.QC_Checkpoint_Type> qcCheckpointTypeList, IEnumerable<Types.SampleTypeOf26002700> qcTargetSampleTypes, SyrelorWorksheet syrelorWorksheet, SyrelorWorksheetItem syrelorWorksheetItem, out IQcActions qcActions, out IQcConditions failedPassingConditions);

    public IEnumerable<string> GetDescriptions(bool distinct);

    // Below for the special non-worksheet type (data validity) not covered by QC_Checkpoint_Type
    public bool HasConditionsForWorksheet();
    public bool HasConditionsForSampleType(Types.SampleTypeOf26002700 sampleType);
    public IQcConditions GetQcConditionsForWorksheet(bool isCloning);
    public IQcConditions GetQcConditionsForSampleType(Types.SampleTypeOf26002700 sampleType, bool isCloning);
}
