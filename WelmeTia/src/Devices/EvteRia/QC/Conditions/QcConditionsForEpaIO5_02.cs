/*
 * Defines the EPA IO5 QC rules. The factory maps each SampleTypeOf26002700 value to a condition
 * set, but only the standard, IPR and OPR sets add conditions; every other sample type, and the
 * method level, map to empty classes. The conditions reuse the AstmD6350 shift-from-labeled-value
 * checks and the 1631 coefficient-of-determination check. Each one overrides only its threshold or
 * range in its constructor. The V2 factory delegates here.
 */
namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsForEpaIO5V2SampleTypeFactory : IQcConditionForSampleTypeFactory
    {
        /// <summary>
        /// This property is the only mark of the V2 version; the conditions it creates are the same
        /// as for EPA_IO5.
        /// </summary>
        public Types.MethodType MethodType { get; init; } = Types.MethodType.EPA_IO5_V2;

        public static IQcConditions CreateQcConditionForSampleType(Types.SampleTypeOf26002700 sampleType)
        {
            return QcConditionsForEpaIO5SampleTypeFactory.CreateQcConditionForSampleType(sampleType);
        }
    }

    public class QcConditionsForEpaIO5SampleTypeFactory : IQcConditionForSampleTypeFactory
    {
        public Types.MethodType MethodType { get; init; } = Types.MethodType.EPA_IO5;

        public static IQcConditions CreateQcConditionForSampleType(Types.SampleTypeOf26002700 sampleType)
        {
            // Unmatched values fall to the discard arm and throw NotImplementedException, which
            // stops the whole method build.
            return (sampleType) switch
            {
                Types.SampleTypeOf26002700.Clean => new QcConditionsOfCleanOfEpaIO5(),
                Types.SampleTypeOf26002700.Blank_Calibration => new QcConditionsOfCalibrationBlankOfEpaIO5(),
                Types.SampleTypeOf26002700.Blank_Prepared => new QcConditionsOfPreparedBlankOfEpaIO5(),
                Types.SampleTypeOf26002700.Standard => new QcConditionsOfStandardOfEpaIO5(),
                Types.SampleTypeOf26002700.IPR => new QcConditionsOfIprOfEpaIO5(),
                Types.SampleTypeOf26002700.OPR => new QcConditionsOfOprOfEpaIO5(),
                Types.SampleTypeOf26002700.MatrixSpike => new QcConditionsOfMsOfEpaIO5(),
                Types.SampleTypeOf26002700.MatrixDuplicates => new QcConditionsOfMdOfEpaIO5(),
                Types.SampleTypeOf26002700.MatrixSpikeDuplicates => new QcConditionsOfMsdOfEpaIO5(),
                Types.SampleTypeOf26002700.CRM_LCS => new QcConditionsOfCrmLcsOfEpaIO5(),
                Types.SampleTypeOf26002700.RegularSample => new QcConditionsOfRegularSamplerOfEpaIO5(),
                _ => throw new NotImplementedException($"SampleType {sampleType} is not implemented.")
                ,
            };
        }
    }

    /// <summary>
    /// This class is empty, so the method-level merge in QcConditionsFactoryForEpaIO5.Create adds
    /// no conditions.
    /// </summary>
    public class QcConditionsOfMethodLevelOfEpaIO5 : BaseQcConditions
    {
    }

    public class QcConditionsOfCalibrationBlankOfEpaIO5 : BaseQcConditions
    {
    }

    public class QcConditionsOfCleanOfEpaIO5 : BaseQcConditions
    {
    }

    public class QcConditionsOfCrmLcsOfEpaIO5 : BaseQcConditions
    {
    }

    /// <summary>
    /// Borrows the AstmD6350 IPR check rather than a 1631 recovery check. Its constructor sets the
    /// pair 0.95 and 1.05, replacing whatever the base constructor set.
    /// </summary>
    public class QcConditionOfIprOfEpaIO5_01_FinalResultShiftFromLabeledValue : QcConditionOfIprOfAstmD6350_01_FinalResultShiftFromLabeledValue
    {
        public QcConditionOfIprOfEpaIO5_01_FinalResultShiftFromLabeledValue() 
        {
            FloatingValueRange = new Data.DataProcess.DataPoint(0.95, 1.05);
        }
    }

    public class QcConditionsOfIprOfEpaIO5 : BaseQcConditions
    {
        public QcConditionsOfIprOfEpaIO5()
        {
            AddCondition(new QcConditionOfIprOfEpaIO5_01_FinalResultShiftFromLabeledValue(), true);
        }
    }
    /// <summary>
    /// The matrix duplicate, matrix spike duplicate and matrix spike sets are empty, so those rows
    /// receive no sample-type checks under IO5.
    /// </summary>
    public class QcConditionsOfMdOfEpaIO5 : BaseQcConditions
    {
    }

    public class QcConditionsOfMsdOfEpaIO5 : BaseQcConditions
    {
    }

    public class QcConditionsOfMsOfEpaIO5 : BaseQcConditions
    {
    }

    /// <summary>
    /// Follows the same pattern for OPR rows with the same pair 0.95 and 1.05. IPR, OPR and
    /// standard share this range, but it is written in three separate places.
    /// </summary>
    public class QcConditionOfOprOfEpaIO5_01_FinalResultShiftFromLabeledValue : QcConditionOfOprOfAstmD6350_01_FinalResultShiftFromLabeledValue
    {
        public QcConditionOfOprOfEpaIO5_01_FinalResultShiftFromLabeledValue() 
        {
            FloatingValueRange = new Data.DataProcess.DataPoint(0.95, 1.05);
        }
    }

    public class QcConditionsOfOprOfEpaIO5 : BaseQcConditions
    {
        public QcConditionsOfOprOfEpaIO5()
        {
            AddCondition(new QcConditionOfOprOfEpaIO5_01_FinalResultShiftFromLabeledValue(), true);
        }
    }

    public class QcConditionsOfPreparedBlankOfEpaIO5 : BaseQcConditions
    {
    }

    public class QcConditionsOfRegularSamplerOfEpaIO5 : BaseQcConditions
    {
    }

    public class QcConditionOfStandardOfEpaIO5_01_CoefficientOfDetermination : QcConditionOfStandardOfEpa1631_05_CoefficientOfDetermination
    {
        public QcConditionOfStandardOfEpaIO5_01_CoefficientOfDetermination() 
        {
            // Replaces the base class's FloatingValue with 0.999, assigned after the 1631
            // constructor has run.
            FloatingValue = 0.999;
        }
    }

    public class QcConditionOfStandardOfEpaIO5_02_FinalResultShiftFromLabeledValue : QcConditionOfStandardOfAstmD6350_04_FinalResultShiftFromLabeledValue
    {
        public QcConditionOfStandardOfEpaIO5_02_FinalResultShiftFromLabeledValue() 
        {
            FloatingValueRange = new Data.DataProcess.DataPoint(0.95, 1.05);
        }
    }

    public class QcConditionsOfStandardOfEpaIO5 : BaseQcConditions
    {
        public QcConditionsOfStandardOfEpaIO5()
        {
            // In the standard set, the coefficient-of-determination condition is added before the
            // shift check.
            AddCondition(new QcConditionOfStandardOfEpaIO5_01_CoefficientOfDetermination(), true);
            AddCondition(new QcConditionOfStandardOfEpaIO5_02_FinalResultShiftFromLabeledValue(), true);
        }
    }

}
