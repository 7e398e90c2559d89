/*
 * Judges one worksheet item's calculated QC values against QC settings and records a pass flag for
 * each of ten checks. Create runs the checks in a fixed order. A check whose IsChecking setting is
 * off is stored as passed. Each failed check adds one action, built with that check's sample name,
 * message and action type, and Create wraps them all into QCActions at the end. IsPassedQCCheck
 * combines every flag into one verdict. Clone gives a copy whose QCActions can be changed without
 * touching the original.
 */
using System;
using System.Collections.Generic;

namespace WelmeTia.Devices.EvteRia
{
    /// <summary>
    /// Clone returns object through ICloneable, so callers must cast the result back to this type.
    /// </summary>
    public class OldQC_CheckedResults : ICloneable
    {
        /// <summary>
        /// Being private, this constructor leaves Create and Clone as the only ways to get an
        /// instance, so every flag is set from the checks.
        /// </summary>
        private OldQC_CheckedResults()
        {

        }

        public bool IsPassedQCCheck
        {
            get
            {
                // True only when all ten flags are true. A check disabled in settings was stored
                // as true, so it can never make this false.
                return this.IsPassedBlankSDCheck
                    && this.IsPassedBlankReadingCheck
                    && this.IsPassedPeakAreaCheck
                    && this.IsPassedPeakAreaOfTheHighestStandardCheck
                    && this.IsPassedRecoveryCheck
                    && this.IsPassedRSDCheck
                    && this.IsPassedRPDCheck
                    && this.IsPassedR2Check
                    && this.IsPassedNumberOfSamplesBetweenTwoMatrixSpikesCheck
                    && this.IsPassedRecoveryForTheLowestStandardCheck;
            }
        }

        /// <summary>
        /// Create does not set this, so it stays 0 unless assigned after creation.
        /// </summary>
        public int QC_CheckedResultsId { get; set; }
        /// <summary>
        /// Holds the actions that Create built from failed checks; Clone replaces it with its own
        /// copy.
        /// </summary>
        public OldQC_Actions QCActions { get; set; }

        /// <summary>
        /// A flag indicating if SD of analytical blanks is passed the thresholds.
        /// </summary>
        public bool IsPassedBlankSDCheck { get; set; }

        /// <summary>
        /// A flag indicating if Reading/Height of analytical blanks is passed the thresholds.
        /// </summary>
        public bool IsPassedBlankReadingCheck { get; set; }

        /// <summary>
        /// A flag indicating if Peak Area is passed the thresholds.
        /// </summary>
        public bool IsPassedPeakAreaCheck { get; set; }

        /// <summary>
        /// A flag indicating if Recovery of the lowest standard is within the thresholds.
        /// </summary>
        public bool IsPassedRecoveryForTheLowestStandardCheck { get; set; }

        /// <summary>
        /// A flag indicating if Recovery is within the thresholds. 
        /// </summary>
        public bool IsPassedRecoveryCheck { get; set; }

        /// <summary>
        /// A flag indicating if RSD is passed the threshold.
        /// </summary>
        public bool IsPassedRSDCheck { get; set; }

        /// <summary>
        /// A flag indicating if RPD is passed the threshold.
        /// </summary>
        public bool IsPassedRPDCheck { get; set; }

        /// <summary>
        /// A flag indicating if R2 is within the thresholds.
        /// </summary>
        public bool IsPassedR2Check { get; set; }

        /// <summary>
        /// A flag indicating if number of samples between two matrix spikes is within the thresholds.
        /// </summary>
        public bool IsPassedNumberOfSamplesBetweenTwoMatrixSpikesCheck { get; set; }

        /// <summary>
        /// A flag indicating if Peak Area does not exceed the peak area of the highest standard.
        /// </summary>
        public bool IsPassedPeakAreaOfTheHighestStandardCheck { get; set; }

        public object Clone()
        {
            // MemberwiseClone copies the flags and the id by value but would share the QCActions
            // reference, so the next line swaps in a cloned instance.
            OldQC_CheckedResults clone = (OldQC_CheckedResults)this.MemberwiseClone();
            clone.QCActions = this.QCActions != null ? (OldQC_Actions)this.QCActions.Clone() : null;
            return clone;
        }

