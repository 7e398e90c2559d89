using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using LiteDB;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.DataFrame.StatusReturnResults;

/// <summary>
/// Summary:  Get the system ststus as bit map,
///  Response: (OK *"1") + (AA + Bit Map in hex)
/// </summary>
public class StatusReturn2700_24_CurrentStatus : StatusReturn
{
    #region 成员变量
    /// <summary>
    /// 本类最低的对应问题序号
    /// </summary>
    private const int LowestIndex = 0;
    /// <summary>
    /// 本类最大的对应问题序号
    /// </summary>
    private const int HighestIndex = 31;
    /// <summary>
    /// 序号大于等于此整数开始就是 ON/OFF 的状态（包含）
    /// </summary>
    private const int ONOFFStatusStartIndex = 3;
    /// <summary>
    /// 序号小于等于此整数都是 ON/OFF 状态（包含）
    /// </summary>
    private const int ONOFFStatusEndIndex = 6;
    #endregion

    #region 静态属性-字符串
    /// <summary>
    /// YES
    /// </summary>
    [BsonIgnore]
    public static string YESString => "YES";

    /// <summary>
    /// NO
    /// </summary>
    [BsonIgnore]
    public static string NOString => "NO";

    /// <summary>
    /// ON
    /// </summary>
    [BsonIgnore]
    public static string ONString => "ON";

    /// <summary>
    /// OFF
    /// </summary>
    [BsonIgnore]
    public static string OFFString => "OFF";

    #endregion

    #region 实例属性-bool Bit状态
    /// <summary>
    /// 00 System Idle
    /// </summary>
    [BsonIgnore]
    public bool Idle_00 => GetStatusByBitPosition(0);
    /// <summary>
    /// 01	AD24 Sampling. This bit set while collecting data for analysis.
    /// </summary>
    [BsonIgnore]
    public bool AD24Sampling_01 => GetStatusByBitPosition(1);
    /// <summary>
    /// 02 Water Detect Timeout
    /// </summary>
    [BsonIgnore]
    public bool WaterDetectTimeOut_02 => GetStatusByBitPosition(2);
    /// <summary>
    /// 03 Trap Status On
    /// </summary>
    [BsonIgnore]
    public bool TrapStatus_03 => GetStatusByBitPosition(3);
    /// <summary>
    /// 04 Pyro Status On
    /// </summary>
    [BsonIgnore]
    public bool PyroStatus_04 => GetStatusByBitPosition(4);
    /// <summary>
    /// 05 GC Status On
    /// </summary>
    [BsonIgnore]
    public bool GCStatus_05 => GetStatusByBitPosition(5);
    /// <summary>
    /// 06 Hotplate Status On
    /// </summary>
    [BsonIgnore]
    public bool HeatedPlateStatus_06 => GetStatusByBitPosition(6);
    /// <summary>
    /// 07 是Analog Circuit Failed
    /// </summary>
    [BsonIgnore]
    public bool ADCFailed_07 => GetStatusByBitPosition(7);
    #endregion

    #region 实例属性-string描述 Bit状态
    /// <summary>
    /// 00 System Idle
    /// </summary>
    [BsonIgnore]
    public string Idle_00String => GetInformationByBitPos(0);

    /// <summary>
    /// 01	AD24 Sampling. This bit set while collecting data for analysis.
    /// </summary>
    [BsonIgnore]
    public string AD24Sampling_01String => GetInformationByBitPos(1);

    /// <summary>
    /// 02 Water Detect Timeout
    /// </summary>
    [BsonIgnore]
    public string WaterDetectTimeOut_02String => GetInformationByBitPos(2);
    /// <summary>
    /// 03 Trap Status On
    /// </summary>
    [BsonIgnore]
    public string TrapStatus_03String => GetInformationByBitPos(3);
    /// <summary>
    /// 04 Pyro Status On
    /// </summary>
    [BsonIgnore]
    public string PyroStatus_04String => GetInformationByBitPos(4);
    /// <summary>
    /// 05 GC Status On
    /// </summary>
    [BsonIgnore]
    public string GCStatus_05String => GetInformationByBitPos(5);

    /// <summary>
    /// 06 Hotplate Status On
    /// </summary>
    [BsonIgnore]
    public string HeatedPlateStatus_06String => GetInformationByBitPos(6);
    /// <summary>
    /// 07 是Analog Circuit Failed
    /// </summary>
    [BsonIgnore]
    public string ADCFailed_07String => GetInformationByBitPos(7);
    #endregion

