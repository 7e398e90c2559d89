/*
 * Converts labeled standard values into working units and builds calibration results from standard
 * peak areas. It then turns sample peak areas into raw, gross and final results, and compares
 * finished results into QC recoveries and RPDs, for aqueous and for gaseous methods. Each entry
 * point branches on MethodType through Types.IsAqueousMethod or Types.IsGaseousMethod. Aqueous
 * labeled concentrations are multiplied by 0.001 before any calibration factor, fit or recovery
 * uses them, while gaseous ones are used as given. A CalibrationResult from CalcCalibrationResult
 * supplies the mean system blank, mean calibration factor and slope that the raw-result and
 * recovery methods read, so calibration comes first. NaN marks a recovery or RPD that cannot be
 * computed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeTia.Data.DataProcess;
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Utilities;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia
{
    public static class Calculations
    {
        /// <summary>
        /// Offset added to a Celsius value to get Kelvins, so 20 °C becomes 293.15 K.
        /// </summary>
        public const double CelsiusZeroToKelvins = 273.15;
        /// <summary>
        /// The three Dumarey constants are used only by VolumeToCorrectedMass_Gaseous, in the
        /// exponent and numerator of its vapor-mass expression.
        /// </summary>
        public const double GasToMassConstant1_For_Dumarey = 3.21652261e+06;
        public const double GasToMassConstant2_For_Dumarey = -8.134459741;
        public const double GasToMassConstant3_For_Dumarey = 3240.871534;

        //To convert units.For example when using µg / L instead of ng / L.
        public static double Coefficient_LabeledUnit_To_FinalUnit_Aqueous => 0.001;
        //All variables must be in ng/m^3
        public static double Coefficient_LabeledUnit_To_FinalUnit_Gaseous => 1000;

        /// <summary>
        /// Factor of 1000 between the two area units, so 1 V of area corresponds to 1000 mV.
        /// </summary>
        public static double AreaUnit_V_to_MV_ConvertingCoef =>  1000;

        /// <summary>
        /// Aqueous sample volumes in mL used when none is given: 25 for 2600 methods and 30 for
        /// every other method type.
        /// </summary>
        public static double Default_SampleVolumeInMLFor_Aqueous_2600Sample => 25;
        public static double Default_SampleVolumeInMLFor_Aqueous_2700Sample => 30;
        /// <summary>
        /// Types.Is2600Method alone picks the value, so any method type it rejects, gaseous
        /// included, gets 30 mL.
        /// </summary>
        public static double DefaultSampleVolumeInMLFor_Aqueous(MethodType methodType) => Types.Is2600Method(methodType) ? Default_SampleVolumeInMLFor_Aqueous_2600Sample : Default_SampleVolumeInMLFor_Aqueous_2700Sample;
        public static double DefaultSourceTemperature => 20;
        public static double DefaultSyringeTemperature => 20;

        /// <summary>
        /// NaN is the "not computed" marker for recovery and for the RPD, RSD and IPR/OPR defaults
        /// that alias it. Any later arithmetic on it stays NaN, and every comparison with it is
        /// false.
        /// </summary>
        public static double Default_Recovery => double.NaN;
        public static double Default_RPD => Default_Recovery;
        public static double Default_RSD => Default_Recovery;
        public static double Default_IPR_OPR_Recovery => Default_Recovery;

        #region Unit convertions

        /// <summary>
        /// Plain offset conversion with no range check; for example -10 °C gives 263.15 K.
        /// </summary>
        public static double CelsiusToKelvins(double degreeCelsius)
        {
            return degreeCelsius + CelsiusZeroToKelvins;
        }

        /// <summary>
        /// Returns true only when a branch matched both the method and the unit family and
        /// Types.TryGetConvertingCoefficient found a coefficient. In every other case the out value
        /// is left equal to rawLabeledValue and false is returned. Only the aqueous parameters are
        /// read for aqueous methods and only the gaseous ones for gaseous methods.
        /// </summary>
        public static bool ConvertedLabeledValue(double rawLabeledValue, out double convertedLabeledValue, SampleUnitForCalibrationAndQC sourceSampleUnit, MethodType methodType, 
            double sampleAnalysisVolume_Aqueous,
            double sampleAliquotInMl_Aqueous, double sampleMassInGram_Aqueous, double digestVolumeInMl_Aqueous,
            double sourceTemp_Gaseous, double syringeTemp_Gaseous, double sampleVolumeInLiter_Gaseous, Hg_Vapor_Equation_Type hgVaporEquationType
            )
        {
            var converted = false;
            // The raw value is copied first so callers always get a usable out value, even when
            // conversion fails.
            convertedLabeledValue = rawLabeledValue;

            // An aqueous method with a non-aqueous unit falls through every inner test and returns
            // false without trying the gaseous branch.
            if (Types.IsAqueousMethod(methodType))
            {
                if (Types.IsAqueousUnit(sourceSampleUnit))
                {
                    if(Types.IsWeightUnit(sourceSampleUnit))//To nanogram
                    {
                        if (Types.TryGetConvertingCoefficient(sourceSampleUnit, out var convertingCoef))
                        {
                            // The weight is turned into nanograms, then spread over the analysis
                            // volume; for example 5 ng in 25 mL gives 5 × (1000 / 25) = 200 ng/L.
                            convertedLabeledValue = MassToConcentration_Aqueous(rawLabeledValue * convertingCoef, sampleAnalysisVolume_Aqueous);
                            converted = true;
                        }
                    }
                    else if (Types.IsLiquidConcentrationUnit(sourceSampleUnit))//To ng/L
                    {
                        if (Types.TryGetConvertingCoefficient(sourceSampleUnit, out var convertingCoef))
                        {
                            // Liquid concentrations need only the coefficient, since they are
                            // already per volume.
                            convertedLabeledValue = rawLabeledValue * convertingCoef;
                            converted = true;
                        }
                    }
                    else if (Types.IsSolidConcentrationUnit(sourceSampleUnit))//To ng/L
                    {
                        if (Types.TryGetConvertingCoefficient(sourceSampleUnit, out var convertingCoef))
                        {
                            // The solid value × coefficient × sample mass gives the mass in the
                            // digest, dividing by the digest volume in liters gives a
                            // concentration, and multiplying by the analysis volume in liters
                            // gives the mass analysed. With coefficient 1, 2 per g, 0.5 g, 50 mL
                            // digest and 25 mL analysed: 1 / 0.05 = 20, then × 0.025 = 0.5 ng,
                            // then 0.5 × 40 = 20 ng/L.
                            var massInNanogram = rawLabeledValue * convertingCoef * sampleMassInGram_Aqueous / (digestVolumeInMl_Aqueous * 0.001) * (sampleAnalysisVolume_Aqueous * 0.001);
                            convertedLabeledValue = MassToConcentration_Aqueous(massInNanogram, sampleAnalysisVolume_Aqueous);
                            converted = true;
                        }
                    }
                }
                return converted;
            }

            // Gaseous results are corrected masses divided by the sample volume in liters, so they
            // are per-liter values; a zero sample volume gives infinity or NaN under double
            // arithmetic.
            if(Types.IsGaseousMethod(methodType))
            {
                if (Types.IsVolumeUnit(sourceSampleUnit))
                {
                    if (Types.TryGetConvertingCoefficient(sourceSampleUnit, out var convertingCoef))
                    {
                        // The volume is first scaled by the coefficient, then turned into a
                        // temperature-corrected mass by the Dumarey expression.
                        convertedLabeledValue = VolumeToCorrectedMass_Gaseous(rawLabeledValue * convertingCoef, sourceTemp_Gaseous, syringeTemp_Gaseous, hgVaporEquationType) / sampleVolumeInLiter_Gaseous;
                        converted = true;
                    }
                }
                else if(Types.IsWeightUnit(sourceSampleUnit))
                {
                    if (Types.TryGetConvertingCoefficient(sourceSampleUnit, out var convertingCoef))
                    {
                        // A weight needs only the temperature ratio correction, not the vapor-mass
                        // expression.
                        convertedLabeledValue = MassToCorrectedMass_Gaseous(rawLabeledValue * convertingCoef, sourceTemp_Gaseous, syringeTemp_Gaseous) / sampleVolumeInLiter_Gaseous;
                        converted = true;
                    }
                }
                return converted;
            }

            // Reached for a method type that is neither aqueous nor gaseous; the value stays raw
            // and false is returned.
            return converted;
        }

        /// <summary>
        /// Nanograms to ng/L: 5 ng in 25 mL gives 5 × 40 = 200 ng/L. A zero volume gives infinity
        /// under double arithmetic.
        /// </summary>
        public static double MassToConcentration_Aqueous(double massInNanogram, double sampleVolumeInML)
        {
            return massInNanogram * (1000 / sampleVolumeInML);
        }
        /// <summary>
        /// Inverse of MassToConcentration_Aqueous: 200 ng/L in 25 mL gives 200 × 25 / 1000 = 5 ng.
        /// </summary>
        public static double ConcentrationToMass_Aqueous(double concentrationInNanogramPerLiter, double sampleVolumeInML)
        {
            return concentrationInNanogramPerLiter * sampleVolumeInML / 1000;
        }

        /// <summary>
        /// Computes Constant1 / (T × 10^(Constant2 + Constant3 / T)) with T the source temperature
        /// in Kelvins, multiplies it by the volume in µL / 1000, then scales the mass by the
        /// source/syringe Kelvin ratio. When both temperatures are equal that last factor is 1.
        /// </summary>
        public static double VolumeToCorrectedMass_Gaseous(double volumeInMicroliter, double sourceTempInCelsius, double syringeTempInCelsius, Hg_Vapor_Equation_Type hgVaporEquationType)
        {
            //: NewMass = (Constant1_For_Dumarey / (T * (Power(10, (Constant2_For_Dumarey + (Constant3_For_Dumarey / T))))) * Vol / 1000) * (T / T0500)

            var T = CelsiusToKelvins(sourceTempInCelsius);
            // T0500 is the syringe temperature in Kelvins and is used only as the denominator of
            // the final ratio.
            var T0500 = CelsiusToKelvins(syringeTempInCelsius);
            var massInNanogram = (GasToMassConstant1_For_Dumarey / (T * Math.Pow(10, (GasToMassConstant2_For_Dumarey + (GasToMassConstant3_For_Dumarey / T)))) * volumeInMicroliter / 1000) * (T / T0500);

            return massInNanogram;
        }
        /// <summary>
        /// Scales a mass by source Kelvins over syringe Kelvins; 10 ng with a 30 °C source and a 20
        /// °C syringe gives 10 × 303.15 / 293.15 ≈ 10.34 ng.
        /// </summary>
        public static double MassToCorrectedMass_Gaseous(double massInNanogram, double sourceTempInCelsius, double syringeTempInCelsius)
        {
            return massInNanogram * CelsiusToKelvins(sourceTempInCelsius) / CelsiusToKelvins(syringeTempInCelsius);
        }
        #endregion

        #region Calibration: Final

        /// <summary>
        /// Fills a CalibrationResult only when there is at least one standard and the least-squares
        /// fit succeeds. Otherwise the object from CalibrationResult.Create is returned without
        /// SetCalibrationResult being called, so callers get whatever Create sets up.
        /// </summary>
        public static CalibrationResult CalcCalibrationResult(this DataPoints inputOfStandards, bool addingZeroZeroPoint, double calBlankAverage, double sdOfSystemBlanks, MethodType methodType)
        {
            var cr = CalibrationResult.Create(methodType);
            double calFactorAvg = 0;
            double calibrationSlope = 0;
            double yIntercept = 0;
            double calBlankArea = 0;
            double sdOfCalBlank = 0;
            double rsd = 0;
            double r2 = 0;
            double stdDevOfCalFactor = 0;
            double RSDValue = 0;
            bool isValid = true;
            calBlankArea = calBlankAverage;
            sdOfCalBlank = sdOfSystemBlanks;
            // The blank RSD is the blank SD over the blank mean; a zero blank mean gives infinity,
            // or NaN when the SD is also zero.
            rsd = sdOfSystemBlanks / calBlankAverage;
            if (inputOfStandards != null && inputOfStandards.Count > 0)
            {
                // One calibration factor per standard, each with the blank mean subtracted and,
                // for aqueous methods, its labeled X scaled by 0.001.
                var calFactors = inputOfStandards.CalcStandard_CalibrationFactor(calBlankAverage, methodType);
                stdDevOfCalFactor = MathTools.StandardDeviation(calFactors);
                // The Count > 0 check above keeps this list non-empty, so Enumerable.Average does
                // not throw here.
                calFactorAvg = calFactors.Average();
                // The factor RSD is the factor SD divided by the factor mean; for factors 0.04 and
                // 0.06 the mean is 0.05.
                RSDValue = stdDevOfCalFactor / calFactorAvg;

                if (inputOfStandards.LinearLeastSquares(methodType, addingZeroZeroPoint, out var fitYIntercept, out var fitSlope))
                {
                    // The fit's y-intercept and slope are passed on to SetCalibrationResult.
                    yIntercept = fitYIntercept;
                    calibrationSlope = fitSlope;
                }
                else
                {
                    // A failed fit marks the whole result invalid, so none of the factor
                    // statistics computed above are stored.
                    isValid = false;
                }
                // R² is taken on the labeled values; scaling X does not change it.
                r2 = inputOfStandards.CalcStandard_R2_Aqueous();
            }
            else
            {
                // A null or empty standards set is invalid before any statistic is taken.
                isValid = false;
            }
            if (isValid)
            {
                cr.SetCalibrationResult(calFactorAvg, calibrationSlope, yIntercept,
                           calBlankArea, sdOfCalBlank, rsd, r2,
                           stdDevOfCalFactor, RSDValue, isValid);
            }
            return cr;
        }

        /// <summary>
        /// Takes the blank mean and SD from the raw blank peaks, then runs the main overload.
        /// </summary>
        public static CalibrationResult CalcCalibrationResult(this DataPoints inputOfStandards, bool addingZeroZeroPoint, List<double> calBlankPeaks, MethodType methodType)
        {
            return inputOfStandards.CalcCalibrationResult(addingZeroZeroPoint, MathTools.CalcMeanValue(calBlankPeaks), MathTools.StandardDeviation(calBlankPeaks), methodType);
        }

        #region Calculations

        /// <summary>
        /// (area − blank mean) / labeled concentration; (1.3 − 0.3) / 20 gives 0.05. A zero
        /// concentration gives infinity or NaN.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static double CalibrationFactor(double standardPeakArea, double calBlankAverage, double standardLabeledConcentration)
        {
            return (standardPeakArea - calBlankAverage) / standardLabeledConcentration;
        }

        /// <summary>
        /// Enumerable.Average throws InvalidOperationException on an empty list, so at least one
        /// blank area is needed.
        /// </summary>
        public static double CalibrationFactor(double standardPeakArea, IList<double> calBlankAreas, double standardLabeledConcentration)
        {
            return CalibrationFactor(standardPeakArea, calBlankAreas.Average(), standardLabeledConcentration);
        }

        /// <summary>
        /// Using linear least squares method (regression) to calculate line fit to a set of data points
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool LinearLeastSquares(this DataPoints inputOfStandards, MethodType methodType, bool addZeroZeroPoint, out double yIntercept, out double slope)
        {
            // Aqueous X values are scaled by 0.001 before fitting, which puts the slope in the
            // same units as CalcStandard_CalibrationFactor.
            var coef = Types.IsAqueousMethod(methodType) ? Coefficient_LabeledUnit_To_FinalUnit_Aqueous : 1;
            // Scales a copy, so the caller's DataPoints keep their labeled values.
            inputOfStandards = (DataPoints)inputOfStandards.Clone();
            // Every point in the copy is scaled before the fit, so the zero-zero point option is
            // applied to the scaled data.
            foreach (var item in inputOfStandards.Points)
            {
                item.X_LabeledConcentration *= coef;
            }

            // The fit itself is done by the DataPoints overload that takes the zero-zero flag and
            // reports success through its bool result.
            return inputOfStandards.LinearLeastSquares(addZeroZeroPoint, out yIntercept, out slope);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static double CalcR2(this DataPoints inputOfStandards)
        {
            // Delegates to MathTools.CalcR2 on the points unchanged, so no aqueous scaling is
            // applied.
            return MathTools.CalcR2(inputOfStandards);
        }


        #endregion
        #endregion

        #region Sample: Final
        /// <summary>
        /// Raw result = (<paramref name="samplePeakArea"/> - <paramref name="calibrationResult"/>.MeanSystemBlankPeaks) / (<paramref name="calibrationResult"/>.MeanCalibrationFactor or <paramref name="calibrationResult"/>.CalibrationSlope)
        /// </summary>
        public static double CalcRawResult_Aqueous(double samplePeakArea, CalibrationType calibrationType, CalibrationResult calibrationResult, bool subtractMeanSystemBlank = true)
        {
            // Leaving the blank in place is for callers whose areas already have it removed.
            var peakArea = subtractMeanSystemBlank ? samplePeakArea - calibrationResult.MeanSystemBlankPeaks : samplePeakArea;
            double rawResult;
            // Only the through-origin fit type uses the slope; every other calibration type uses
            // the mean calibration factor.
            if (calibrationType == CalibrationType.LinearLeastSquare_Without_YIntercept)
            {
                rawResult = peakArea / calibrationResult.CalibrationSlope;
            }
            else
            {
                rawResult = peakArea / calibrationResult.MeanCalibrationFactor;
            }
            // Negative results are clamped to 0, and so is NaN, since NaN > 0 is false. For
            // example a peak of 1.5 with blank 0.3 and factor 0.04 gives 1.2 / 0.04 = 30.
            return rawResult > 0 ? rawResult : 0;
        }

        /// <summary>
        /// Gross Result (ng/mL) = Raw Result (ng/mL) * Ending Extract Volume (mL) / Aliquot (mL) * External Dilution Factor
        /// <para>EPA 1631E∧BA [GROSS] = 1631E-CalibrationResult[RAW]∧BD * EndingExtractVolume∧BA / Aliquot∧BA * EDF∧BA</para>
        /// For EPA1631E, <paramref name="analysis_volume"/> is ending extract volume.
        /// </summary>
        public static double CalcGrossResult_Aqueous(double rawResult, double aliquot, double analysis_volume, double external_dilution_factor, MethodType ePA_MethodType)
        {
            // Raw × analysis volume / aliquot × dilution; 30 × 30 / 25 × 1 gives 36.
            // ePA_MethodType is not read here.
            var grossResult = rawResult * analysis_volume / aliquot * external_dilution_factor;

            // Same clamp as the raw result: negative or NaN becomes 0.
            return grossResult > 0 ? grossResult : 0;
        }

        /// <summary>
        /// Final Result (ng/mL) = Gross Result (ng/mL) / (1 - #Bromide/#Chloride ratio/(1+#Bromide/#Chloride ratio)) - Mean concentration of the prepared blanks (ng/mL) 
        /// <para>EPA 1631E∧BA [FINAL] = EPA 1631E∧BA [GROSS] / (1 - #SampleBrom∧BD/SampleChloride/(1+#SampleBrom∧BD/SampleChloride) - FinalResult∧BD of calibration blank)</para>
        /// </summary>
        public static double CalcFinalResult_Aqueous(double grossResult, double brCl, bool usingPreparedBlanks, double meanFinalResultsOfPreparedBlanks)
        {
            // Dividing by 1 − b / (1 + b) equals multiplying by 1 + b. With b = 0.25, 36 / 0.8 =
            // 45, and 45 minus a prepared-blank mean of 5 gives 40. The blank mean is subtracted
            // only when usingPreparedBlanks is true.
            var finalResult = grossResult / (1 - brCl / (1 + brCl)) - (usingPreparedBlanks ? meanFinalResultsOfPreparedBlanks : 0);

            // The subtraction can push the result below zero, so the clamp is applied after it.
            return finalResult > 0 ? finalResult : 0;
        }

        #region Solid Sample Analysis: Final (Used for soild sampes, currently not supported)

        /// <summary>
        /// unit: ng/digest
        /// </summary>
        public static double CalcSolidConcentrationPerDigest_Aqueous(double finalResult_ng_per_ml, double digestVolume_ml)
        {
            // ng/mL × mL gives nanograms per digest; 0.04 ng/mL in a 50 mL digest gives 2 ng.
            return finalResult_ng_per_ml * digestVolume_ml;
        }

        /// <summary>
        /// PerMassConcentration = RawResult∧BD * Digest Volume = · 1500 L Digest · 1 mL Digest /125 L Dry∧BB · 30 mL End∧BA /10µL End∧BA · 20 g /L Digest = RawResult∧BD · 12 g Dry.
        /// </summary>
        public static double CalcSolidConcentrationInMass_Aqueous(double finalResult_ng_per_ml, double digestVolume_ml, double sampleMass_g)
        {
            // Per-digest mass divided by the sample mass; 2 ng from 0.5 g gives 4 ng/g.
            return CalcSolidConcentrationPerDigest_Aqueous(finalResult_ng_per_ml, digestVolume_ml) / sampleMass_g;
        }

        /// <summary>
        /// Overload for callers that already hold the per-digest value.
        /// </summary>
        public static double CalcSolidConcentrationInMass_Aqueous(double solidConcentrationPerDigest, double sampleMass_g)
        {
            return solidConcentrationPerDigest / sampleMass_g;
        }

        /// <summary>
        /// Fills both solid report figures from the same final result, so they always come from one
        /// input set.
        /// </summary>
        public static ReportResult_Aqueous CalcReportResults_Aqueous(double finalResult_ng_per_ml, double digestVolume_ml, double sampleMass_g)
        {
            return new ReportResult_Aqueous()
            {
                SolidConcentration_NanogramPerDigest = CalcSolidConcentrationPerDigest_Aqueous(finalResult_ng_per_ml, digestVolume_ml),
                SolidConcentration_NanogramPerGram = CalcSolidConcentrationInMass_Aqueous(finalResult_ng_per_ml, digestVolume_ml, sampleMass_g)
            };
        }
        #endregion

        /// <summary>
        /// Raw result = (<paramref name="peakArea"/> - <paramref name="calibrationResult"/>.MeanSystemBlankPeaks) / (<paramref name="calibrationResult"/>.MeanCalibrationFactor or <paramref name="calibrationResult"/>.CalibrationSlope)
        /// </summary>
        public static double CalcRawResult_Gaseous(double peakArea, CalibrationType calibrationType, CalibrationResult calibrationResult, bool subtractMeanSystemBlank = true)
        {
            // Same blank handling and fit-type choice as CalcRawResult_Aqueous, applied to the
            // nanograms on the trap.
            var peakAreaSample = subtractMeanSystemBlank ? peakArea - calibrationResult.MeanSystemBlankPeaks : peakArea;
            double rawResult;
            if (calibrationType == CalibrationType.LinearLeastSquare_Without_YIntercept)
            {
                rawResult = peakAreaSample / calibrationResult.CalibrationSlope;
            }
            else
            {
                rawResult = peakAreaSample / calibrationResult.MeanCalibrationFactor;
            }
            // Negative or NaN raw results become 0.
            return rawResult > 0 ? rawResult : 0;
        }

        /// <summary>
        /// Nanograms on the trap over liters × 1000, so 2 ng over 50 L gives 40. This result is not
        /// clamped, so subtracting the prepared-blank mean can leave it negative.
        /// </summary>
        public static double CalcGrossConcentration_Gaseous(double rawResult_ng_per_trap, double sampleVolume_liter, bool usingPreparedBlanks, double meanFinalResultsOfPreparedBlanks)
        {
            return usingPreparedBlanks ? Coefficient_LabeledUnit_To_FinalUnit_Gaseous * rawResult_ng_per_trap / sampleVolume_liter - meanFinalResultsOfPreparedBlanks :
                Coefficient_LabeledUnit_To_FinalUnit_Gaseous * rawResult_ng_per_trap / sampleVolume_liter;
        }
        #endregion

        #region Standard(CL) and LCS: Final

        /// <summary>
        /// IPR: Recovery = (PeakArea - MeanSamBlankPeakArea) / <paramref name="calibrationResult"/>.MeanCalibrationFactor or <paramref name="calibrationResult"/>.CalibrationSlope / <paramref name="standardLabeledConcentration_ng_per_liter"/>
        /// </summary>
        public static double CalcStandard_Recovery_Aqueous(double peakArea, CalibrationResult calibrationResult, double standardLabeledConcentration_ng_per_liter, CalibrationType calibrationType, MethodType methodType)
        {
            // Forwards to the shared IPR/OPR formula, which applies the aqueous 0.001 scaling to
            // the labeled concentration.
            return CalcIPR_OPR_Recovery(peakArea, standardLabeledConcentration_ng_per_liter, calibrationResult, calibrationType, methodType);
        }

        public static double CalcStandard_SD_Aqueous(this DataPoints inputOfStandards)
        {
            // SD of the standards' peak areas (Y values), not of their calibration factors.
            return MathTools.StandardDeviation(inputOfStandards.YValues);
        }

        public static double CalcStandard_SD_Aqueous(List<double> inputOfStandards)
        {
            return MathTools.StandardDeviation(inputOfStandards);
        }

        public static List<double> CalcStandard_CalibrationFactor(this DataPoints inputOfStandards, double meanCalibrationBlanks, MethodType methodType)
        {
            // Same aqueous 0.001 scaling as LinearLeastSquares, so factors and slope share units.
            var coef = Types.IsAqueousMethod(methodType) ? Coefficient_LabeledUnit_To_FinalUnit_Aqueous : 1;

            var calFactors = new List<double>();
            // The output list keeps the order of the standards, with one factor per point.
            for (int i = 0; i < inputOfStandards.Count; i++)
            {
                var calFactor = CalibrationFactor(inputOfStandards[i].Y_PeakArea, meanCalibrationBlanks, inputOfStandards[i].X_LabeledConcentration * coef);
                calFactors.Add(calFactor);
            }
            return calFactors;
        }

        /// <summary>
        /// SD of the per-standard factors that CalcStandard_CalibrationFactor builds.
        /// </summary>
        public static double CalcStandard_SD_CalibrationFactor(this DataPoints inputOfStandards, double meanCalibrationBlanks, MethodType methodType)
        {
            return MathTools.StandardDeviation(inputOfStandards.CalcStandard_CalibrationFactor(meanCalibrationBlanks, methodType));
        }
        public static double CalcStandard_SD_CalibrationFactor(double stdDevOfCalibrationFactors, double meanCalibrationBlanks)
        {
            // Divides the given SD by the second argument as passed.
            return stdDevOfCalibrationFactors / meanCalibrationBlanks;
        }

        /// <summary>
        /// RSD = StandardDeviation of CalibrationFactors / MeanCalibrationFactor
        /// </summary>
        public static double CalcStandard_RSD_Aqueous(this DataPoints inputOfStandards, CalibrationResult calibrationResult, MethodType methodType)
        {
            // The calibration result's MeanSystemBlankPeaks serves as the blank mean when the
            // factors are rebuilt.
            var sd_cf = inputOfStandards.CalcStandard_SD_CalibrationFactor(calibrationResult.MeanSystemBlankPeaks, methodType);
            return CalcStandard_RSD_Aqueous(sd_cf, calibrationResult.MeanCalibrationFactor);
        }

        public static double CalcStandard_RSD_Aqueous(double sdOfCalibrationFactors, CalibrationResult calibrationResult)
        {
            return CalcStandard_RSD_Aqueous(sdOfCalibrationFactors, calibrationResult.MeanCalibrationFactor);
        }

        public static double CalcStandard_RSD_Aqueous(double sdOfCalibrationFactors, double meanCalibrationFactor)
        {
            // RSD as a fraction; an SD of 0.002 over a mean of 0.05 gives 0.04. A zero mean gives
            // infinity or NaN.
            return sdOfCalibrationFactors / meanCalibrationFactor;
        }

        public static double CalcStandard_R2_Aqueous(this DataPoints inputOfStandards)
        {
            return inputOfStandards.CalcR2();
        }

        public static double CalcStandard_Recovery_Gaseous(double peakArea, CalibrationResult calibrationResult, double standardLabeledConcentration_ng_per_liter, CalibrationType calibrationType, MethodType methodType)
        {
            return CalcIPR_OPR_Recovery(peakArea, standardLabeledConcentration_ng_per_liter, calibrationResult, calibrationType, methodType);
        }
        /// <summary>
        /// Same calculation as CalcStandard_SD_Aqueous on the peak areas.
        /// </summary>
        public static double CalcStandard_SD_Gaseous(this DataPoints inputOfStandards)
        {
            return MathTools.StandardDeviation(inputOfStandards.YValues);
        }
        public static double CalcStandard_SD_Gaseous(List<double> inputOfStandards)
        {
            return CalcStandard_SD_Aqueous(inputOfStandards);
        }
        public static double CalcStandard_RSD_Gaseous(this DataPoints inputOfStandards, CalibrationResult calibrationResult)
        {
            // Passes the SD of the peak areas, divided by the mean calibration factor, to the
            // shared RSD formula.
            return CalcStandard_RSD_Aqueous(inputOfStandards.CalcStandard_SD_Aqueous(), calibrationResult.MeanCalibrationFactor);
        }
        public static double CalcStandard_RSD_Gaseous(double sdOfCalibrationFactors, CalibrationResult calibrationResult)
        {
            return CalcStandard_RSD_Aqueous(sdOfCalibrationFactors, calibrationResult.MeanCalibrationFactor);
        }
        public static double CalcStandard_RSD_Gaseous(double sdOfCalibrationFactors, double meanCalibrationFactor)
        {
            return CalcStandard_RSD_Aqueous(sdOfCalibrationFactors, meanCalibrationFactor);
        }

        /// <summary>
        /// calibrationResult is not read; R² comes only from the points.
        /// </summary>
        public static double CalcStandard_R2_Gaseous(this DataPoints inputOfStandards, CalibrationResult calibrationResult)
        {
            return inputOfStandards.CalcR2();
        }

        public static double CalcIPR_Recovery(double peakArea, double labeledTrueConcentration, CalibrationResult calibrationResult, CalibrationType calibrationType, MethodType methodType)
        {
            return CalcIPR_OPR_Recovery(peakArea, labeledTrueConcentration, calibrationResult, calibrationType, methodType);
        }

        public static double CalcOPR_Recovery(double peakArea, double labeledTrueConcentration, CalibrationResult calibrationResult, CalibrationType calibrationType, MethodType methodType)
        {
            return CalcIPR_OPR_Recovery(peakArea, labeledTrueConcentration, calibrationResult, calibrationType, methodType);
        }

        /// <summary>
        /// Recovery is (area − blank mean) / (slope or mean factor) / labeled concentration.
        /// Aqueous labeled values are scaled by 0.001 first: (1.3 − 0.3) / 0.05 / (20000 × 0.001)
        /// gives 1.0. The result is not clamped.
        /// </summary>
        private static double CalcIPR_OPR_Recovery(double peakArea, double labeledTrueConcentration, CalibrationResult calibrationResult, CalibrationType calibrationType, MethodType methodType)
        {
            var coef = Types.IsAqueousMethod(methodType) ? Coefficient_LabeledUnit_To_FinalUnit_Aqueous : 1;
            labeledTrueConcentration *= coef;
            // Without a calibration result there is nothing to divide by, so NaN is returned.
            if (calibrationResult == null)
            {
                return Default_IPR_OPR_Recovery;
            }

            double recovery;
            if (calibrationType == CalibrationType.LinearLeastSquare_Without_YIntercept)
            {
                recovery = (peakArea - calibrationResult.MeanSystemBlankPeaks) / calibrationResult.CalibrationSlope / labeledTrueConcentration;
            }
            else
            {
                recovery = (peakArea - calibrationResult.MeanSystemBlankPeaks) / calibrationResult.MeanCalibrationFactor / labeledTrueConcentration;
            }
            return recovery;
        }
        #endregion


        #region Matrix Duplicate (MD): Final
        /// <summary>
        /// Absolute difference over the mean of the pair; 10 and 12 give 2 / 11 ≈ 0.18. Two zero
        /// results give 0 / 0, which is NaN.
        /// </summary>
        private static double CalcMD_RPD_Aqueous(double finalResultSample, double finalResultMatrixDuplicate)
        {
            return Math.Abs(finalResultSample - finalResultMatrixDuplicate) / ((finalResultSample + finalResultMatrixDuplicate) / 2);
        }
        private static double CalcMD_RPD_Gaseous(double grossResultSample, double grossResultMatrixDuplicate)
        {
            return CalcMD_RPD_Aqueous(grossResultSample, grossResultMatrixDuplicate);
        }
        /// <summary>
        /// Returns NaN when either item is null or the method is neither aqueous nor gaseous.
        /// Aqueous items are compared on their final results and gaseous items on their gross
        /// concentrations.
        /// </summary>
        public static double CalcMD_RPD(SyrelorWorksheetItem regularSample, SyrelorWorksheetItem matrixDuplicate, MethodType methodType)
        {
            var rPD = Default_Recovery;
            if (regularSample != null && matrixDuplicate != null)
            {
                if (Types.IsAqueousMethod(methodType))
                {
                    rPD = CalcMD_RPD_Aqueous(regularSample.FinalResult_Aqueous, matrixDuplicate.FinalResult_Aqueous);
                }
                else if (Types.IsGaseousMethod(methodType))
                {
                    rPD = CalcMD_RPD_Gaseous(regularSample.GrossConcentration, matrixDuplicate.GrossConcentration);
                }

            }
            return rPD;
        }


        /// <summary>
        /// MS recovery = (FR_3500 - ((FR_3000 + FR_3100) / 2) / ((FinalResultOfLiquidLabeledValueForCalculatingRecovery_ng_per_ml_3000) ng / mL) 
        /// </summary>
        private static double CalcMS_Recovery_Gaseous(double grossResultSample, double grossResultMatrixDuplicate, double grossResultMatrixSpike, double labeledTrueConcentration_ng_per_m3)
        {
            //= (FR_3500 - ((FR_3000 + FR_3100) / 2) / ((FinalResultOfLiquidLabeledValueForCalculatingRecovery_ng_per_ml_3000) pg / mL)
            return (grossResultMatrixSpike - (grossResultSample + grossResultMatrixDuplicate) / 2) / labeledTrueConcentration_ng_per_m3;
        }

        /// <summary>
        /// The aqueous branch needs only the sample and the spike, while the gaseous branch also
        /// needs the matrix duplicate and otherwise stays NaN.
        /// </summary>
        public static double CalcMS_Recovery(SyrelorWorksheetItem regularSample, SyrelorWorksheetItem matrixDuplicate, SyrelorWorksheetItem matrixSpike, MethodType methodType)
        {
            var recovery = Default_Recovery;
            if (regularSample != null && matrixSpike != null)
            {
                if (Types.IsAqueousMethod(methodType))
                {
                    // The spike's labeled value is scaled by 0.001, so (50 − 30) / (20000 × 0.001)
                    // gives 1.0.
                    recovery = (matrixSpike.FinalResult_Aqueous - regularSample.FinalResult_Aqueous) / (matrixSpike.FinalResultOfLiquidLabeledValueForCalculatingRecovery_ng_per_ml * Coefficient_LabeledUnit_To_FinalUnit_Aqueous);
                }
                else if (Types.IsGaseousMethod(methodType))
                {
                    if (matrixDuplicate != null)
                    {
                        // The gaseous labeled concentration is the spike's labeled value over its
                        // gaseous sample volume, × 1000.
                        recovery = CalcMS_Recovery_Gaseous(regularSample.GrossConcentration, matrixDuplicate.GrossConcentration, matrixSpike.GrossConcentration, (matrixSpike.LabeledValue / matrixSpike.SampleVolume_Gaseous * Coefficient_LabeledUnit_To_FinalUnit_Gaseous));
                    }
                }
            }
            return recovery;
        }
        #endregion

        #region Matrix Spike Duplicate (MSD): Final
        private static double CalcMSD_RPD_Aqueous(double finalResultMatrixSpike, double finalResultMatrixSpikeDuplicate)
        {
            // Same relative difference as the MD RPD, applied to the spike and the spike
            // duplicate.
            return Math.Abs(finalResultMatrixSpike - finalResultMatrixSpikeDuplicate) / ((finalResultMatrixSpike + finalResultMatrixSpikeDuplicate) / 2);
        }

        /// <summary>
        /// Recovery = (Sample Cl_flow_3500 - (Sample Cl_flow_3000 + Sample Cl_flow_3100) / 2) / (3.6748) (ng/m^3)
        /// </summary>
        private static double CalcMSD_Recovery_Gaseous(double grossResultSample, double grossResultMatrixDuplicate, double grossResultMatrixSpikeDuplicate, double labeledTrueConcentration_ng_per_m3)
        {
            //= (SampleCl_flow_3500 - ((SampleCl_flow_3000 + SampleCl_flow_3100) / 2) / ((LabeledTrueConcentration_ng_per_m3)ng / m^3)
            return CalcMS_Recovery_Gaseous(grossResultSample, grossResultMatrixDuplicate, grossResultMatrixSpikeDuplicate, labeledTrueConcentration_ng_per_m3);
        }

        /// <summary>
        /// Takes the RPD of two recoveries, the spike's and the spike duplicate's, rather than of
        /// two concentrations. Both use the same sample/duplicate mean and the same labeled
        /// concentration.
        /// </summary>
        private static double CalcMSD_RPD_Gaseous(double grossResultSample, double grossResultMatrixDuplicate, double grossResultMatrixSpike, double grossResultMatrixSpikeDuplicate, double labeledTrueConcentration_ng_per_m3)
        {
            var MSD_Recovery = CalcMS_Recovery_Gaseous(grossResultSample, grossResultMatrixDuplicate, grossResultMatrixSpike, labeledTrueConcentration_ng_per_m3);
            var MD_Recovery = CalcMSD_Recovery_Gaseous(grossResultSample, grossResultMatrixDuplicate, grossResultMatrixSpikeDuplicate, labeledTrueConcentration_ng_per_m3);
            return Math.Abs(MSD_Recovery - MD_Recovery) / ((MSD_Recovery + MD_Recovery) / 2);
        }

        /// <summary>
        /// The aqueous branch uses the duplicate's final result but the matrix spike's labeled
        /// value in the denominator. The gaseous branch also needs the matrix duplicate, and
        /// otherwise returns NaN.
        /// </summary>
        public static double CalcMSD_Recovery(SyrelorWorksheetItem regularSample, SyrelorWorksheetItem matrixDuplicate, SyrelorWorksheetItem matrixSpike, SyrelorWorksheetItem matrixSpikeDuplicate, MethodType methodType)
        {
            var recovery = Default_Recovery;
            if (regularSample != null && matrixSpikeDuplicate != null && matrixSpike != null)
            {
                if (Types.IsAqueousMethod(methodType))
                {
                    recovery = (matrixSpikeDuplicate.FinalResult_Aqueous - regularSample.FinalResult_Aqueous) / (matrixSpike.FinalResultOfLiquidLabeledValueForCalculatingRecovery_ng_per_ml * Coefficient_LabeledUnit_To_FinalUnit_Aqueous);

                }
                else if (Types.IsGaseousMethod(methodType))
                {
                    if (matrixDuplicate != null)
                    {
                        // Reuses the MS formula with the spike duplicate's gross concentration in
                        // place of the spike's.
                        recovery = CalcMSD_Recovery_Gaseous(regularSample.GrossConcentration, matrixDuplicate.GrossConcentration, matrixSpikeDuplicate.GrossConcentration, (matrixSpike.LabeledValue / matrixSpike.SampleVolume_Gaseous * Coefficient_LabeledUnit_To_FinalUnit_Gaseous));
                    }
                }
            }
            return recovery;
        }


        /// <summary>
        /// The aqueous branch needs only the spike and the spike duplicate, while the gaseous
        /// branch also needs the regular sample and the matrix duplicate.
        /// </summary>
        public static double CalcMSD_RPD(SyrelorWorksheetItem regularSample, SyrelorWorksheetItem matrixDuplicate, SyrelorWorksheetItem matrixSpike, SyrelorWorksheetItem matrixSpikeDuplicate, MethodType methodType)
        {
            var rPD = Default_RPD;
            if (matrixSpike != null && matrixSpikeDuplicate != null)
            {
                if (Types.IsAqueousMethod(methodType))
                {
                    rPD = CalcMSD_RPD_Aqueous(matrixSpike.FinalResult_Aqueous, matrixSpikeDuplicate.FinalResult_Aqueous);
                }
                else if (Types.IsGaseousMethod(methodType))
                {
                    if (matrixDuplicate != null && regularSample != null)
                    {
                        rPD = CalcMSD_RPD_Gaseous(regularSample.GrossConcentration, matrixDuplicate.GrossConcentration,
                                                   matrixSpike.GrossConcentration, matrixSpikeDuplicate.GrossConcentration,
                                                   (matrixSpike.LabeledValue / (matrixSpike.SampleVolume_Gaseous * Coefficient_LabeledUnit_To_FinalUnit_Gaseous)));
                    }
                }

            }
            return rPD;
        }

        #endregion

        #region Calibration Reference Method (CRM), Laboratory Blank (LB) and Laboratory Control Sample (LCS): Final
        /// <summary>
        /// The labeled value is scaled by 0.001 before dividing; 19 over 20000 × 0.001 gives 0.95.
        /// calibrationType is not read.
        /// </summary>
        public static double CalcCRM_LCS_Recovery_Aqueous(double finalResultSample, double labeledTrueConcentration, CalibrationType calibrationType)
        {
            labeledTrueConcentration *= Coefficient_LabeledUnit_To_FinalUnit_Aqueous;
            return finalResultSample / labeledTrueConcentration;
        }

        /// <summary>
        /// Gross concentration over the labeled ng/m³ value, with no scaling.
        /// </summary>
        public static double CalcCRM_LCS_Recovery_Gaseous(double grossResultSample, double labeledTrueConcentration_ng_per_m3)
        {
            return grossResultSample / labeledTrueConcentration_ng_per_m3;
        }

        #endregion

        #region Old QC

        /// <summary>
        /// All checking is done by OldQC_CheckedResults.Create; this method only forwards the three
        /// inputs.
        /// </summary>
        public static OldQC_CheckedResults CheckOldQCValues(SyrelorWorksheetItem wsItem, OldQC_CalculatedValues qC_CalculatedValues, OldQC_Settings qC_Settings)
        {
            return OldQC_CheckedResults.Create(wsItem, qC_CalculatedValues, qC_Settings);
        }

        #endregion




        /// <summary>
        /// Standard deviation of the list as computed by MathTools.StandardDeviation.
        /// </summary>
        public static double CalcSD(List<double> input)
        {
            return MathTools.StandardDeviation(input);
        }
    }
}
