using LiteDB;
using System;
using System.ComponentModel;
using System.Text;
using WelmeTia.Devices.EvteRia.Worksheet;

namespace WelmeTia.Devices.EvteRia
{
	/// <summary>
	/// Class that saves essential values of calibration.
	/// The properties in this class can be saved in LiteDB
	/// </summary>
	public class CalibrationResult : ICloneable
	{
		/// <summary>
		/// This method creates class CalibrationResult
		/// </summary>
		/// <param name="methodType"></param>
		/// <returns></returns>
		public static CalibrationResult Create(Types.MethodType methodType)
		{
			return new CalibrationResult(methodType);
		}

		/// <summary>
		/// Indicates the successful calibration if true
		/// </summary>
		public bool IsValidCalibrationResult { get; private set; } = true;

		/// <summary>
		/// Mean calibration factor
		/// </summary>
		/// <remarks>
		/// This value is used for the calibration of CVAFS which is not Yhd type.
		/// </remarks>
		private double _MeanCalibrationFactor { get; set; } = 1;

		// -------------------------------- Linear-Least-Square ----------------------------------

		/// <summary>
		/// Slope value of calibration
		/// </summary>
		/// <remarks>
		/// This value is used for the calibration of CVAFS which is Yhd type.
		/// </remarks>
		private double _CalibrationSlope { get; set; } = 1;
		// -------------------------------- Linear-Least-Square ----------------------------------

		/// <summary>
		/// Default constructor. This must be private because it is not suggested to be used.
		/// </summary>
		private CalibrationResult()
		{
		}

		/// <summary>
		/// Normal constructor
		/// </summary>
		/// <param name="methodType"></param>
		protected CalibrationResult(Types.MethodType methodType)
		{
			// SET PROPERTIES OF THE CLASS
			MethodType = methodType;

			// INITIALIZE
			IsValidCalibrationResult = false;
		}

		/// <summary>
		/// A unique primary key
		/// </summary>
		[Browsable(false)]
		public int CalibrationResultId { get; set; }

		/// <summary>
		/// EPA method
		/// </summary>
		public Types.MethodType MethodType { get; init; }

		/// <summary>
		/// Only the private backing value is persisted, so the raw stored number is kept and the
		/// fallback to 1 is applied on every read.
		/// </summary>
		[BsonIgnore]
		public double MeanCalibrationFactor
		{
			get
			{
				// A stored factor of zero or NaN reads as 1, so a result that was never set or
				// failed to compute leaves a measured value unchanged instead of zeroing it out or
				// turning it into NaN.
				if (_MeanCalibrationFactor.Equals(0) || double.IsNaN(_MeanCalibrationFactor))
				{
					return 1;
				}
				return _MeanCalibrationFactor;
			}
			private set { _MeanCalibrationFactor = value; }
		}

		public string MeanCalibrationFactorString
		{
			get => MeanCalibrationFactor.ToString(DoubleToStringFormat);
		}

		[BsonIgnore]
		public double CalibrationSlope
		{
			get
			{
				// As with the mean factor, a zero or NaN slope reads as 1 so that a missing slope
				// never divides or multiplies a concentration into zero or NaN.
				if (_CalibrationSlope.Equals(0) || double.IsNaN(_CalibrationSlope))
				{
					return 1;
				}
				return _CalibrationSlope;
			}
			private set { _CalibrationSlope = value; }
		}

		public string CalibrationSlopeString
		{
			get => CalibrationSlope.ToString(DoubleToStringFormat);
		}

		public double YIntercept { get; private set; }

		public string YInterceptString
		{
			get => YIntercept.ToString(DoubleToStringFormat);
		}

		public double MeanSystemBlankPeaks { get; private set; }

		[BsonIgnore]
		public string MeanSystemBlankPeaksString
		{
			// Blank peaks are stored in base units but shown multiplied by 1000, so a stored
			// 0.0025 is displayed as 2.5 in the chosen format.
			get => (MeanSystemBlankPeaks * 1000).ToString(DoubleToStringFormat);
		}

		public double StandardDeviationOfSystemBlanks { get; private set; }

