/*
 * Wraps one AD12 scan result and renders it as text for the AD12 view. The result comes either
 * from a worksheet entry that carries a start time or from a bare StatusReturn. Both public
 * constructors store the status object and compute IsInvalid once. ToStringForEvteRia_AD12View
 * later checks the stored status's runtime type and hands formatting to the matching 2600 or 2700
 * status class. A block of static pass-through properties exposes parameter and status-bit names
 * defined on those two status types.
 */
using WelmeTia.Devices.DataFrame;
using WelmeTia.Devices.EvteRia;
using static WelmeTia.Devices.Types;

namespace EvteRia.Model
{
	public class AD12DetailsForSampleRowDetail
	{
		/// <summary>
		/// Keeps outside callers from creating an instance without a scan result to wrap.
		/// </summary>
		private AD12DetailsForSampleRowDetail() { }

		public AD12DetailsForSampleRowDetail(AD12ScanResultForWorkSheet aD12ScanResultForWorkSheet)
		{
			// The int cast and "D" format produce a whole-number string with no decimal places,
			// unlike the "0.0" default.
			ScanTime = ((int)aD12ScanResultForWorkSheet.StartTime).ToString("D");

			// IsInvalid is init-only, so it can only be assigned here during construction; the
			// call also stores CurrentStatusReturn as a side effect.
			IsInvalid = InitFromStatusReturn(aD12ScanResultForWorkSheet.ScanResult);
		}

		public AD12DetailsForSampleRowDetail(StatusReturn aD12ScanResult)
		{
			// A bare status carries no start time, so the header will read "Scan at time 0
			// seconds:".
			ScanTime = "0";

			IsInvalid = InitFromStatusReturn(aD12ScanResult);
		}

		/// <summary>
		/// Stores the status for later formatting and reports invalid only when a status exists and
		/// its IsValid returns false; a null status counts as not invalid, so formatting goes ahead
		/// and prints the "No AD12 Scan Result" line.
		/// </summary>
		private bool InitFromStatusReturn(StatusReturn aD12ScanResult)
		{
			CurrentStatusReturn = aD12ScanResult;

			return aD12ScanResult != null && !aD12ScanResult.IsValid();
		}

		/// <summary>
		/// Set only through InitFromStatusReturn; its runtime type decides which formatter
		/// ToStringForEvteRia_AD12View calls.
		/// </summary>
		private StatusReturn? CurrentStatusReturn { get; set; } = null;

		/// <summary>
		/// Both public constructors overwrite this default, so "0.0" survives only if no
		/// constructor sets it.
		/// </summary>
		public string ScanTime { get; set; } = "0.0";
		public bool IsInvalid { get; init; } = false;

		/// <summary>
		/// Changes only through SetDeviceTypeIdentity, since the setter is private.
		/// </summary>
		public DeviceTypeIdentity? DeviceTypeIdentity { get; private set; } = null;


		public void SetDeviceTypeIdentity(DeviceTypeIdentity deviceTypeIdentity)
		{
			DeviceTypeIdentity = deviceTypeIdentity;
		}



		#region Pos2600 Param Names



		/// <summary>
		/// Each getter reads the same-named static member on StatusReturn2600_20_AD12 at every
		/// access; nothing is cached here, so changes there show up at once.
		/// </summary>
		public static string MFC_ParameterName_2600Legacy { get => StatusReturn2600_20_AD12.MFC_ParameterName_2600Legacy; }
		public static string PumpSpeed_ParameterName_2600Legacy { get => StatusReturn2600_20_AD12.PumpSpeed_ParameterName_2600Legacy; }
		public static string PumpCurrent_ParameterName_2600Legacy { get => StatusReturn2600_20_AD12.PumpCurrent_ParameterName_2600Legacy; }
		public static string LampTemperature_ParameterName_2600Legacy { get => StatusReturn2600_20_AD12.LampTemperature_ParameterName_2600Legacy; }
		public static string LampIntensity_ParameterName_2600Legacy { get => StatusReturn2600_20_AD12.LampIntensity_ParameterName_2600Legacy; }
		public static string LampDriveVoltage_ParameterName_2600Legacy { get => StatusReturn2600_20_AD12.LampDriveVoltage_ParameterName_2600Legacy; }

		/// <summary>
		/// The 2600H MFC name forwards to the legacy MFC name, so both always resolve to the same
		/// text.
		/// </summary>
		public static string MFC_ParameterName_2600H { get => MFC_ParameterName_2600Legacy; }
		public static string SpargeFlow_ParameterName_2600H { get => StatusReturn2600_20_AD12.SpargeFlow_ParameterName_2600H; }
		public static string PurgeFlow_ParameterName_2600H { get => StatusReturn2600_20_AD12.PurgeFlow_ParameterName_2600H; }
		public static string SpareFlow_ParameterName_2600H { get => StatusReturn2600_20_AD12.SpareFlow_ParameterName_2600H; }
		public static string PMTHighVoltage_ParameterName_2600H { get => StatusReturn2600_20_AD12.PMTHighVoltage_ParameterName_2600H; }
		public static string LampTemperature_ParameterName_2600H { get => StatusReturn2600_20_AD12.LampTemperature_ParameterName_2600H; }
		public static string LampIntensity_ParameterName_2600H { get => StatusReturn2600_20_AD12.LampIntensity_ParameterName_2600H; }
		public static string LampDriveVoltage_ParameterName_2600H { get => StatusReturn2600_20_AD12.LampDriveVoltage_ParameterName_2600H; }
		public static string LampCurrent_ParameterName_2600H { get => StatusReturn2600_20_AD12.LampCurrent_ParameterName_2600H; }
		public static string BaselineVoltage_ParameterName_2600H { get => StatusReturn2600_20_AD12.BaselineVoltage_ParameterName_2600H; }

