using System;

namespace WelmeTia.Data.DataProcess
{
    /// <summary>
    /// This class is to describe and manage a summary result in tester 2600.
    /// </summary>
    public class PMTCalculateResultsOf26002700()
    {
        /// <summary>
        /// Literals for showing user N/A to replace the part of result which was double.NaN.
        /// </summary>
        public const string NA_Output = "N/A";

        #region Original result for Live Tester
        /// <summary>
        /// Every measured value starts as NaN, which the StringOut methods print as N/A until a
        /// calculation assigns it.
        /// </summary>
        public double _Min { get; set; } = double.NaN;

        public double _Max { get; set; } = double.NaN;

        public double _StandardDeviation { get; set; } = double.NaN;

        /// <summary>
        /// Derived, not stored: NaN whenever _Max or _FWHM is NaN. For example, _Max 2.0 and _FWHM
        /// 0.5 give 4.0. An _FWHM of zero gives an infinity, which is not NaN, so it is printed as
        /// a number.
        /// </summary>
        public double _PeakRatio => _Max / _FWHM;

        /// <summary>
        /// Feeds _PeakRatio, so setting it changes that ratio at once.
        /// </summary>
        public double _FWHM { get; set; } = double.NaN;

        public double _PeakHeight { get; set; } = double.NaN;

        public double _PeakArea { get; set; } = double.NaN;

        public double _RiseTime { get; set; } = double.NaN;

        public double _FallTime { get; set; } = double.NaN;

        public double _BaselineNoise { get; set; } = double.NaN;
        #endregion

        #region Calculation result summary in Live Tester for balanced signal
        /// <summary>
        /// These three hold the summary after balancing and are independent of the original-signal
        /// values above; each stays NaN until the balance step fills it.
        /// </summary>
        public double _BalancedTotalMax { get; set; } = double.NaN;

        public double _BalancedTotalMin { get; set; } = double.NaN;

        public double _BalancedStandardDeviation { get; set; } = double.NaN;
        #endregion

        #region String out methods
        /// <summary>
        /// Get a fall time string by specified a precision.
        /// </summary>
        /// <param name="logPrecision">Decimal place number</param>
        /// <returns>Specified string</returns>
        public string StringOutFallTime(int logPrecision = 1) =>
            _FallTime.Equals(double.NaN) ? NA_Output : _FallTime.ToString($"F{logPrecision}");
        /// <summary>
        /// Get a rise time string by specified a precision.
        /// </summary>
        /// <param name="logPrecision">Decimal place number</param>
        /// <returns>Specified string</returns>
        public string StringOutRiseTime(int logPrecision = 1) =>
            _RiseTime.Equals(double.NaN) ? NA_Output : _RiseTime.ToString($"F{logPrecision}");
        /// <summary>
        /// Get a peak area string, no need to specify a precision.
        /// </summary>
        /// <returns>Specified string</returns>
        public string StringOutPeakArea() => 
            _PeakArea.Equals(double.NaN) ? NA_Output : _PeakArea.ToString("F0");
        /// <summary>
        /// Get a peak ratio string by specified a precision.
        /// </summary>
        /// <param name="logPrecision">Decimal place number</param>
        /// <returns>Specified string</returns>
        public string StringOutPeakRatio(int logPrecision = 6) =>
            _PeakRatio.Equals(double.NaN) ? NA_Output : _PeakRatio.ToString($"F{logPrecision}");
        /// <summary>
        /// Get a maximum peak height string by specified a precision.
        /// </summary>
        /// <param name="logPrecision">Decimal place number</param>
        /// <returns>Specified string</returns>
        public string StringOutPeakHeight(int logPrecision = 6) =>
            _PeakHeight.Equals(double.NaN) ? NA_Output : _PeakHeight.ToString($"F{logPrecision}");
        /// <summary>
        /// Get a FWHM string by specified a precision.
        /// </summary>
        /// <param name="logPrecision">Decimal place number</param>
        /// <returns>Specified string</returns>
        public string StringOutFWHM(int logPrecision = 6) =>
            _FWHM.Equals(double.NaN) ? NA_Output : _FWHM.ToString($"F{logPrecision}");
        /// <summary>
        /// Get the minimum of the signal string by specified a precision.
        /// </summary>
        /// <param name="logPrecision">Decimal place number</param>
        /// <returns>Specified string</returns>
        public string StringOutTotalMin(int logPrecision = 6) =>
            _Min.Equals(double.NaN) ? NA_Output : _Min.ToString($"F{logPrecision}");
        /// <summary>
        /// Get the maximum of the signal string by specified a precision.
        /// </summary>
        /// <param name="logPrecision">Decimal place number</param>
        /// <returns>Specified string</returns>
        public string StringOutTotalMax(int logPrecision = 6) =>
            _Max.Equals(double.NaN) ? NA_Output : _Max.ToString($"F{logPrecision}");
        /// <summary>
        /// Get the standard deviation string, no need to specify a precision.
        /// </summary>
        /// <returns>Specified string</returns>
        public string StringOutStandardDeviation() =>
            _StandardDeviation.Equals(double.NaN) ? NA_Output : StringOutStandardDeviation(_StandardDeviation);