		[BsonIgnore]
		public string StandardDeviationOfSystemBlanksString
		{
			// The same times 1000 scaling as the blank average keeps the SD in the same display
			// unit as the mean.
			get => (StandardDeviationOfSystemBlanks * 1000).ToString(DoubleToStringFormat);
		}

		public double RecoveryOfStandardDeviationOfSystemBlanks { get; private set; }

		[BsonIgnore]
		public string RecoveryOfStandardDeviationOfSystemBlanksString
		{
			get => RecoveryOfStandardDeviationOfSystemBlanks.ToString(DoubleToPercentFormat);
		}

		/// <summary>
		/// R^2
		/// </summary>
		public double SquareOfCorrelationCoefficient { get; private set; }

		/// <summary>
		/// R^2
		/// </summary>
		[BsonIgnore]
		public double R2
		{
			get => SquareOfCorrelationCoefficient;
		}

		[BsonIgnore]
		public string R2String
		{
			get => R2.ToString(DoubleToStringFormat);
		}

		[BsonIgnore]
		public double R
		{
			// This is the non-negative square root of R2, so the sign of the correlation is lost,
			// and a negative stored R2 gives NaN.
			get => Math.Pow(SquareOfCorrelationCoefficient, 0.5); // square root of R^2
		}

		[BsonIgnore]
		public string RString
		{
			get => R.ToString(DoubleToStringFormat);
		}

		public double StandardDeviationOfCalibrationFactors { get; private set; }

		[BsonIgnore]
		public string StandardDeviationOfCalibrationFactorsString
		{
			get => StandardDeviationOfCalibrationFactors.ToString(DoubleToStringFormat);
		}

		public double RecoveryOfStandardDeviationOfCalibrationFactors { get; private set; }

		[BsonIgnore]
		public string RecoveryOfStandardDeviationOfCalibrationFactorsString
		{
			get => RecoveryOfStandardDeviationOfCalibrationFactors.ToString(DoubleToPercentFormat);
		}

		/// <summary>
		/// This method sets properties
		/// </summary>
		/// <param name="meanCalibrationFactor"></param>
		/// <param name="calibrationSlope"></param>
		/// <param name="yIntercept"></param>
		/// <param name="meanSystemBlankPeaks"></param>
		/// <param name="standardDeviationOfSystemBlanks"></param>
		/// <param name="recoveryOfStandardDeviationOfSystemBlanks"></param>
		/// <param name="squareOfCorrelationCoefficient"></param>
		/// <param name="standardDeviationOfCalibrationFactors"></param>
		/// <param name="recoveryOfStandardDeviationOfCalibrationFactors"></param>
		/// <param name="isValidCalibrationResult"></param>
		public void SetCalibrationResult(double meanCalibrationFactor, double calibrationSlope, double yIntercept, double meanSystemBlankPeaks, double standardDeviationOfSystemBlanks, double recoveryOfStandardDeviationOfSystemBlanks, double squareOfCorrelationCoefficient, double standardDeviationOfCalibrationFactors, double recoveryOfStandardDeviationOfCalibrationFactors, bool isValidCalibrationResult)
		{
			// SET
			MeanCalibrationFactor = meanCalibrationFactor;
			// The slope and factor go through their private setters, so zero or NaN is stored as
			// given and the fallback to 1 happens only on read.
			CalibrationSlope = calibrationSlope;
			YIntercept = yIntercept;
			MeanSystemBlankPeaks = meanSystemBlankPeaks;
			StandardDeviationOfSystemBlanks = standardDeviationOfSystemBlanks;
			RecoveryOfStandardDeviationOfSystemBlanks = recoveryOfStandardDeviationOfSystemBlanks;
			SquareOfCorrelationCoefficient = squareOfCorrelationCoefficient;
			StandardDeviationOfCalibrationFactors = standardDeviationOfCalibrationFactors;
			RecoveryOfStandardDeviationOfCalibrationFactors = recoveryOfStandardDeviationOfCalibrationFactors;
			// Validity is set last together with the values, so one call always replaces the whole
			// result and no partial update exists.
			IsValidCalibrationResult = isValidCalibrationResult;
		}