        /// <summary>
        /// Takes the item being judged, the values calculated for it, and the settings that enable
        /// each check and give its threshold and action type.
        /// </summary>
        public static OldQC_CheckedResults Create(Worksheet.SyrelorWorksheetItem wsItem, OldQC_CalculatedValues qC_CalculatedValues, OldQC_Settings qC_Settings)
        {
            // Returns null instead of throwing when any input is missing, so callers must check
            // the result.
            if (wsItem == null || qC_CalculatedValues == null || qC_Settings == null) return null;

            // Gets one entry per failed check, in the order the checks run. Passed or disabled
            // checks add nothing.
            List<OldQC_Actions.QC_Action> qcActionsList = new List<OldQC_Actions.QC_Action>();

            OldQC_CheckedResults qc_CheckedResults = new OldQC_CheckedResults()
            {
                IsPassedBlankSDCheck = !qC_Settings.BlankSD_IsChecking || qC_CalculatedValues.BlankSD <= qC_Settings.BlankSDThreshold
            };
            // Each check follows the same pattern: set the flag, then add an action only if the
            // flag is false.
            if (!qc_CheckedResults.IsPassedBlankSDCheck)
            {
                qcActionsList.Add(OldQC_Actions.QC_Action.Create(wsItem.SampleName, $"Sample: '{wsItem.SampleName}' - Standard Deviation of System Blanks {qC_CalculatedValues.BlankSD} is above the threshold: {qC_Settings.BlankSDThreshold}", qC_Settings.BlankSD_TakeActionType));
            }

            // The limit is inclusive: a reading of 0.5 against a threshold of 0.5 passes. The
            // threshold is fetched again for the message, so the text shows the same limit only if
            // the getter returns the same value.
            qc_CheckedResults.IsPassedBlankReadingCheck = !qC_Settings.BlankReading_IsChecking || qC_CalculatedValues.BlankReading <= qC_Settings.GetCorrectBlankReadingThreshold();
            if (!qc_CheckedResults.IsPassedBlankReadingCheck)
            {
                qcActionsList.Add(OldQC_Actions.QC_Action.Create(wsItem.SampleName, $"Sample: '{wsItem.SampleName}' - Reading of System Blank {qC_CalculatedValues.BlankReading} is above the threshold: {qC_Settings.GetCorrectBlankReadingThreshold()}", qC_Settings.BlankReading_TakeActionType));
            }

            // Unlike the other limits, this comparison is strict: an area of 1000 against a
            // threshold of 1000 fails and adds an action.
            qc_CheckedResults.IsPassedPeakAreaCheck = !qC_Settings.PeakArea_IsChecking || qC_CalculatedValues.PeakArea < qC_Settings.PeakAreaThreshold;
            if (!qc_CheckedResults.IsPassedPeakAreaCheck)
            {
                qcActionsList.Add(OldQC_Actions.QC_Action.Create(wsItem.SampleName, $"Sample: '{wsItem.SampleName}' - Peak Area {qC_CalculatedValues.PeakArea} is above the threshold: {qC_Settings.PeakAreaThreshold}", qC_Settings.PeakArea_TakeActionType));
            }

            // Passes when recovery lies in the inclusive range X_LowRange to Y_HighRange, for
            // example 0.95 within 0.8 to 1.2. With checking on and a null threshold, the flag is
            // false.
            qc_CheckedResults.IsPassedRecoveryForTheLowestStandardCheck = !qC_Settings.TheLowestStandardRecovery_IsChecking || (
                qC_Settings.TheLowestStandardRecoveryThreshold != null &&
                qC_CalculatedValues.RecoveryForTheLowestStandard <= qC_Settings.TheLowestStandardRecoveryThreshold.Y_HighRange &&
                qC_CalculatedValues.RecoveryForTheLowestStandard >= qC_Settings.TheLowestStandardRecoveryThreshold.X_LowRange
                );
            // The null test means a failure caused by a missing threshold clears the flag but adds
            // no action. IsPassedQCCheck is then false with no matching action.
            if (!qc_CheckedResults.IsPassedRecoveryForTheLowestStandardCheck && qC_Settings.TheLowestStandardRecoveryThreshold != null)
            {
                // The P format multiplies by 100 and adds a percent sign, so a recovery of 0.95
                // shows as about 95 % (the exact text depends on culture).
                qcActionsList.Add(
                    OldQC_Actions.QC_Action.Create(
                        wsItem.SampleName,
                        $"Sample: '{wsItem.SampleName}' - Recovery of the lowest standard {qC_CalculatedValues.RecoveryForTheLowestStandard:P} is out of the threshold: " +
                        $"({qC_Settings.TheLowestStandardRecoveryThreshold.X_LowRange:P}, {qC_Settings.TheLowestStandardRecoveryThreshold.Y_HighRange:P})",
                        qC_Settings.TheLowestStandardRecovery_TakeActionType)
                );
            }

            // Same inclusive range rule as the lowest-standard check, but the range comes from
            // GetCorrectRecoveryThreshold, which is called again for each bound and for the
            // message.
            qc_CheckedResults.IsPassedRecoveryCheck = !qC_Settings.Recovery_IsChecking || (
                qC_Settings.GetCorrectRecoveryThreshold() != null &&
                qC_CalculatedValues.Recovery <= qC_Settings.GetCorrectRecoveryThreshold().Y_HighRange &&
                qC_CalculatedValues.Recovery >= qC_Settings.GetCorrectRecoveryThreshold().X_LowRange
                );
            if (!qc_CheckedResults.IsPassedRecoveryCheck && qC_Settings.GetCorrectRecoveryThreshold() != null)
            {
                qcActionsList.Add(
                    OldQC_Actions.QC_Action.Create(
                        wsItem.SampleName,
                        $"Sample: '{wsItem.SampleName}' - Recovery {qC_CalculatedValues.Recovery:P} is out of the threshold: " +
                        $"({qC_Settings.GetCorrectRecoveryThreshold().X_LowRange:P}, {qC_Settings.GetCorrectRecoveryThreshold().Y_HighRange:P})",
                        qC_Settings.Recovery_TakeActionType)
                );
            }

            // Inclusive limit. Because the message uses the P format, an RSD of 0.05 prints as 5
            // %.
            qc_CheckedResults.IsPassedRSDCheck = !qC_Settings.RSD_IsChecking || qC_CalculatedValues.RSD <= qC_Settings.RSDThreshold;
            if (!qc_CheckedResults.IsPassedRSDCheck)
            {
                qcActionsList.Add(OldQC_Actions.QC_Action.Create(wsItem.SampleName, $"Sample: '{wsItem.SampleName}' - Relative Standard Deviation (RSD) {qC_CalculatedValues.RSD:P} is above the threshold: {qC_Settings.RSDThreshold:P}", qC_Settings.RSD_TakeActionType));
            }

            // Inclusive limit taken from GetCorrectRPDThreshold. That getter is called again for
            // the message.
            qc_CheckedResults.IsPassedRPDCheck = !qC_Settings.RPD_IsChecking || qC_CalculatedValues.RPD <= qC_Settings.GetCorrectRPDThreshold();
            if (!qc_CheckedResults.IsPassedRPDCheck)
            {
                qcActionsList.Add(
                    OldQC_Actions.QC_Action.Create(
                        wsItem.SampleName, 
                        $"Sample: '{wsItem.SampleName}' - Relative Percent Difference (RPD) {qC_CalculatedValues.RPD:P} is above the threshold: {qC_Settings.GetCorrectRPDThreshold():P}",
                        qC_Settings.RPD_TakeActionType)
                    );
            }

            // R2 must lie between R2Threshold and 1, both inclusive. With a threshold of 0.995, an
            // R2 of 0.998 passes, while 0.99 fails, and so does any value above 1.
            qc_CheckedResults.IsPassedR2Check = !qC_Settings.R2_IsChecking || (qC_CalculatedValues.R2 >= qC_Settings.R2Threshold && qC_CalculatedValues.R2 <= 1);
            if (!qc_CheckedResults.IsPassedR2Check)
            {
                qcActionsList.Add(
                    OldQC_Actions.QC_Action.Create(
                        wsItem.SampleName,
                        $"Sample: '{wsItem.SampleName}' - R2 {qC_CalculatedValues.R2} is out of the threshold: " +
                        $"({qC_Settings.R2Threshold}, 1.0)",
                        qC_Settings.R2_TakeActionType)
                );
            }

            // With a threshold of 10, counts from 0 to 10 pass and 11 fails. A negative count also
            // fails, even though the message then says "above".
            qc_CheckedResults.IsPassedNumberOfSamplesBetweenTwoMatrixSpikesCheck = !qC_Settings.NumberOfSamplesBetweenTwoMatrixSpikes_IsChecking ||
                (
                    qC_CalculatedValues.NumberOfSamplesBetweenTwoMatrixSpikes >= 0 &&
                    qC_CalculatedValues.NumberOfSamplesBetweenTwoMatrixSpikes <= qC_Settings.NumberOfSamplesBetweenTwoMatrixSpikesThreshold
                );
            if (!qc_CheckedResults.IsPassedNumberOfSamplesBetweenTwoMatrixSpikesCheck)
            {
                qcActionsList.Add(
                    OldQC_Actions.QC_Action.Create(
                        wsItem.SampleName,
                        $"Sample: '{wsItem.SampleName}' - Sample number between two matrix spikes: [{qC_CalculatedValues.NumberOfSamplesBetweenTwoMatrixSpikes}] is above the threshold: " +
                        $"[{qC_Settings.NumberOfSamplesBetweenTwoMatrixSpikesThreshold}]",
                        qC_Settings.NumberOfSamplesBetweenTwoMatrixSpikes_TakeActionType)
                );
            }

            // Compares against the highest standard's calculated peak area rather than a setting.
            // An equal area passes.
            qc_CheckedResults.IsPassedPeakAreaOfTheHighestStandardCheck = !qC_Settings.IfSampleIsHigherThanHighestStandard_IsChecking ||
                qC_CalculatedValues.PeakArea <= qC_CalculatedValues.PeakAreaOfTheHighestStandard;
            if (!qc_CheckedResults.IsPassedPeakAreaOfTheHighestStandardCheck)
            {
                qcActionsList.Add(
                    OldQC_Actions.QC_Action.Create(
                        wsItem.SampleName,
                        $"Sample: '{wsItem.SampleName}' - Peak Area {qC_CalculatedValues.PeakArea} is above the peak area of the highest standard: " +
                        $"({qC_CalculatedValues.PeakAreaOfTheHighestStandard})",
                        qC_Settings.IfSampleIsHigherThanHighestStandard_TakeActionType)
                );
            }

            // Wraps the list even when it is empty, so a fully passed item still gets an actions
            // object from OldQC_Actions.Create.
            qc_CheckedResults.QCActions = OldQC_Actions.Create(qcActionsList);

            return qc_CheckedResults;
        }

        /// <summary>
        /// Always returns an empty string, so printing or string-converting an instance shows
        /// nothing.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }
    }
}
