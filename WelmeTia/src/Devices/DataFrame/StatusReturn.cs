/*
 * Parses a device status reply and can turn it back into strings. A derived constructor passes the
 * raw reply, as bytes or as text, together with a writable flag and a device identity. The base
 * splits the text on commas into ResponseParameters and at once calls the derived Parse, whose
 * result is what IsValid later reports. Derived classes fill their properties from
 * ResponseParameters inside Parse and may turn them back into strings through GetParameterValues.
 * The shared static helpers convert parity, stop bits, booleans and doubles to and from the short
 * text tokens used in replies.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO.Ports;
using System.Text;
using WelmeTia.Devices.CustomEditors_SyncFusion;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.DataFrame
{
    [System.ComponentModel.Editor(
    typeof(double), typeof(Obsolete_DoubleType_Editor))]
    public abstract class StatusReturn : ICloneable
    {
        public const int DigitsForAngleDegree = 2;
        public const int DigitsForTemperature = 2;
        public const int DigitsForVoltage = 2;
        public const int DigitsForCurrent = 2;
        public const int DigitsForPressure = 2;
        public const int DigitsForOther = 2;
        public const int DigitsForPercent = 2;
        public const int MaxPWMLevelForHeaterA = 25;
        public const int MaxPWMLevelForHeaterB = 25;
        public const int MaxPWMLevel = 254;
        public const string SerialPortHasFlowControl = "1";
        public const string SerialPortNoFlowControl = "0";

        protected abstract bool Parse();
        public abstract string[] GetParameterValues();

        [LiteDB.BsonIgnore]
        public static bool UsingGroupSeparatorForDoubleToString { get { return false; } }

        /// <summary>
        /// Holds a single-space entry until InnerParse replaces it; an instance built with the
        /// parameterless constructor keeps it and is never parsed.
        /// </summary>
        protected string[] ResponseParameters { get; set; } = [" "];
        [Editable(false)]
        protected bool Writable { get; init; }
        [Editable(false)]
        protected bool _IsValid { get; set; }

        [Editable(false)]
        [System.ComponentModel.Browsable(false)]
        public DeviceTypeIdentity DeviceTypeIdentity { get; protected set; }


        /// <summary>
        /// Runs no parsing, so _IsValid stays false and IsValid returns false.
        /// </summary>
        protected StatusReturn()
        {
        }

        protected StatusReturn(
            byte[] responseBody
            , bool writable
            , DeviceTypeIdentity deviceTypeIdentity)
        {
            // The identity is assigned before InnerParse so Parse can read it, while Writable is
            // assigned only after parsing, so Parse still sees its default false.
            this.DeviceTypeIdentity = deviceTypeIdentity;
            InnerParse(System.Text.Encoding.Default.GetString(responseBody));
            this.Writable = writable;
        }

        protected StatusReturn(
            string responseBody
            , bool writable
            , DeviceTypeIdentity deviceTypeIdentity)
        {
            this.DeviceTypeIdentity = deviceTypeIdentity;
            InnerParse(responseBody);
            this.Writable = writable;
        }

        /// <summary>
        /// C# runs a derived class's property initializers before this base constructor, so derived
        /// defaults are already in place and Parse only overwrites what it reads. Empty entries are
        /// dropped, so "2714,,A,B" yields three entries and a Parse that needs four fields fails.
        /// </summary>
        private void InnerParse(string responseBody)
        {
            ResponseParameters = responseBody.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries);
            _IsValid = Parse();
        }

        protected static double MFC_MaxCapacity
        {
            get
            {
                return 500;
            }
        }

        /// <summary>
        /// Maps "N", "E" and "O" to a parity; any other token, including lowercase or null, falls
        /// back to None.
        /// </summary>
        protected static System.IO.Ports.Parity StringToParity(string input)
        {
            switch (input)
            {
                case "N":
                    return System.IO.Ports.Parity.None;
                case "E":
                    return System.IO.Ports.Parity.Even;
                case "O":
                    return System.IO.Ports.Parity.Odd;
                default:
                    return System.IO.Ports.Parity.None;
            }
        }

        /// <summary>
        /// Inverse of StringToParity; Mark and Space have no token of their own and are written as
        /// "N".
        /// </summary>
        protected static string ParityToString(System.IO.Ports.Parity parity)
        {
            switch (parity)
            {
                case System.IO.Ports.Parity.None:
                    return "N";
                case System.IO.Ports.Parity.Even:
                    return "E";
                case System.IO.Ports.Parity.Odd:
                    return "O";
                default:
                    return "N";
            }
        }

        protected static System.IO.Ports.StopBits StringTpStopBits(string input)
        {
            switch (input)
            {
                case "1":
                    return System.IO.Ports.StopBits.One;
                case "2":
                    return System.IO.Ports.StopBits.Two;
                default:
                    return System.IO.Ports.StopBits.One;
            }
        }

        /// <summary>
        /// Any value other than One, including OnePointFive and None, is written as "2".
        /// </summary>
        protected static string StopBitsToString(System.IO.Ports.StopBits stopBits)
        {
            return stopBits == System.IO.Ports.StopBits.One ? "1" : "2";
        }

        /// <summary>
        /// Builds a format such as "F2" and applies the invariant culture, so the decimal point is
        /// always '.'. For example, 3.14159 with 2 digits gives "3.14", and a negative digit count
        /// is treated as 0, giving "3".
        /// </summary>
        protected static string DoubleToString(double input, int numberOfDecimalDigits)
        {
            if (numberOfDecimalDigits < 0)
                numberOfDecimalDigits = 0;
            return input.ToString(DoubleToStringFormatChar + numberOfDecimalDigits, System.Globalization.CultureInfo.InvariantCulture);
        }

        protected static string BoolToIntString(bool input)
        {
            return input ? "1" : "0";
        }

        protected static string BoolToString(bool input)
        {
            return input ? "ON" : "OFF";
        }

        protected static int BoolWriteBack(bool input)
        {
            return input ? 1 : 0;
        }

        /// <summary>
        /// Only exactly 1 counts as true; 0, 2 and -1 all give false.
        /// </summary>
        protected static bool IntToBool(int input)
        {
            return input == 1 ? true : false;
        }

        /// <summary>
        /// Always "F", because UsingGroupSeparatorForDoubleToString returns false; "N" would add
        /// group separators as in "1,234.00".
        /// </summary>
        [LiteDB.BsonIgnore]
        public static string DoubleToStringFormatChar
        {
            get 
            {
                return UsingGroupSeparatorForDoubleToString ? "N" : "F";
            }
        }

        /// <summary>
        /// If the serial number of the devices is less than 4 digits, its prefix will be
        /// 0's to let the length of the serial number be 4
        /// </summary>
        public static string FormatSerialNumber(string oriSN)
        {
            // Null, empty or whitespace-only input gives an empty string, and input of four or
            // more characters is returned unchanged, so "27" becomes "0027" and "12345" stays
            // "12345".
            if (!string.IsNullOrWhiteSpace(oriSN))
            {
                oriSN = oriSN.ToString();
                switch (oriSN.Length)
                {
                    case 3:
                        return "0" + oriSN;
                    case 2:
                        return "00" + oriSN;
                    case 1:
                        return "000" + oriSN;
                }
                return oriSN;
            }
            return string.Empty;
        }

        public bool IsValid()
        {
            return _IsValid;
        }

        public override string ToString()
        {
            return string.Empty;
        }


        /// <summary>
        /// MemberwiseClone copies fields shallowly, so the response array is cloned separately to
        /// keep the two instances from sharing it. Parse then rebuilds the copy's parsed properties
        /// from that array; its return value is discarded, so the copy keeps the source's _IsValid.
        /// </summary>
        public virtual object Clone()
        {
            var deepCopied = (StatusReturn)MemberwiseClone();
            deepCopied.ResponseParameters = (string[])this.ResponseParameters.Clone();
            deepCopied.Parse();
            return deepCopied;
        }
        

    }




}