		/// <summary>
		/// This method copies a member of class CalibrationResult and returns it
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// A shallow copy is enough because every field is a value type, a string or an enum,
			// so the clone shares no mutable state.
			return MemberwiseClone();
		}

		/// <summary>
		/// This method returns an empty string. This method is to suppress the displaying of class name by menu item.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// An empty string keeps menu items from showing the type name when this object is
			// bound to them.
			return string.Empty;
		}

		public string ToStringForStandardChartView(bool isUsingImportedCalibration)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// The imported tag is added only when an imported calibration is in use, otherwise the
			// header ends after the colon.
			stringBuilder.Append($"Calibration Results: {(isUsingImportedCalibration ? "(Imported Calibration)" : string.Empty)}");
			stringBuilder.AppendLine();
			stringBuilder.Append($"        Blank Average: {MeanSystemBlankPeaksString}");
			stringBuilder.Append($"        Blank SD: {StandardDeviationOfSystemBlanksString}");
			stringBuilder.Append($"        Blank RSD: {RecoveryOfStandardDeviationOfSystemBlanksString}");
			stringBuilder.Append($"        Cal. Factor: {MeanCalibrationFactorString}");
			stringBuilder.Append($"        Cal. Factor SD: {StandardDeviationOfCalibrationFactorsString}");
			stringBuilder.Append($"        Cal. Factor RSD: {RecoveryOfStandardDeviationOfCalibrationFactorsString}");
			stringBuilder.AppendLine();
			// The second line holds the linear least square figures and the first holds blank and
			// factor figures, which matches the two calibration types.
			stringBuilder.Append($"        Cal. Slope: {CalibrationSlopeString}");
			stringBuilder.Append($"        Cal. YIntercept: {YInterceptString}");
			stringBuilder.Append($"        R2: {R2String}");
			stringBuilder.Append($"        R: {RString}");
			return stringBuilder.ToString();
		}

		public string ToStringForStandardChartViewPrint(bool isUsingImportedCalibration)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Six spaces replace the eight leading spaces of the screen layout so the printed
			// lines stay narrower.
			string spaceTextForAppending = new string(' ', 6);
			stringBuilder.Append($"Calibration Results: {(isUsingImportedCalibration ? "(Imported Calibration)" : string.Empty)}");
			stringBuilder.AppendLine();
			stringBuilder.Append($"Blank Average: {MeanSystemBlankPeaksString}");
			stringBuilder.Append($"{spaceTextForAppending}Blank SD: {StandardDeviationOfSystemBlanksString}");
			stringBuilder.Append($"{spaceTextForAppending}Blank RSD: {RecoveryOfStandardDeviationOfSystemBlanksString}");
			stringBuilder.Append($"{spaceTextForAppending}Cal. Factor: {MeanCalibrationFactorString}");
			stringBuilder.Append($"{spaceTextForAppending}Cal. Factor SD: {StandardDeviationOfCalibrationFactorsString}");
			// The print layout breaks after the factor SD instead, moving the RSD to the second
			// line to keep both lines a similar width.
			stringBuilder.AppendLine();
			stringBuilder.Append($"Cal. Factor RSD: {RecoveryOfStandardDeviationOfCalibrationFactorsString}");
			stringBuilder.Append($"{spaceTextForAppending}Cal. Slope: {CalibrationSlopeString}");
			stringBuilder.Append($"{spaceTextForAppending}Cal. YIntercept: {YInterceptString}");
			stringBuilder.Append($"{spaceTextForAppending}R2: {R2String}");
			stringBuilder.Append($"{spaceTextForAppending}R: {RString}");
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Represents the format of conversion of double to string which is used to show results.
		/// </summary>
		[BsonIgnore]
		public static string DoubleToStringFormat => SyrelorWorksheetItem.DoubleToStringFormat;

		/// <summary>
		/// Represents the format of conversion of double to string which is used to show results.
		/// </summary>
		[BsonIgnore]
		public static string DoubleToPercentFormat => SyrelorWorksheetItem.DoubleToPercentFormat;
	}
}
