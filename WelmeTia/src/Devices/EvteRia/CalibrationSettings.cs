using LiteDB;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using WelmeTia.Devices.CustomEditors_SyncFusion;
using WelmeTia.Devices.EvteRia.Repository;
using static WelmeTia.Devices.EvteRia.CalibrationSettings;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia
{
	/// <summary>
	/// Calibration settings
	/// </summary>
	[Editor(nameof(CalibrationSettings.CalibrationTypeEditing), typeof(Obsolete_EnumType_CalibrationType_Editor))]
	[Editor(typeof(double), typeof(Obsolete_DoubleType_Editor))]
	public class CalibrationSettings : ICloneable
	{
		public override string ToString()
		{
			// An empty string hides the type name wherever the settings object is shown as text,
			// as in CalibrationResult.
			return string.Empty;
		}

		/// <summary>
		/// Default constructor set as private because it is not allowed to use.
		/// </summary>
		private CalibrationSettings()
		{
		}

		/// <summary>
		/// A unique primary key
		/// </summary>
		[Browsable(false)]
		public int CalibrationSettingsId { get; set; }

		/// <summary>
		/// Yes means using prepared blanks
		/// </summary>
		[Browsable(false)]
		public bool IsUsingPreparedBlanks { get; set; }

		/// <summary>
		/// Calibration type
		/// </summary>
		[Browsable(false)]
		public CalibrationType CalibrationType { get; set; }

		/// <summary>
		/// This string wrapper lets the property grid edit the enum through friendly names, while
		/// the enum itself is the field stored in the database.
		/// </summary>
		[Display(Name = "Calibration Type", Description = "Calibration Type.")]
		[BsonIgnore]
		public string CalibrationTypeEditing
		{
			get => Types.GetFriendlyName_CalibrationType(CalibrationType);
			// The current type is passed along, most likely so an unknown friendly name can fall
			// back to it.
			set => CalibrationType = Types.FindCalibrationTypeByFriendlyName(CalibrationType, value);
		}

		/// <summary>
		/// The database field keeps the name AnalysisSampleVolume_Aqueous, so documents already
		/// stored still map to this property after a rename.
		/// </summary>
		[BsonField("AnalysisSampleVolume_Aqueous")]
		[Display(Name = "Sample Volume for Analysis (Milliliter)", Description = "Sample Volume for Analysis. (Milliliter)")]
		public double DefaultAutoFillVolume_Aqueous { get; set; } = Calculations.Default_SampleVolumeInMLFor_Aqueous_2600Sample;

		[Display(Name = "Source Temperature (Celsius Degree)", Description = "Source Temperature. (Celsius Degree)")]
		public double SourceTemperature_Gaseous { get; set; } = Calculations.DefaultSourceTemperature;

		[Display(Name = "Syringe Temperature (Celsius Degree)", Description = "Syringe Temperature. (Celsius Degree)")]
		public double SyringeTemperature_Gaseous { get; set; } = Calculations.DefaultSyringeTemperature;

		/// <summary>
		/// Peak index of a primary specie for GC
		/// </summary>
		/// <remarks>
		/// This is not the index of specie definition, but the index of peak for a GC method. 
		/// Especially for Toluene in EPA-IO5. Toluene peak is the second one. 
		/// </remarks>
		[BsonIgnore]
		[Browsable(false)]
		public int PeakIndexOfPrimarySpecie
		{
			// Negative indexes are clamped to 0 on both read and write, so the primary species
			// falls back to the first peak and is never out of range below.
			get => (_PeakIndexOfPrimarySpecie < 0) ? 0 : _PeakIndexOfPrimarySpecie;
			set => _PeakIndexOfPrimarySpecie = (value < 0) ? 0 : value;
		}
		private int _PeakIndexOfPrimarySpecie { get; set; } = 0;

		/// <summary>
		/// This method copies the object
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			return MemberwiseClone();
		}

		public static CalibrationSettings Create(MethodType methodType, string methodName, IDataContextEvteRia dataContext)
		{
			// TRY TO GET THE INFORMATION FROM DB
			if (dataContext is not null)
			{
				// Settings saved with a named method take priority, and the clone keeps callers
				// from changing the instance held by the stored method.
				EPA_Method method = dataContext.GetMethodByMethodName(methodName);
				if (method?.CalibrationSettings is not null)
				{
					return (CalibrationSettings)method.CalibrationSettings.Clone();
				}
			}
			// With no data context, no matching method or no stored settings, the defaults for the
			// method type are used.
			return Create(methodType);
		}

		/// <summary>
		/// This method creates class CalibrationSettings
		/// </summary>
		/// <param name="methodType"></param>
		/// <returns></returns>
		public static CalibrationSettings Create(MethodType methodType)
		{
			// 2600 methods get the 2600 sample volume and every other type gets the 2700 volume.
			CalibrationSettings calibrationSettings = new()
			{
				DefaultAutoFillVolume_Aqueous = Types.Is2600Method(methodType) ? Calculations.Default_SampleVolumeInMLFor_Aqueous_2600Sample : Calculations.Default_SampleVolumeInMLFor_Aqueous_2700Sample,
				CalibrationType = methodType switch
				{
					// AFS methods
					MethodType.EPA_1631 => CalibrationType.Calibration_Factor,
					MethodType.EPA_2457 => CalibrationType.Calibration_Factor,

					// GC methods
					MethodType.EPA_IO5 => CalibrationType.LinearLeastSquare_Without_YIntercept,
					MethodType.ASTM_D6350_NaturalGas => CalibrationType.LinearLeastSquare_Without_YIntercept,

					// AFS methods in 2700
					MethodType.EPA_1630 => CalibrationType.Calibration_Factor,
					MethodType.EPA_1631_V2 => CalibrationType.Calibration_Factor,
					MethodType.EPA_2457_V2 => CalibrationType.Calibration_Factor,

					// GC methods in 2700
					MethodType.EPA_IO5_V2 => CalibrationType.LinearLeastSquare_Without_YIntercept,
					MethodType.ASTM_D6350_NaturalGas_V2 => CalibrationType.LinearLeastSquare_Without_YIntercept,

					_ => CalibrationType.Calibration_Factor,
				}
			};
			// PRIMARY SPECIE PEAK INDEX
			calibrationSettings.PeakIndexOfPrimarySpecie = Types.GetDefaultPrimarySpeciesPeakIndex(methodType);
			// Setting the peak index after construction routes it through the clamping setter, so
			// a negative default becomes 0.
			return calibrationSettings;
		}

		/// <summary>
		/// This method creates class CalibrationSettings
		/// </summary>
		/// <param name="isUsingPreparedBlanks"></param>
		/// <param name="defaultAnalysisSampleVolume_Aqueous"></param>
		/// <param name="sourceTemperature_Gaseous"></param>
		/// <param name="syringeTemperature_Gaseous"></param>
		/// <param name="calibrationType"></param>
		/// <param name="peakIndexOfPrimarySpecie"></param>
		/// <returns></returns>
		public static CalibrationSettings Create(bool isUsingPreparedBlanks, double defaultAnalysisSampleVolume_Aqueous, double sourceTemperature_Gaseous, double syringeTemperature_Gaseous, CalibrationType calibrationType, int peakIndexOfPrimarySpecie)
		{
			// Every value is taken as given except the peak index, whose setter still clamps
			// negatives to 0.
			return new()
			{
				IsUsingPreparedBlanks = isUsingPreparedBlanks,
				DefaultAutoFillVolume_Aqueous = defaultAnalysisSampleVolume_Aqueous,
				SourceTemperature_Gaseous = sourceTemperature_Gaseous,
				SyringeTemperature_Gaseous = syringeTemperature_Gaseous,
				CalibrationType = calibrationType,
				PeakIndexOfPrimarySpecie = peakIndexOfPrimarySpecie,
			};
		}
	}
}
