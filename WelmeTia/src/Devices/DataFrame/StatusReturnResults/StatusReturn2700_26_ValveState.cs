/*
 * Holds the open/closed state of eleven valves read from a device response and presents it as
 * booleans, text and parameter strings. Parse checks that the response has exactly 19 parameters
 * and reads the first eleven, in order, into Valve_01 to Valve_11. GetValveStatus maps a one-based
 * index onto those properties. ValveOutputString pairs that state with a name from one of the two
 * static name lists. GetParameterValues writes the flags back out in the same valve order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.DataFrame.StatusReturnResults;

/// <summary>
/// Summary:  Get the valve states.                
/// Response: "1"(if valve is open) or "0"(if valve is closed) 
/// , this forms a string consisting of 11 1’s and 0’s. 
/// S(x) will represent the valve state for valve x. 
/// Example: S(1) = “1” means that valve 1 is open; S(3) = “0” means that valve 3 is closed. 
/// S(1)+S(2) will provide a string of 11 1’s and 0’s with each character in the string representing the valve states for valves 1 through 11, respectively. 
/// </summary>
public class StatusReturn2700_26_ValveState : StatusReturn
{

    /// <summary>
    /// Entry i-1 names valve i, so both name lists must keep eleven entries matching Valve_01 to
    /// Valve_11.
    /// </summary>
    private static List<string> _ValveFullNameList_2700 { get; } = new(11) { "Valve 01", "Valve 02", "Valve 03", "Valve 04", "Valve 05", "Valve 06", "Valve 07", "Valve 08", "Valve 09", "Valve 10", "Valve 11" };
    /// <summary>
    /// Same one-based order as the full names; NumberOfValves takes its count from this list.
    /// </summary>
    private static List<string> _ValveShortNameList_2700 { get; } = new(11) { "V1", "V2", "V3", "V4", "V5", "V6", "V7", "V8", "V9", "V10", "V11" };

    #region 公共方法 获取常量
    /// <summary>
    /// 获取阀门的全称 1开始
    /// <para>总数: NumberOfValves</para>
    /// </summary>
    public static List<string> GetValveFullNameList() => _ValveFullNameList_2700.ToList();

    /// <summary>
    /// 获取阀门的简称 1开始
    /// <para>总数: NumberOfValves</para>
    /// </summary>
    public static List<string> GetValveShortNameList() => _ValveShortNameList_2700.ToList();

    /// <summary>
    /// 阀门的总数
    /// </summary>
    public static int NumberOfValves => _ValveShortNameList_2700.Count;
    #endregion

    /// <summary>
    /// Parse sets this from the first response parameter. The matching String property is marked
    /// BsonIgnore, so LiteDB leaves it out, while the bool itself is not ignored.
    /// </summary>
    public bool Valve_01 { get; set; }
    /// <summary>
    /// truth
    /// </summary>
    [BsonIgnore]
    public string Valve_01String => BoolToString(Valve_01);

    /// <summary>
    /// Read from the second parameter; valves 3 to 11 follow the same pattern, each taking
    /// parameter index valve number minus one.
    /// </summary>
    public bool Valve_02 { get; set; }
    /// <summary>
    /// truth
    /// </summary>
    [BsonIgnore]
    public string Valve_02String => BoolToString(Valve_02);
    public bool Valve_03 { get; set; }
    /// <summary>
    /// truth
    /// </summary>
    [BsonIgnore]
    public string Valve_03String => BoolToString(Valve_03);
    public bool Valve_04 { get; set; }
    /// <summary>
    /// truth
    /// </summary>
    [BsonIgnore]
    public string Valve_04String => BoolToString(Valve_04);
    public bool Valve_05 { get; set; }
    /// <summary>
    /// truth
    /// </summary>
    [BsonIgnore]
    public string Valve_05String => BoolToString(Valve_05);
    public bool Valve_06 { get; set; }
    /// <summary>
    /// truth
    /// </summary>
    [BsonIgnore]
    public string Valve_06String => BoolToString(Valve_06);
    public bool Valve_07 { get; set; }
    /// <summary>
    /// truth
    /// </summary>
    [BsonIgnore]
    public string Valve_07String => BoolToString(Valve_07);
    public bool Valve_08 { get; set; }
    /// <summary>
    /// truth
    /// </summary>
    [BsonIgnore]
    public string Valve_08String => BoolToString(Valve_08);
    public bool Valve_09 { get; set; }
    /// <summary>
    /// truth
    /// </summary>
    [BsonIgnore]
    public string Valve_09String => BoolToString(Valve_09);
    public bool Valve_10 { get; set; }
    /// <summary>
    /// truth
    /// </summary>
    [BsonIgnore]
    public string Valve_10String => BoolToString(Valve_10);
    /// <summary>
    /// Parameter index 10 is the last one read; parameters 11 to 18 of the 19 go into no property.
    /// </summary>
    public bool Valve_11 { get; set; }
    /// <summary>
    /// truth
    /// </summary>
    [BsonIgnore]
    public string Valve_11String => BoolToString(Valve_11);

    #region constructor
    /// <summary>
    /// All eleven flags start false and keep that value until they are set or parsed.
    /// </summary>
    public StatusReturn2700_26_ValveState() : base() { }

    /// <summary>
    /// Passes the text response and device type to the base constructor; only Parse fills the valve
    /// flags.
    /// </summary>
    public StatusReturn2700_26_ValveState(string resBody, DeviceTypeIdentity deviceTypeIdentity) : base(resBody, false, deviceTypeIdentity) { }

    public StatusReturn2700_26_ValveState(byte[] resBody, DeviceTypeIdentity deviceTypeIdentity) : base(resBody, false, deviceTypeIdentity) { }
    #endregion

    #region 公共辅助函数
    /// <summary>
    /// 给出阀的一个标准输出；1开始
    /// </summary>
    /// <param name="valveOneBasedIndex">按照阀门的索引大于等于1</param>
    /// <param name="usingShortValveName"></param>
    /// <param name="padRight"></param>
    public string ValveOutputString(int valveOneBasedIndex, bool usingShortValveName = true, int padRight = 10)
    {
        // Accepts 1 to 11. Checking both list counts keeps either name lookup in range.
        if (valveOneBasedIndex >= 1 && valveOneBasedIndex <= _ValveFullNameList_2700.Count && valveOneBasedIndex <= _ValveShortNameList_2700.Count)
        {
            string toOutput = string.Empty;
            if (usingShortValveName)
            {
                // The index is one-based, so valve 3 reads entry 2, "V3".
                toOutput = _ValveShortNameList_2700[valveOneBasedIndex - 1] + ": "
                + BoolToString(GetValveStatus(valveOneBasedIndex));
                // Text shorter than padRight is padded to padRight; text that long or longer gets
                // five trailing spaces instead. Example: with padRight 10, a 7-character text
                // becomes 10 characters and a 12-character text becomes 17.
                return toOutput.PadRight(toOutput.Length < padRight ? padRight : toOutput.Length + 5);
            }
            else
            {
                toOutput = _ValveFullNameList_2700[valveOneBasedIndex - 1] + ": "
                + BoolToString(GetValveStatus(valveOneBasedIndex));
                return toOutput.PadRight(toOutput.Length < padRight ? padRight : toOutput.Length + 5);
            }
        }
        // An index out of range, including zero or a negative number, gives an empty string rather
        // than throwing.
        return string.Empty;
    }

    /// <summary>
    /// 给出阀的状态；1开始
    /// </summary>
    /// <param name="valveOneBasedIndex">按照阀门的索引大于等于1</param>
    public bool GetValveStatus(int valveOneBasedIndex)
    {
        // This is the same range check as in ValveOutputString, so any index valid here also has a
        // name in both lists.
        if (valveOneBasedIndex >= 1 && valveOneBasedIndex <= _ValveFullNameList_2700.Count && valveOneBasedIndex <= _ValveShortNameList_2700.Count)
        {
            // The mapping is spelled out because each flag is a separate property. The default arm
            // is reached only if the name lists grow past eleven entries.
            return valveOneBasedIndex switch
            {
                1 => Valve_01,
                2 => Valve_02,
                3 => Valve_03,
                4 => Valve_04,
                5 => Valve_05,
                6 => Valve_06,
                7 => Valve_07,
                8 => Valve_08,
                9 => Valve_09,
                10 => Valve_10,
                11 => Valve_11,
                _ => false,
            };
        }
        // An index out of range returns false, which a caller cannot tell apart from a closed
        // valve.
        return false;
    }
    #endregion

    #region 实现抽象方法或重写虚方法
    /// <summary>
    /// Returns eleven strings for valves 1 to 11, the order Parse reads them in. This is not the
    /// 19-parameter layout that Parse requires.
    /// </summary>
    public override string[] GetParameterValues()
        => (new List<string>
        {
            BoolToIntString(Valve_01),
            BoolToIntString(Valve_02),
            BoolToIntString(Valve_03),
            BoolToIntString(Valve_04),
            BoolToIntString(Valve_05),
            BoolToIntString(Valve_06),
            BoolToIntString(Valve_07),
            BoolToIntString(Valve_08),
            BoolToIntString(Valve_09),
            BoolToIntString(Valve_10),
            BoolToIntString(Valve_11),
        }).ToArray();

    /// <summary>
    /// 解析各阀门的开关状态
    /// </summary>
    protected override bool Parse()
    {
        // A null response or any count other than 19 fails the parse and leaves every flag
        // unchanged.
        if (ResponseParameters == null || ResponseParameters.Length != 19)
            return false;

        // Each entry is parsed on its own. A non-integer entry skips only that valve, which keeps
        // its previous value.
        if (int.TryParse(ResponseParameters[0], out int value1))
        {
            Valve_01 = IntToBool(value1);
        }
        if (int.TryParse(ResponseParameters[1], out int value2))
        {
            Valve_02 = IntToBool(value2);
        }
        if (int.TryParse(ResponseParameters[2], out int value3))
        {
            Valve_03 = IntToBool(value3);
        }
        if (int.TryParse(ResponseParameters[3], out int value4))
        {
            Valve_04 = IntToBool(value4);
        }
        if (int.TryParse(ResponseParameters[4], out int value5))
        {
            Valve_05 = IntToBool(value5);
        }
        if (int.TryParse(ResponseParameters[5], out int value6))
        {
            Valve_06 = IntToBool(value6);
        }
        if (int.TryParse(ResponseParameters[6], out int value7))
        {
            Valve_07 = IntToBool(value7);
        }
        if (int.TryParse(ResponseParameters[7], out int value8))
        {
            Valve_08 = IntToBool(value8);
        }
        if (int.TryParse(ResponseParameters[8], out int value9))
        {
            Valve_09 = IntToBool(value9);
        }
        if (int.TryParse(ResponseParameters[9], out int value10))
        {
            Valve_10 = IntToBool(value10);
        }
        if (int.TryParse(ResponseParameters[10], out int value11))
        {
            Valve_11 = IntToBool(value11);
        }
        // Returns true once the count check passes, even if every TryParse failed.
        return true;
    }
    #endregion
}
