/*
 * Defines the EPA 2457 QC rules by specialising EPA 1631 condition classes. The sample-type
 * factory maps each SampleTypeOf26002700 value to a BaseQcConditions subclass, and that subclass's
 * constructor adds the conditions for that sample type. Most individual conditions inherit their
 * check from a 1631 class and override only a threshold, a range or the target types in their
 * constructor, or nothing at all. The IPR-to-OPR time span condition carries its own check, which
 * searches the whole worksheet for a finished IPR row whose end time lies near that of the row
 * being checked. The V2 factory delegates to the 2457 factory.
 */
namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsForEpa2457V2SampleTypeFactory : IQcConditionForSampleTypeFactory
    {
        /// <summary>
        /// MethodType defaults to EPA_2457_V2, while creation is delegated to the non-V2 factory,
        /// so this property is the only difference between the two factories.
        /// </summary>
        public Types.MethodType MethodType { get; init; } = Types.MethodType.EPA_2457_V2;

        public static IQcConditions CreateQcConditionForSampleType(Types.SampleTypeOf26002700 sampleType)
        {
            return QcConditionsForEpa2457SampleTypeFactory.CreateQcConditionForSampleType(sampleType);
        }
    }

    /// <summary>
    /// Adds no members, so it checks exactly as the 1631 overload-peak condition does; only the
    /// type name ties it to 2457.
    /// </summary>
    public class QcConditionOfMethodLevelOfEpa2457_01_OverLoadPeak : QcConditionOfMethodLevelOfEpa1631_01_OverLoadPeak
    {
    }

    public class QcConditionOfMethodLevelOfEpa2457_02_PeakOutsideOfCalibrationRange : QcConditionOfMethodLevelOfEpa1631_02_PeakOutsideOfCalibrationRange
    {
    }

    public class QcConditionsForEpa2457SampleTypeFactory : IQcConditionForSampleTypeFactory
    {
        public Types.MethodType MethodType { get; init; } = Types.MethodType.EPA_2457;

        public static IQcConditions CreateQcConditionForSampleType(Types.SampleTypeOf26002700 sampleType)
        {
            // Any value without a case, including a value added to the enum later, falls to the
            // discard arm and throws NotImplementedException with the value in its message.
            return (sampleType) switch
            {
                Types.SampleTypeOf26002700.Clean => new QcConditionsOfCleanOfEpa2457(),
                Types.SampleTypeOf26002700.Blank_Calibration => new QcConditionsOfCalibrationBlankOfEpa2457(),
                Types.SampleTypeOf26002700.Blank_Prepared => new QcConditionsOfPreparedBlankOfEpa2457(),
                Types.SampleTypeOf26002700.Standard => new QcConditionsOfStandardOfEpa2457(),
                Types.SampleTypeOf26002700.IPR => new QcConditionsOfIprOfEpa2457(),
                Types.SampleTypeOf26002700.OPR => new QcConditionsOfOprOfEpa2457(),
                Types.SampleTypeOf26002700.MatrixSpike => new QcConditionsOfMsOfEpa2457(),
                Types.SampleTypeOf26002700.MatrixDuplicates => new QcConditionsOfMdOfEpa2457(),
                Types.SampleTypeOf26002700.MatrixSpikeDuplicates => new QcConditionsOfMsdOfEpa2457(),
                Types.SampleTypeOf26002700.CRM_LCS => new QcConditionsOfCrmLcsOfEpa2457(),
                Types.SampleTypeOf26002700.RegularSample => new QcConditionsOfRegularSamplerOfEpa2457(),
                _ => throw new NotImplementedException($"SampleType {sampleType} is not implemented.")
                ,
            };
        }
    }

    public class QcConditionsOfMethodLevelOfEpa2457 : BaseQcConditions
    {
        public QcConditionsOfMethodLevelOfEpa2457()
        {
            AddCondition(new QcConditionOfMethodLevelOfEpa2457_01_OverLoadPeak(), true);
            AddCondition(new QcConditionOfMethodLevelOfEpa2457_02_PeakOutsideOfCalibrationRange(), true);
        }
    }

    public class QcConditionOfCalibrationBlankOfEpa2457_01_Concentration : QcConditionOfCalibrationBlankOfEpa1631_01_Concentration
    {
        public QcConditionOfCalibrationBlankOfEpa2457_01_Concentration() 
        {
            // This constructor runs after the base constructor, so the value 5 replaces any
            // FloatingValue that the 1631 class set.
            FloatingValue = 5;
        }
    }

    public class QcConditionsOfCalibrationBlankOfEpa2457 : BaseQcConditions
    {
        public QcConditionsOfCalibrationBlankOfEpa2457()
        {
            AddCondition(new QcConditionOfCalibrationBlankOfEpa2457_01_Concentration(), true);
        }
    }

    /// <summary>
    /// Adds no conditions of its own, so Clean rows get no sample-type checks under this method.
    /// The same holds for the CRM/LCS, prepared blank and regular sample sets below.
    /// </summary>
    public class QcConditionsOfCleanOfEpa2457 : BaseQcConditions
    {
    }

    public class QcConditionsOfCrmLcsOfEpa2457 : BaseQcConditions
    {
    }

    public class QcConditionOfIprOfEpa2457_01_RecoveryRange : QcConditionOfIprOfEpa1631_01_RecoveryRange
    {
        public QcConditionOfIprOfEpa2457_01_RecoveryRange()
        {
            // Replaces the inherited range with the pair 0.78 and 1.08, set after the base
            // constructor has run.
            FloatingValueRange = new Data.DataProcess.DataPoint(0.78, 1.08);
        }
    }

    public class QcConditionsOfIprOfEpa2457 : BaseQcConditions
    {
        public QcConditionsOfIprOfEpa2457()
        {
            AddCondition(new QcConditionOfIprOfEpa2457_01_RecoveryRange(), true);
        }
    }

    public class QcConditionOfMdOfEpa2457_01_RPD : QcConditionOfMdOfEpa1631_01_RPD
    {
        public QcConditionOfMdOfEpa2457_01_RPD() 
        {
            FloatingValue = 0.10;
        }
    }

    public class QcConditionsOfMdOfEpa2457 : BaseQcConditions
    {
        public QcConditionsOfMdOfEpa2457()
        {
            AddCondition(new QcConditionOfMdOfEpa2457_01_RPD(), true);
        }
    }

    public class QcConditionOfMsdOfEpa2457_01_RPD : QcConditionOfMsdOfEpa1631_01_RPD
    {
        public QcConditionOfMsdOfEpa2457_01_RPD() 
        {
            FloatingValue = 0.18;
        }
    }

    public class QcConditionOfMsdOfEpa2457_02_RecoveryRange : QcConditionOfMsdOfEpa1631_02_RecoveryRange
    {
        public QcConditionOfMsdOfEpa2457_02_RecoveryRange()
        {
            // Uses the same pair as the matrix-spike recovery below, so MS and MSD share 0.63 to
            // 1.11. The two values are set separately, so changing one does not change the other.
            FloatingValueRange = new Data.DataProcess.DataPoint(0.63, 1.11);
        }
    }

    public class QcConditionsOfMsdOfEpa2457 : BaseQcConditions
    {
        public QcConditionsOfMsdOfEpa2457()
        {
            AddCondition(new QcConditionOfMsdOfEpa2457_01_RPD(), true);
            AddCondition(new QcConditionOfMsdOfEpa2457_02_RecoveryRange(), true);
        }
    }

    public class QcConditionOfMsOfEpa2457_01_RecoveryRange : QcConditionOfMsOfEpa1631_01_RecoveryRange
    {
        public QcConditionOfMsOfEpa2457_01_RecoveryRange()
        {
            FloatingValueRange = new Data.DataProcess.DataPoint(0.63, 1.11);
        }
    }

    public class QcConditionsOfMsOfEpa2457 : BaseQcConditions
    {
        public QcConditionsOfMsOfEpa2457()
        {
            AddCondition(new QcConditionOfMsOfEpa2457_01_RecoveryRange(), true);
        }

    }

    /// <summary>
    /// Reuses the 1631 IPR recovery check for OPR rows. The constructor swaps in the OPR bounds and
    /// retargets the check through QCTargetSampleTypes.
    /// </summary>
    public class QcConditionOfOprOfEpa2457_01_RecoveryRange : QcConditionOfIprOfEpa1631_01_RecoveryRange
    {
        public QcConditionOfOprOfEpa2457_01_RecoveryRange()
        {
            FloatingValueRange = new Data.DataProcess.DataPoint(0.76, 1.13);
            // Replaces whatever target sample types the IPR base class set, so this condition is
            // aimed at OPR rows.
            QCTargetSampleTypes = [Types.SampleTypeOf26002700.OPR];
        }
    }

    public class QcConditionOfOprOfEpa2457_02_IprOprTimeSpan : AbstractQcCondition
    {
        /// <summary>
        /// Decides pass or fail for one row. A disabled condition passes, and a missing worksheet
        /// or row fails. A row that is not yet finished and valid passes, so it is not judged on
        /// incomplete data. Otherwise the row passes when at least one finished, valid IPR row in
        /// the same worksheet has an end time that IsWithinTimeSpanRange accepts against this row's
        /// end time. It fails when no such IPR row exists.
        /// </summary>
        public override bool CheckIfPassedQcCondition(Worksheet.SyrelorWorksheet syrelorWorksheet, Worksheet.SyrelorWorksheetItem syrelorWorksheetItem)
        {
            if (IsEnabled == false)
            {
                return true;
            }

            if (syrelorWorksheet == null || syrelorWorksheetItem == null)
            {
                return false;
            }

            if (syrelorWorksheetItem.IsFinishedAndValid == false)
            {
                return true;
            }

            // The filter keeps only IPR rows, so an OPR row under check is not counted as its own
            // IPR. The query is lazy, so each Any call below evaluates it again.
            var query = syrelorWorksheet.Items.Where(a => a.IsFinishedAndValid == true && a.SampleType == Types.SampleTypeOf26002700.IPR);
            if (query.Any() == false)
            {
                return false;
            }

            return query.Any(ipr => IsWithinTimeSpanRange(ipr.EndRunDateTime, syrelorWorksheetItem.EndRunDateTime));
        }

        public override string GetDescription()
        {
            return $"Check if the time span between IPR and OPR samples exceeds the specified range of {TimeSpanRange.TotalHours} hours.";
        }

        /// <summary>
        /// Sets a 12-hour window with both bounds inclusive, then builds Name from it, so both Name
        /// and GetDescription report 12 hours. Name must be assigned before Actions, because the
        /// single default action copies it.
        /// </summary>
        public override void Initialize()
        {
            TimeSpanRange = new TimeSpan(12, 0, 0);
            IsIncludingLowBoundOfTimeSpanRange = true;
            IsIncludingHighBoundOfTimeSpanRange = true;

            Name = $"The time spand between IPR and OPR should not exceed {TimeSpanRange.TotalHours} hours";
            QCTargetType = Types.QC_Target_Type.SingleSampleRow;
            QcConditionType = Types.QC_Condition_Type.TimeSpanRange;
            QcCheckpointTypes = [Types.QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow];
            // Limits this check to OPR rows, checked once a sample row has finished and been
            // calculated.
            QCTargetSampleTypes = [Types.SampleTypeOf26002700.OPR];
            Actions = new BaseQcActions([new BaseQcAction(Types.QC_Action_Type.Default, Name ?? "")]);
        }
    }

    public class QcConditionsOfOprOfEpa2457 : BaseQcConditions
    {
        public QcConditionsOfOprOfEpa2457()
        {
            AddCondition(new QcConditionOfOprOfEpa2457_01_RecoveryRange(), true);
            AddCondition(new QcConditionOfOprOfEpa2457_02_IprOprTimeSpan(), true);
        }
    }

    public class QcConditionsOfPreparedBlankOfEpa2457 : BaseQcConditions
    {
    }

    public class QcConditionsOfRegularSamplerOfEpa2457 : BaseQcConditions
    {
    }

    public class QcConditionOfStandardOfEpa2457_01_5NonZeroStandardPointsForStart : QcConditionOfStandardOfEpa1631_01_5NonZeroStandardPointsForStart
    {
    }

    public class QcConditionOfStandardOfEpa2457_02_5NonZeroStandardPointsForCalculate : QcConditionOfStandardOfEpa1631_02_5NonZeroStandardPointsForCalculate
    {
    }

    public class QcConditionOfStandardOfEpa2457_03_RecoveryRange : QcConditionOfStandardOfEpa1631_03_RecoveryRange
    {
    }

    public class QcConditionOfStandardOfEpa2457_04_RSD : QcConditionOfStandardOfEpa1631_04_RSD
    {
    }

    public class QcConditionsOfStandardOfEpa2457 : BaseQcConditions
    {
        public QcConditionsOfStandardOfEpa2457()
        {
            // The conditions are added in the order 01, 03, 04, 02, so the calculation-stage
            // point-count check sits after the recovery and RSD checks in the collection.
            AddCondition(new QcConditionOfStandardOfEpa2457_01_5NonZeroStandardPointsForStart(), true);
            AddCondition(new QcConditionOfStandardOfEpa2457_03_RecoveryRange(), true);
            AddCondition(new QcConditionOfStandardOfEpa2457_04_RSD(), true);
            AddCondition(new QcConditionOfStandardOfEpa2457_02_5NonZeroStandardPointsForCalculate(), true);
        }
    }
}