        /// <summary>
        /// Get the minimum string of the voltage value of the signal after the balance process finished.
        /// </summary>
        /// <param name="logPrecision">Decimal place number</param>
        /// <returns>Specified string</returns>
        public string StringOutBalancedTotalMin(int logPrecision = 6) =>
            _BalancedTotalMin.Equals(double.NaN) ? NA_Output :
                _BalancedTotalMin.ToString($"F{logPrecision}");
        /// <summary>
        /// Get the maximum string of the voltage value of the signal after the balance process finished.
        /// </summary>
        /// <param name="logPrecision">Decimal place number</param>
        /// <returns>Specified string</returns>
        public string StringOutBalancedTotalMax(int logPrecision = 6) =>
            _BalancedTotalMax.Equals(double.NaN) ? NA_Output :
                _BalancedTotalMax.ToString($"F{logPrecision}");
        /// <summary>
        /// Get the standard deviation string after the balance process finished,
        /// no need to specify a precision.
        /// </summary>
        /// <returns>Specified string</returns>
        public string StringOutBalancedStandardDeviation() =>
            _BalancedStandardDeviation.Equals(double.NaN) ? NA_Output :
                StringOutStandardDeviation(_BalancedStandardDeviation);
        /// <summary>
        /// Get the range value string after the balance process finished.
        /// </summary>
        /// <param name="logPrecision">Decimal place number</param>
        /// <returns>Specified string</returns>
        public string StringOutBalancedRange(int logPrecision = 6) =>
            (_BalancedTotalMax.Equals(double.NaN) || _BalancedTotalMin.Equals(double.NaN)) ? NA_Output :
                (_BalancedTotalMax - _BalancedTotalMin).ToString($"F{logPrecision}");
        /// <summary>
        /// Get the range value string of original signal.
        /// </summary>
        /// <param name="logPrecision">Decimal place number</param>
        /// <returns>Specified string</returns>
        public string StringOutRange(int logPrecision = 6) =>
            (_Max.Equals(double.NaN) || _Min.Equals(double.NaN)) ? NA_Output :
                (_Max - _Min).ToString($"F{logPrecision}");
        /// <summary>
        /// Get the voltage value string of baseline value.
        /// </summary>
        /// <param name="logPrecision">Decimal place number</param>
        /// <returns>Specified string</returns>
        public string StringOutBaselineNoise(int logPrecision = 6) =>
            _BaselineNoise.Equals(double.NaN) ? NA_Output :
                _BaselineNoise.ToString($"F{logPrecision}");

        /// <summary>
        /// Convert a double type standard deviation value to a string, 
        /// using fixed precision 3.
        /// </summary>
        /// <param name="sd">SD value</param>
        /// <returns>Formatted string</returns>
        private static string StringOutStandardDeviation(double sd) => sd.ToString("F3");
        #endregion

        #region Copy constructor and clone method

        /// <summary>
        /// Initialize by a summary result in tester 2600.
        /// </summary>
        /// <param name="source">A summary result in tester 2600</param>
        public PMTCalculateResultsOf26002700(PMTCalculateResultsOf26002700 source) : this()
        {
            // Copies every stored property. _PeakRatio is computed, so the copy reproduces it from
            // _Max and _FWHM. A property added to this class must be added here too, or Clone will
            // leave it NaN.
            _Min = source._Min;
            _Max = source._Max;
            _StandardDeviation = source._StandardDeviation;
            _FWHM = source._FWHM;
            _PeakHeight = source._PeakHeight;
            _PeakArea = source._PeakArea;
            _RiseTime = source._RiseTime;
            _FallTime = source._FallTime;
            _BaselineNoise = source._BaselineNoise;
            _BalancedTotalMin = source._BalancedTotalMin;
            _BalancedTotalMax = source._BalancedTotalMax;
            _BalancedStandardDeviation = source._BalancedStandardDeviation;
        }

        /// <summary>
        /// Clone a summary result in tester 2600.
        /// </summary>
        /// <returns>Summary result in tester 2600</returns>
        public PMTCalculateResultsOf26002700 Clone() => new PMTCalculateResultsOf26002700(this);
        #endregion
    }
}
