/*
 * Turns a sample type into a newly built EPA 1631 condition set through one static switch, so
 * every call returns its own set and callers never share one. The eleven listed sample types each
 * map to one set class. Any other value ends in the throwing default. The MethodType property is
 * separate from this mapping, since the static method never reads it.
 */
using static WelmeTia.Devices.Types;
using System;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    /// <summary>
    /// Maps each sample type to a new EPA 1631 condition set, creating a fresh instance on every
    /// call.
    /// </summary>
    public class QcConditionsForEpa1631SampleTypeFactory : IQcConditionForSampleTypeFactory
    {
        /// <summary>
        /// No initializer, so this holds the enum's default value unless an object initializer sets
        /// it.
        /// </summary>
        public MethodType MethodType { get; init; }

        /// <summary>
        /// Static, so no factory instance is needed; the V2 factory calls this directly, so any
        /// change here also changes V2.
        /// </summary>
        public static IQcConditions CreateQcConditionForSampleType(SampleTypeOf26002700 sampleType)
        {
            // Every case that does not throw assigns result, which satisfies definite assignment
            // before the return.
            IQcConditions result;

            switch (sampleType)
            {
                case SampleTypeOf26002700.Clean:
                    result = new QcConditionsOfCleanOfEpa1631();
                    break;

                case SampleTypeOf26002700.Blank_Calibration:
                    result = new QcConditionsOfCalibrationBlankOfEpa1631();
                break;

                case SampleTypeOf26002700.Blank_Prepared:
                    result = new QcConditionsOfPreparedBlankOfEpa1631();
                break;

                case SampleTypeOf26002700.Standard:
                    result = new QcConditionsOfStandardOfEpa1631();
                break;

                case SampleTypeOf26002700.IPR:
                    result = new QcConditionsOfIprOfEpa1631();
                break;

                case SampleTypeOf26002700.OPR:
                    result = new QcConditionsOfOprOfEpa1631();
                    break;

                case SampleTypeOf26002700.MatrixSpike:
                    result = new QcConditionsOfMsOfEpa1631();
                    break;

                // MatrixDuplicates, MatrixSpike and MatrixSpikeDuplicates each get a separate set,
                // so a change to one does not reach the others.
                case SampleTypeOf26002700.MatrixDuplicates:
                    result = new QcConditionsOfMdOfEpa1631();
                break;

                case SampleTypeOf26002700.MatrixSpikeDuplicates:
                    result = new QcConditionsOfMsdOfEpa1631();
                break;

                case SampleTypeOf26002700.CRM_LCS:
                    result = new QcConditionsOfCrmLcsOfEpa1631();
                break;

                case SampleTypeOf26002700.RegularSample:
                    result = new QcConditionsOfRegularSamplerOfEpa1631();
                break;

                default:
                    // Sample types not listed here throw instead of returning an empty set.
                    throw new NotImplementedException($"SampleType {sampleType} is not implemented.");
            }

            return result;
        }
    }
}