    #region 实例属性-bool Bit状态
    /// <summary>
    /// 08  N/A
    /// </summary>
    [BsonIgnore]
    public bool NA_08 => GetStatusByBitPosition(8);
    /// <summary>
    /// 09  N/A
    /// </summary>
    [BsonIgnore]
    public bool NA_09 => GetStatusByBitPosition(9);
    /// <summary>
    /// 10  N/A
    /// </summary>
    [BsonIgnore]
    public bool NA_10 => GetStatusByBitPosition(10);
    /// <summary>
    /// 11 Water Detected 
    /// </summary>
    [BsonIgnore]
    public bool WaterDetected_11 => GetStatusByBitPosition(11);
    /// <summary>
    /// 12 Reserved
    /// </summary>
    [BsonIgnore]
    public bool Reserved_12 => GetStatusByBitPosition(12);
    /// <summary>
    /// 13 Power Down
    /// </summary>
    [BsonIgnore]
    public bool PowerDown_13 => GetStatusByBitPosition(13);
    /// <summary>
    /// 14 Lamp Temperature Failed
    /// </summary>
    [BsonIgnore]
    public bool LampTemperatureFailed_14 => GetStatusByBitPosition(14);
    /// <summary>
    /// 15 Lamp Drive Voltage Or Current Failed
    /// </summary>
    [BsonIgnore]
    public bool LampDriveVoltageOrCurrentFailed_15 => GetStatusByBitPosition(15);
    #endregion

    #region 实例属性-string描述 Bit状态
    /// <summary>
    /// 08  N/A
    /// </summary>
    [BsonIgnore]
    public string NA_08String => GetInformationByBitPos(8);
    /// <summary>
    /// 09  N/A
    /// </summary>
    [BsonIgnore]
    public string NA_09String => GetInformationByBitPos(9);
    /// <summary>
    /// 10  N/A
    /// </summary>
    [BsonIgnore]
    public string NA_10String => GetInformationByBitPos(10);

    /// <summary>
    /// 11 Water Detected 
    /// </summary>
    [BsonIgnore]
    public string WaterDetected_11String => GetInformationByBitPos(11);

    /// <summary>
    /// 12 Reserved
    /// </summary>
    [BsonIgnore]
    public string Reserved_12String => GetInformationByBitPos(12);

    /// <summary>
    /// 13 Power Down
    /// </summary>
    [BsonIgnore]
    public string PowerDown_13String => GetInformationByBitPos(13);

    /// <summary>
    /// 14 Lamp Temperature Failed
    /// </summary>
    [BsonIgnore]
    public string LampTemperatureFailed_14String => GetInformationByBitPos(14);

    /// <summary>
    /// 15 Lamp Drive Voltage Or Current Failed
    /// </summary>
    [BsonIgnore]
    public string LampDriveVoltageOrCurrentFailed_15String => GetInformationByBitPos(15);
    #endregion

    #region 实例属性-bool Bit状态
    /// <summary>
    /// 16 Lamp Dout Failed
    /// </summary>
    [BsonIgnore]
    public bool LampDoutFailed_16 => GetStatusByBitPosition(16);

    /// <summary>
    /// 17 System Is Warming Up
    /// </summary>
    [BsonIgnore]
    public bool SystemIsWarmingUp_17 => GetStatusByBitPosition(17);
    /// <summary>
    /// 18 N/A
    /// </summary>
    [BsonIgnore]
    public bool NA_18 => GetStatusByBitPosition(18);
    /// <summary>
    /// 19 Pressure Sensor Failed
    /// </summary>
    [BsonIgnore]
    public bool PressureSensorFailed_19 => GetStatusByBitPosition(19);
    /// <summary>
    /// 20 Stepper Motor Failed
    /// </summary>
    [BsonIgnore]
    public bool StepperMotorFailed_20 => GetStatusByBitPosition(20);
    /// <summary>
    /// 21 N/A
    /// </summary>
    [BsonIgnore]
    public bool NA_21 => GetStatusByBitPosition(21);
    /// <summary>
    /// 22 N/A
    /// </summary>
    [BsonIgnore]
    public bool NA_22 => GetStatusByBitPosition(22);
    /// <summary>
    /// 23 N/A
    /// </summary>
    [BsonIgnore]
    public bool NA_23 => GetStatusByBitPosition(23);
    #endregion

    #region 实例属性- string描述 Bit状态

    /// <summary>
    /// 16 Lamp Dout Failed
    /// </summary>
    [BsonIgnore]
    public string LampDoutFailed_16String => GetInformationByBitPos(16);

