/*
 * Describes a QC action by its type and extra text; instances can be cloned.
 */
using System.Diagnostics.CodeAnalysis;
using WelmeTia.Devices.EvteRia.Worksheet;

namespace WelmeTia.Devices.EvteRia.QC;

public interface IQcAction : ICloneable
{
    public Types.QC_Action_Type QCActionType { get; }
    public string AdditionalInformation { get; }
    public string GetDescription();
}
