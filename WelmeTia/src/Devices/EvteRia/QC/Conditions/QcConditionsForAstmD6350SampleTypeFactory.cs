/*
 * Factories that map a sample type to a new ASTM D6350 condition set. The V2 factory reuses the
 * first factory's mapping and differs only in the MethodType it reports. Each call builds a new
 * set, so no two callers get the same object.
 */
namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsForAstmD6350V2SampleTypeFactory : IQcConditionForSampleTypeFactory
    {
        /// <summary>
        /// Delegates to the non-V2 factory, so ASTM_D6350_NaturalGas_V2 gets exactly the same sets
        /// per sample type.
        /// </summary>
        public static IQcConditions CreateQcConditionForSampleType(Types.SampleTypeOf26002700 sampleType)
            => QcConditionsForAstmD6350SampleTypeFactory
                   .CreateQcConditionForSampleType(sampleType);

        public Types.MethodType MethodType { get; init; }
            = Types.MethodType.ASTM_D6350_NaturalGas_V2;
    }

    public class QcConditionsForAstmD6350SampleTypeFactory : IQcConditionForSampleTypeFactory
    {
        public static IQcConditions CreateQcConditionForSampleType(Types.SampleTypeOf26002700 sampleType)
        {
            // Of the sets returned here, only Standard, IPR and OPR add conditions in their
            // constructors; the other eight are constructed empty. A sample type not listed throws
            // NotImplementedException.
            IQcConditions conditions = sampleType switch
            {
                Types.SampleTypeOf26002700.Clean =>
                    new QcConditionsOfCleanOfAstmD6350(),
                Types.SampleTypeOf26002700.Blank_Calibration =>
                    new QcConditionsOfCalibrationBlankOfAstmD6350(),
                Types.SampleTypeOf26002700.Blank_Prepared =>
                    new QcConditionsOfPreparedBlankOfAstmD6350(),
                Types.SampleTypeOf26002700.Standard =>
                    new QcConditionsOfStandardOfAstmD6350(),
                Types.SampleTypeOf26002700.IPR =>
                    new QcConditionsOfIprOfAstmD6350(),
                Types.SampleTypeOf26002700.OPR =>
                    new QcConditionsOfOprOfAstmD6350(),
                Types.SampleTypeOf26002700.MatrixSpike =>
                    new QcConditionsOfMsOfAstmD6350(),
                Types.SampleTypeOf26002700.MatrixDuplicates =>
                    new QcConditionsOfMdOfAstmD6350(),
                Types.SampleTypeOf26002700.MatrixSpikeDuplicates =>
                    new QcConditionsOfMsdOfAstmD6350(),
                Types.SampleTypeOf26002700.CRM_LCS =>
                    new QcConditionsOfCrmLcsOfAstmD6350(),
                Types.SampleTypeOf26002700.RegularSample =>
                    new QcConditionsOfRegularSamplerOfAstmD6350(),
                _ => throw new NotImplementedException($"SampleType {sampleType} is not implemented.")
            };

            return conditions;
        }

        /// <summary>
        /// The default is set through init, so an object initializer can give another method type.
        /// </summary>
        public Types.MethodType MethodType { get; init; }
            = Types.MethodType.ASTM_D6350_NaturalGas;
    }
}