    /// <summary>
    /// 17 System Is Warming Up
    /// </summary>
    [BsonIgnore]
    public string SystemIsWarmingUp_17String => GetInformationByBitPos(17);

    /// <summary>
    /// 18 N/A
    /// </summary>
    [BsonIgnore]
    public string NA_18String => GetInformationByBitPos(18);

    /// <summary>
    /// 19 Pressure Sensor Failed
    /// </summary>
    [BsonIgnore]
    public string PressureSensorFailed_19String => GetInformationByBitPos(19);

    /// <summary>
    /// 20 Stepper Motor Failed
    /// </summary>
    [BsonIgnore]
    public string StepperMotorFailed_20String => GetInformationByBitPos(20);

    /// <summary>
    /// 21 N/A
    /// </summary>
    [BsonIgnore]
    public string NA_21String => GetInformationByBitPos(21);
    /// <summary>
    /// 22 N/A
    /// </summary>
    [BsonIgnore]
    public string NA_22String => GetInformationByBitPos(22);
    /// <summary>
    /// 23 N/A
    /// </summary>
    [BsonIgnore]
    public string NA_23String => GetInformationByBitPos(23);

    #endregion

    #region 实例属性- bool Bit状态
    /// <summary>
    /// 24 Port Input Bit 1
    /// </summary>
    [BsonIgnore]
    public bool PortInputBit1_24 => GetStatusByBitPosition(24);
    /// <summary>
    /// 25 Port Input Bit 2
    /// </summary>
    [BsonIgnore]
    public bool PortInputBit2_25 => GetStatusByBitPosition(25);
    /// <summary>
    /// 26 Port Input Bit 3
    /// </summary>
    [BsonIgnore]
    public bool PortInputBit3_26 => GetStatusByBitPosition(26);
    /// <summary>
    /// 27 Port Input Bit 4
    /// </summary>
    [BsonIgnore]
    public bool PortInputBit4_27 => GetStatusByBitPosition(27);
    /// <summary>
    /// 28 Port Input Bit 5
    /// </summary>
    [BsonIgnore]
    public bool PortInputBit5_28 => GetStatusByBitPosition(28);
    /// <summary>
    /// 29 Port Input Bit 6
    /// </summary>
    [BsonIgnore]
    public bool PortInputBit6_29 => GetStatusByBitPosition(29);
    /// <summary>
    /// 30 N/A
    /// </summary>
    [BsonIgnore]
    public bool NA_30 => GetStatusByBitPosition(30);
    /// <summary>
    /// 31 N/A
    /// </summary>
    [BsonIgnore]
    public bool NA_31 => GetStatusByBitPosition(31);

    #endregion

    #region 实例属性- string描述 Bit状态

    /// <summary>
    /// 24 Port Input Bit 1
    /// </summary>
    [BsonIgnore]
    public string PortInputBit1_24String => GetInformationByBitPos(24);
    /// <summary>
    /// 25 Port Input Bit 2
    /// </summary>
    [BsonIgnore]
    public string PortInputBit2_25String => GetInformationByBitPos(25);

    /// <summary>
    /// 26 Port Input Bit 3
    /// </summary>
    [BsonIgnore]
    public string PortInputBit3_26String => GetInformationByBitPos(26);

    /// <summary>
    /// 27 Port Input Bit 4
    /// </summary>
    [BsonIgnore]
    public string PortInputBit4_27String => GetInformationByBitPos(27);

    /// <summary>
    /// 28 Port Input Bit 5
    /// </summary>
    [BsonIgnore]
    public string PortInputBit5_28String => GetInformationByBitPos(28);
    /// <summary>
    /// 29 Port Input Bit 6
    /// </summary>
    [BsonIgnore]
    public string PortInputBit6_29String => GetInformationByBitPos(29);

    /// <summary>
    /// 30 N/A
    /// </summary>
    [BsonIgnore]
    public string NA_30String => GetInformationByBitPos(30);
    /// <summary>
    /// 31 N/A
    /// </summary>
    [BsonIgnore]
    public string NA_31String => GetInformationByBitPos(31);
    #endregion