		/// <summary>
		/// Title plus labels for bits 0 and 3 to 7 of the 2600H status; bits 1 and 2 have no
		/// entries here.
		/// </summary>
		public static string StatusNamesOf2600_Title_2600H { get => StatusReturn2600_20_AD12.StatusNamesOf2600_Title_2600H; }
		public static string StatusNamesOf2600_Bit0_OutputEventTimer_2600H { get => StatusReturn2600_20_AD12.StatusNamesOf2600_Bit0_OutputEventTimer_2600H; }
		public static string StatusNamesOf2600_Bit3_WaterDetection_2600H { get => StatusReturn2600_20_AD12.StatusNamesOf2600_Bit3_WaterDetection_2600H; }
		public static string StatusNamesOf2600_Bit4_LampMode_2600H { get => StatusReturn2600_20_AD12.StatusNamesOf2600_Bit4_LampMode_2600H; }
		public static string StatusNamesOf2600_Bit5_UDMBoard_2600H { get => StatusReturn2600_20_AD12.StatusNamesOf2600_Bit5_UDMBoard_2600H; }
		public static string StatusNamesOf2600_Bit6_UVLamp_2600H { get => StatusReturn2600_20_AD12.StatusNamesOf2600_Bit6_UVLamp_2600H; }
		public static string StatusNamesOf2600_Bit7_UVLampPower_2600H { get => StatusReturn2600_20_AD12.StatusNamesOf2600_Bit7_UVLampPower_2600H; }


		/// <summary>
		/// The 2700 names come from StatusReturn2700_20_AD12ReturnAllProcessValue, the other status
		/// type that ToStringForEvteRia_AD12View recognizes.
		/// </summary>
		public static string TrapHeater_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.TrapHeater_ParameterName_2700; }
		public static string GCOvenHeater_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.GCOvenHeater_ParameterName_2700; }
		public static string PyroHeater_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.PyroHeater_ParameterName_2700; }
		public static string HeatedPlate_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.HeatedPlate_ParameterName_2700; }
		public static string CoolingFan_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.CoolingFan_ParameterName_2700; }
		public static string BoosterFan_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.BoosterFan_ParameterName_2700; }
		public static string FlapAngle_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.FlapAngle_ParameterName_2700; }
		public static string PMTSignal_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.PMTSignal_ParameterName_2700; }
		public static string DetectorState_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.DetectorState_ParameterName_2700; }
		public static string LampDriveVoltage_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.LampDriveVoltage_ParameterName_2700; }
		public static string LampCurrent_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.LampCurrent_ParameterName_2700; }
		public static string LampBlockTemperature_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.LampBlockTemperature_ParameterName_2700; }
		public static string LampDOut_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.LampDOut_ParameterName_2700; }
		public static string PG1_TenaxPressure_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.PG1_TenaxPressure_ParameterName_2700; }
		public static string PG2_GCPressure_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.PG2_GCPressure_ParameterName_2700; }
		public static string PG3_InletPressure_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.PG3_InletPressure_ParameterName_2700; }
		public static string WaterDetectVoltage_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.WaterDetectVoltage_ParameterName_2700; }
		public static string ACVoltage_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.ACVoltage_ParameterName_2700; }
		public static string ColdJunctionTemperature_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.ColdJunctionTemperature_ParameterName_2700; }
		public static string WaterDetectChangeValue_ParameterName_2700 { get => StatusReturn2700_20_AD12ReturnAllProcessValue.WaterDetectChangeValue_ParameterName_2700; }






		#endregion Pos2600 Param Names




		/// <summary>
		/// Builds a header line with the scan time and appends the status type's own text; for
		/// example, ScanTime "12" with a 2600 status gives "Scan at time 12 seconds:" followed by
		/// the 2600 formatting.
		/// </summary>
		public string ToStringForEvteRia_AD12View()
		{
			// An invalid result yields an empty string with no header at all.
			if (IsInvalid)
			{
				return string.Empty;
			}

			System.Text.StringBuilder result = new();

			result.AppendLine($"Scan at time {ScanTime} seconds:");

			if (CurrentStatusReturn is StatusReturn2600_20_AD12 curSR2600)
			{
				result.Append(curSR2600.ToStringForEvteRia_AD12View());
			}
			else if (CurrentStatusReturn is StatusReturn2700_20_AD12ReturnAllProcessValue curSR2700)
			{
				result.Append(curSR2700.ToStringForEvteRia_AD12View());
			}
			else
			{
				// Reached when the status is null or of any other type; the header has already
				// been written, so the output is the header plus this placeholder line.
				result.AppendLine("    <No AD12 Scan Result>");
				return result.ToString();
			}



			return result.ToString();
		}

		/// <summary>
		/// Anything that calls ToString, such as string interpolation, gets the same AD12 view
		/// text, including the empty string for invalid results.
		/// </summary>
		public override string ToString()
		{
			return ToStringForEvteRia_AD12View();
		}
	}
}
