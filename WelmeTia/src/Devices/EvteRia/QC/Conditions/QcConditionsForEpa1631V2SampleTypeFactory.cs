/*
 * Serves the EPA_1631_V2 method with the same per-sample-type condition sets as the EPA 1631
 * factory, forwarding each sample type to it unchanged.
 */
using static WelmeTia.Devices.Types;
namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsForEpa1631V2SampleTypeFactory : IQcConditionForSampleTypeFactory
    {
        public MethodType MethodType { get; init; } = MethodType.EPA_1631_V2;

        public static IQcConditions CreateQcConditionForSampleType(SampleTypeOf26002700 sampleType)
        {
            return QcConditionsForEpa1631SampleTypeFactory.CreateQcConditionForSampleType(sampleType);
        }
    }
}