    #region 方法 parse状态
    /// <summary>
    /// 获取某bit位置对应的状态对应的描述
    /// </summary>
    /// <param name="bitPos"></param>
    /// <returns></returns>
    private string GetInformationByBitPos(int bitPos)
    {
        // Bit positions outside 0..31 yield an empty string rather than an exception, so callers
        // iterating a wider range get blanks.
        if (bitPos < 0 || bitPos > 31)
            return string.Empty;
        // The result is "<name>: <value>", e.g. bit 5 set gives "GC: ON" and bit 11 clear gives
        // "Water Detected: NO".
        var sb = new StringBuilder();
        //名称
        sb.Append(_InformationStringsOfStatus[bitPos]);
        // Only bits 3 to 6 (Trap, Pyro, GC, Hotplate) read as ON/OFF; every other bit reads as
        // YES/NO. Moving either bound changes both this text and which lines
        // GetAllStatusInformationList always includes.
        if (bitPos <= ONOFFStatusEndIndex && bitPos >= ONOFFStatusStartIndex)
        {// 描述是： ON/Off
            sb.Append(':');
            sb.Append(' ');
            sb.Append(GetStatusByBitPosition(bitPos) ? ONString : OFFString);
        }
        else
        {
            sb.Append(':');
            sb.Append(' ');
            sb.Append(GetStatusByBitPosition(bitPos) ? YESString : NOString);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Filled by each constructor with exactly 32 entries, one per bit, so indexing by any bit
    /// 0..31 is always in range.
    /// </summary>
    [BsonIgnore]
    private List<string> _InformationStringsOfStatus { get; }

    /// <summary>
    /// 获取某bit位置对应状态对应真假
    /// </summary>
    /// <param name="bitPos"></param>
    /// <returns></returns>
    private bool GetStatusByBitPosition(int bitPos)
    {
        // Out-of-range positions read as clear; this also keeps the shift below from wrapping,
        // since C# masks a uint shift count to its low five bits (1U << 32 would equal 1U).
        if (bitPos < 0 || bitPos > 31)
            return false;

        // Example: bit 13 gives mask 0x2000; with ParsedValue 0x2001 both bit 0 and bit 13 read as
        // set.
        var bitMask = 1U << bitPos;
        return (ParsedValue & bitMask) != 0;
    }
    /// <summary>
    /// 解析得到的状态位图
    /// </summary>
    private uint ParsedValue { get; set; }
    #endregion

    #region 方法-公共取状态信息  获取所有的描述
    /// <summary>
    /// 获取所有的描述
    /// </summary>
    public string GetAllStatusInformation()
    {
        // Lines are joined with line breaks but no break after the last, so an empty list gives an
        // empty string.
        StringBuilder sb = new StringBuilder();
        List<string> allStatusInformationList = GetAllStatusInformationList();
        for (int i = 0; i < allStatusInformationList.Count; i++)
        {
            if (i < allStatusInformationList.Count - 1)
                sb.AppendLine(allStatusInformationList[i]);
            else
                sb.Append(allStatusInformationList[i]);
        }
        return sb.ToString();
    }
    /// <summary>
    /// 获取所有的描述
    /// </summary>
    public List<string> GetAllStatusInformationList()
    {
        // The ON/OFF bits 3..6 are always listed, whether on or off; all other bits are listed
        // only when set, so clear YES/NO flags never appear. Example: value 0x1 lists "System
        // Idle: YES" followed by the four ON/OFF lines.
        List<string> list = new();
        for (int i = LowestIndex; i <= HighestIndex; i++)
        {
            if (i <= ONOFFStatusEndIndex && i >= ONOFFStatusStartIndex)
            {//描述是 ON/Off
                list.Add(GetInformationByBitPos(i));
            }
            else if (GetStatusByBitPosition(i))
            {//描述是 YES/NO
                list.Add(GetInformationByBitPos(i));
            }

        }
        return list;
    }
    #endregion

    #region 实现抽象方法或重写虚方法
    /// <summary>
    /// This status reply carries no outgoing parameters.
    /// </summary>
    public override string[] GetParameterValues() => Array.Empty<string>();

    /// <summary>
    /// 解析状态位图
    /// </summary>
    protected override bool Parse()
    {
        // Exactly one parameter is expected; any other count leaves ParsedValue unchanged and
        // reports failure.
        if (ResponseParameters == null || ResponseParameters.Length != 1)
            return false;

        // The parameter is read as a hexadecimal unsigned integer; a non-hex text, a sign or a value above
        // FFFFFFFF fails TryParse and leaves the previous bitmap in place.
        bool parsed = uint.TryParse(ResponseParameters[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value);
        if (!parsed)
            return false;
        else
        {
            ParsedValue = value;
            return true;
        }
    }

    /// <summary>
    /// 是给显示面板看的
    /// </summary>
    /// <returns></returns>
    public override string ToString() => ToStringForStatusPanel();

    /// <summary>
    /// 是给显示面板看的
    /// </summary>
    /// <returns></returns>
    public string ToStringForStatusPanel(int padRightNumber = 20)
    {
        // Each field is padded to padRightNumber columns, or twice that when the text already
        // reaches the width, so long labels still line up on a doubled grid. Example with 20: "ADC
        // Failed: NO" (14 chars) pads to 20, while "Lamp Drive V./C. Failed: YES" (28) pads to 40.
        StringBuilder sb = new StringBuilder();
//第1行
        sb.Append((Idle_00String ?? "").PadRight(Idle_00String.Length < padRightNumber ? padRightNumber : padRightNumber * 2));
        sb.Append((AD24Sampling_01String ?? "").PadRight(AD24Sampling_01String.Length < padRightNumber ? padRightNumber : padRightNumber * 2));
        sb.Append((WaterDetectTimeOut_02String ?? "").PadRight(WaterDetectTimeOut_02String.Length < padRightNumber ? padRightNumber : padRightNumber * 2));
//第2行
        sb.Append((TrapStatus_03String ?? "").PadRight(TrapStatus_03String.Length < padRightNumber ? padRightNumber : padRightNumber * 2));
        sb.Append((PyroStatus_04String ?? "").PadRight(PyroStatus_04String.Length < padRightNumber ? padRightNumber : padRightNumber * 2));
        sb.Append((GCStatus_05String ?? "").PadRight(GCStatus_05String.Length < padRightNumber ? padRightNumber : padRightNumber * 2));
//第3行
        sb.Append((HeatedPlateStatus_06String ?? "").PadRight(HeatedPlateStatus_06String.Length < padRightNumber ? padRightNumber : padRightNumber * 2));
        sb.Append((ADCFailed_07String ?? "").PadRight(ADCFailed_07String.Length < padRightNumber ? padRightNumber : padRightNumber * 2));
        // Bits 8..10, 12, 18 and 21..31 are left off the panel; the lines here pick only the named
        // hardware flags.
        sb.Append((WaterDetected_11String ?? "").PadRight(WaterDetected_11String.Length < padRightNumber ? padRightNumber : padRightNumber * 2));
//第4行
        sb.Append((PowerDown_13String ?? "").PadRight(PowerDown_13String.Length < padRightNumber ? padRightNumber : padRightNumber * 2));
        sb.Append((LampTemperatureFailed_14String ?? "").PadRight(LampTemperatureFailed_14String.Length < padRightNumber ? padRightNumber : padRightNumber * 2));
        sb.Append((LampDriveVoltageOrCurrentFailed_15String ?? "").PadRight(LampDriveVoltageOrCurrentFailed_15String.Length < padRightNumber ? padRightNumber : padRightNumber * 2));
//第5行

        sb.Append((LampDoutFailed_16String ?? "").PadRight(LampDoutFailed_16String.Length < padRightNumber ? padRightNumber : padRightNumber * 2));
        sb.Append((SystemIsWarmingUp_17String ?? "").PadRight(SystemIsWarmingUp_17String.Length < padRightNumber ? padRightNumber : padRightNumber * 2));
        sb.Append((PressureSensorFailed_19String ?? "").PadRight(PressureSensorFailed_19String.Length < padRightNumber ? padRightNumber : padRightNumber * 2));
//第6行

        sb.Append((StepperMotorFailed_20String ?? "").PadRight(StepperMotorFailed_20String.Length < padRightNumber ? padRightNumber : padRightNumber * 2));

        // The "rows" are only groupings in this method; no line breaks are emitted, so wrapping
        // depends on the panel width.
        return sb.ToString();
    }
    #endregion

    #region 构造函数
    public StatusReturn2700_24_CurrentStatus() : base()
    {
        // SetCount makes the list 32 long at once so the span can be written by index; the table
        // must keep one entry per bit 0..31 or GetInformationByBitPos will index past the end.
        const int capacity = 32;
        List<string> list = new(capacity);
        CollectionsMarshal.SetCount(list, capacity);
        Span<string> span = CollectionsMarshal.AsSpan(list);
        span[LowestIndex] = "System Idle";
        span[1] = "AD24 Sampling";
        span[2] = "Water Detect Timeout";
        span[3] = "Trap";
        span[4] = "Pyro";
        span[5] = "GC";
        span[6] = "Hotplate";
        span[7] = "ADC Failed";
        span[8] = "N/A";
        span[9] = "N/A";
        span[10] = "N/A";
        span[11] = "Water Detected";
        span[12] = "Reserved";
        span[13] = "Power Down";
        span[14] = "Lamp Temp. Failed";
        span[15] = "Lamp Drive V./C. Failed";
        span[16] = "Lamp Dout Failed";
        span[17] = "System is Warming Up";
        span[18] = "N/A";
        span[19] = "Pressure Sensor Failed";
        span[20] = "Stepper Motor Failed";
        span[21] = "N/A";
        span[22] = "N/A";
        span[23] = "N/A";
        span[24] = "Port Input Bit 1";
        span[25] = "Port Input Bit 2";
        span[26] = "Port Input Bit 3";
        span[27] = "Port Input Bit 4";
        span[28] = "Port Input Bit 5";
        span[29] = "Port Input Bit 6";
        span[30] = "N/A";
        span[31] = "N/A";
        _InformationStringsOfStatus = list;
    }

    /// <summary>
    /// Same bit-name table as the parameterless constructor; the three copies must be kept
    /// identical.
    /// </summary>
    public StatusReturn2700_24_CurrentStatus(string resBody, DeviceTypeIdentity deviceTypeIdentity) : base(resBody, false, deviceTypeIdentity)
    {
        const int capacity = 32;
        List<string> list = new(capacity);
        CollectionsMarshal.SetCount(list, capacity);
        Span<string> span = CollectionsMarshal.AsSpan(list);
        span[LowestIndex] = "System Idle";
        span[1] = "AD24 Sampling";
        span[2] = "Water Detect Timeout";
        span[3] = "Trap";
        span[4] = "Pyro";
        span[5] = "GC";
        span[6] = "Hotplate";
        span[7] = "ADC Failed";
        span[8] = "N/A";
        span[9] = "N/A";
        span[10] = "N/A";
        span[11] = "Water Detected";
        span[12] = "Reserved";
        span[13] = "Power Down";
        span[14] = "Lamp Temp. Failed";
        span[15] = "Lamp Drive V./C. Failed";
        span[16] = "Lamp Dout Failed";
        span[17] = "System is Warming Up";
        span[18] = "N/A";
        span[19] = "Pressure Sensor Failed";
        span[20] = "Stepper Motor Failed";
        span[21] = "N/A";
        span[22] = "N/A";
        span[23] = "N/A";
        span[24] = "Port Input Bit 1";
        span[25] = "Port Input Bit 2";
        span[26] = "Port Input Bit 3";
        span[27] = "Port Input Bit 4";
        span[28] = "Port Input Bit 5";
        span[29] = "Port Input Bit 6";
        span[30] = "N/A";
        span[31] = "N/A";
        _InformationStringsOfStatus = list;
    }

    /// <summary>
    /// Same bit-name table as the other constructors; edit all three together.
    /// </summary>
    public StatusReturn2700_24_CurrentStatus(byte[] resBody, DeviceTypeIdentity deviceTypeIdentity) : base(resBody, false, deviceTypeIdentity)
    {
        const int capacity = 32;
        List<string> list = new(capacity);
        CollectionsMarshal.SetCount(list, capacity);
        Span<string> span = CollectionsMarshal.AsSpan(list);
        span[LowestIndex] = "System Idle";
        span[1] = "AD24 Sampling";
        span[2] = "Water Detect Timeout";
        span[3] = "Trap";
        span[4] = "Pyro";
        span[5] = "GC";
        span[6] = "Hotplate";
        span[7] = "ADC Failed";
        span[8] = "N/A";
        span[9] = "N/A";
        span[10] = "N/A";
        span[11] = "Water Detected";
        span[12] = "Reserved";
        span[13] = "Power Down";
        span[14] = "Lamp Temp. Failed";
        span[15] = "Lamp Drive V./C. Failed";
        span[16] = "Lamp Dout Failed";
        span[17] = "System is Warming Up";
        span[18] = "N/A";
        span[19] = "Pressure Sensor Failed";
        span[20] = "Stepper Motor Failed";
        span[21] = "N/A";
        span[22] = "N/A";
        span[23] = "N/A";
        span[24] = "Port Input Bit 1";
        span[25] = "Port Input Bit 2";
        span[26] = "Port Input Bit 3";
        span[27] = "Port Input Bit 4";
        span[28] = "Port Input Bit 5";
        span[29] = "Port Input Bit 6";
        span[30] = "N/A";
        span[31] = "N/A";
        _InformationStringsOfStatus = list;
    }
    #endregion
}
