/*
 * Maps each sample type to a new EPA 1630 condition set and reports EPA_1630 as its method type; a
 * sample type not in the switch throws NotImplementedException.
 */
namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsForEpa1630SampleTypeFactory : IQcConditionForSampleTypeFactory
    {
        public static IQcConditions CreateQcConditionForSampleType(Types.SampleTypeOf26002700 sampleType)
        {
            // Eleven sample types are mapped. The Clean and CRM/LCS sets are constructed empty,
            // while the calibration blank, IPR and MD sets add conditions in their constructors.
            IQcConditions conditions = sampleType switch
            {
                Types.SampleTypeOf26002700.Clean =>
                    new QcConditionsOfCleanOfEpa1630(),
                Types.SampleTypeOf26002700.Blank_Calibration =>
                    new QcConditionsOfCalibrationBlankOfEpa1630(),
                Types.SampleTypeOf26002700.Blank_Prepared =>
                    new QcConditionsOfPreparedBlankOfEpa1630(),
                Types.SampleTypeOf26002700.Standard =>
                    new QcConditionsOfStandardOfEpa1630(),
                Types.SampleTypeOf26002700.IPR =>
                    new QcConditionsOfIprOfEpa1630(),
                Types.SampleTypeOf26002700.OPR =>
                    new QcConditionsOfOprOfEpa1630(),
                Types.SampleTypeOf26002700.MatrixSpike =>
                    new QcConditionsOfMsOfEpa1630(),
                Types.SampleTypeOf26002700.MatrixDuplicates =>
                    new QcConditionsOfMdOfEpa1630(),
                Types.SampleTypeOf26002700.MatrixSpikeDuplicates =>
                    new QcConditionsOfMsdOfEpa1630(),
                Types.SampleTypeOf26002700.CRM_LCS =>
                    new QcConditionsOfCrmLcsOfEpa1630(),
                Types.SampleTypeOf26002700.RegularSample =>
                    new QcConditionsOfRegularSamplerOfEpa1630(),
                _ => throw new NotImplementedException($"SampleType {sampleType} is not implemented.")
            };

            return conditions;
        }

        /// <summary>
        /// An object initializer may replace the EPA_1630 default.
        /// </summary>
        public Types.MethodType MethodType { get; init; }
            = Types.MethodType.EPA_1630;
    }
}
