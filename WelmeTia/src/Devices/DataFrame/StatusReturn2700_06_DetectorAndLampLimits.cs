/*
 * Holds the detector serial-port settings and lamp limit values that a device returns in one
 * status frame, and turns them to and from a 13-item string list. Parse reads ResponseParameters
 * by fixed index into the protected DeviceActual properties, and GetParameterValues writes those
 * same properties back out in the same order. The Display properties are the editable face of the
 * DeviceActual values and clamp what they are given, while Parse stores parsed values directly
 * without clamping. Stop bits and parity have no DeviceActual counterpart and are read and written
 * as is.
 */
using System.ComponentModel.DataAnnotations;
using System.IO.Ports;
using WelmeTia.IO.Ports;
using static WelmeTia.Devices.Types;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.DataFrame
{
    /// <summary>
    /// G - Get / Set Detector and Lamp Limits Command:
    /// </summary>
    /// <remarks>
    /// Protocol Hex Characters: F5 B0 06 FF (proLight_0.30 version V1.26 and beyond). These characters must be the first four
    /// character in the incomming frame. “F5 B0 06” are the frame identifiers. “FF” is the device ID number.
    /// Data Frame: 47 01 01 2D 01 9D 43 46 43 3C 0B B8 (proLight_0.30 version V1.26 and beyond).
    /// “47”(‘G’) tells us this is a ‘Get and Set’ command. “01” is the function number. “01” requests the read portion of the command.
    /// “2D”(‘-‘) tells us this is a ‘Set’ command in eight bit digital form. “01” is the function number.
    /// “9D 43” is the detetor com port baud rate set to “19200” using 2bit two’s-complement. “46 43 3C 0B “ are lamp
    /// override limit currently set in the device. “B8” is the checksum character.
    /// StatusReturn
    /// All statusReturns must contain the generic start of frame sequence: “F5 B0” and device type ID byte with a
    /// count byte for a total of 5 bytes.
    /// </remarks>
    public class StatusReturn2700_06_DetectorAndLampLimits : StatusReturn
    {
        #region Detector COM Port

        /// <summary>
        /// Starts as StopBits.One; Parse overwrites it with whatever StringTpStopBits returns for
        /// item 3.
        /// </summary>
        [Display(Name = "Detector COM Port Stop Bits", Description = "Detector COM Port Stop Bits")]
        public StopBits DetectotCOMPort_StopBits { get; set; } = StopBits.One;
        /// <summary>
        /// Default of 9600 stays in place until Parse reads a whole number from item 0; only the
        /// Display property below and Parse can change it.
        /// </summary>
        protected int DetectotCOMPort_BaudRate_DeviceActual { get; private set; } = 9600;
        /// <summary>
        /// Default of 8 stays until Parse reads item 2; Parse stores any integer here, so a reply
        /// of "9" is kept as 9 even though the Display setter would clamp it to 8.
        /// </summary>
        protected int DetectotCOMPort_DataBits_DeviceActual { get; private set; } = 8;
        #endregion Detector COM Port

        #region Constructor

        /// <summary>
        /// Both constructors pass the raw reply and true to the base class, which holds
        /// ResponseParameters for Parse to read.
        /// </summary>
        public StatusReturn2700_06_DetectorAndLampLimits(byte[] input, DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }
        public StatusReturn2700_06_DetectorAndLampLimits(string input, DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }

        #endregion Constructor

        #region Detector COM Port

        /// <summary>
        /// Exposes the stored integer rate as the BaudRate enum so it can be picked from a list.
        /// </summary>
        [Display(Name = "Detector COM Port Baud Rate (2400 - 115200)", Description = "Detector COM Port Baud Rate (2400 - 115200)")]
        public WelmeTia.IO.Ports.SerialPort.BaudRate DetectotCOMPort_BaudRate_Display
        {
            // The cast keeps the integer's value even when it matches no named BaudRate member, so
            // an unusual rate read from the device is not lost.
            get { return (WelmeTia.IO.Ports.SerialPort.BaudRate)DetectotCOMPort_BaudRate_DeviceActual; }
            // The enum's underlying integer is stored unchanged, so the enum values must equal the
            // rates sent to the device.
            set { DetectotCOMPort_BaudRate_DeviceActual = (int)value; }
        }

        /// <summary>
        /// Clamps rather than rejects: 4 becomes 5, 12 becomes 8, and 7 is stored as 7.
        /// </summary>
        [Display(Name = "Detector COM Port Data Bits (5 - 8)", Description = "Detector COM Port Data Bits (5 - 8)")]
        public int DetectotCOMPort_DataBits_Display
        {
            get { return DetectotCOMPort_DataBits_DeviceActual; }
            set
            {
                if (value < 5) value = 5;
                if (value > 8) value = 8;
                DetectotCOMPort_DataBits_DeviceActual = value;
            }
        }

        /// <summary>
        /// Has no default set here, so it holds the enum's zero value until Parse assigns it from
        /// item 1.
        /// </summary>
        [Display(Name = "Detector COM Port Parity", Description = "Detector COM Port Parity")]
        public Parity DetectotCOMPort_Parity { get; set; }

        #endregion Detector COM Port

        #region Override / Abstract Members

        /// <summary>
        /// Each lamp limit setter below only raises negative input to 0 and sets no upper bound; no
        /// setter compares a minimum with its maximum, so a minimum above its maximum is accepted.
        /// </summary>
        [Display(Name = "Lamp Voltage Maximum (0 - Undetermined) mV", Description = "Lamp Voltage Maximum (0 - Undetermined) mV")]
        public double LampVoltageMax_Display
        {
            get { return LampVoltageMax_DeviceActual; }
            set
            {
                if (value < 0) value = 0;
                LampVoltageMax_DeviceActual = value;
            }
        }
        [Display(Name = "Lamp Voltage Minimum (0 - Undetermined) mV", Description = "Lamp Voltage Minimum (0 - Undetermined) mV")]
        public double LampVoltageMin_Display
        {
            get { return LampVoltageMin_DeviceActual; }
            set
            {
                if (value < 0) value = 0;
                LampVoltageMin_DeviceActual = value;
            }
        }
        [Display(Name = "Lamp Current Minimum (0 - Undetermined) mA", Description = "Lamp Current Minimum (0 - Undetermined) mA")]
        public double LampCurrentMin_Display
        {
            get { return LampCurrentMin_DeviceActual; }
            set
            {
                if (value < 0) value = 0;
                LampCurrentMin_DeviceActual = value;
            }
        }
        [Display(Name = "Lamp Temperature Minimum (0 - Undetermined) °C", Description = "Lamp Temperature Minimum (0 - Undetermined) °C")]
        public double LampTemperatureMin_Display
        {
            get { return LampTemperatureMin_DeviceActual; }
            set
            {
                if (value < 0) value = 0;
                LampTemperatureMin_DeviceActual = value;
            }
        }
        [Display(Name = "Lamp Dout Minimum (0 - Undetermined) mV", Description = "Lamp Dout Minimum (0 - Undetermined) mV")]
        public double LampDoutMin_Display
        {
            get { return LampDoutMin_DeviceActual; }
            set
            {
                if (value < 0) value = 0;
                LampDoutMin_DeviceActual = value;
            }
        }
        /// <summary>
        /// Whole seconds only; -3 is stored as 0.
        /// </summary>
        [Display(Name = "Time Interval To Check Detector Value (0 - Undetermined) Sec.", Description = "Time Interval To Check Detector Value (0 - Undetermined) Sec.")]
        public int DetectorCheckTimeInterval_Display
        {
            get { return DetectorCheckTimeInterval_DeviceActual; }
            set
            {
                if (value < 0) value = 0;
                DetectorCheckTimeInterval_DeviceActual = value;
            }
        }
        [Display(Name = "Lamp Current Maximum (0 - Undetermined) mA", Description = "Lamp Current Maximum (0 - Undetermined) mA")]
        public double LampCurrentMax_Display
        {
            get { return LampCurrentMax_DeviceActual; }
            set
            {
                if (value < 0) value = 0;
                LampCurrentMax_DeviceActual = value;
            }
        }
        [Display(Name = "Lamp Temperature Maximum (0 - Undetermined) °C", Description = "Lamp Temperature Maximum (0 - Undetermined) °C")]
        public double LampTemperatureMax_Display
        {
            get { return LampTemperatureMax_DeviceActual; }
            set
            {
                if (value < 0) value = 0;
                LampTemperatureMax_DeviceActual = value;
            }
        }
        [Display(Name = "Lamp Dout Maximum (0 - Undetermined) mV", Description = "Lamp Dout Maximum (0 - Undetermined) mV")]
        public double LampDoutMax_Display
        {
            get { return LampDoutMax_DeviceActual; }
            set
            {
                if (value < 0) value = 0;
                LampDoutMax_DeviceActual = value;
            }
        }

        #region Device Actual Properties

        /// <summary>
        /// Setters are private, so the only ways to change these values are the Display setters
        /// above and Parse; all start at 0 until a reply is parsed.
        /// </summary>
        protected double LampVoltageMax_DeviceActual { get; private set; } = 0;
        protected double LampVoltageMin_DeviceActual { get; private set; } = 0;
        protected double LampCurrentMin_DeviceActual { get; private set; } = 0;
        protected double LampTemperatureMin_DeviceActual { get; private set; } = 0;
        protected double LampDoutMin_DeviceActual { get; private set; } = 0;
        protected int DetectorCheckTimeInterval_DeviceActual { get; private set; } = 0;
        protected double LampCurrentMax_DeviceActual { get; private set; } = 0;
        protected double LampTemperatureMax_DeviceActual { get; private set; } = 0;
        protected double LampDoutMax_DeviceActual { get; private set; } = 0;

        #endregion Device Actual Properties
        /// <summary>
        /// Emits the 13 values in the same order Parse reads them (baud, parity, data bits, stop
        /// bits, voltage max/min, current min, temperature min, Dout min, interval, current max,
        /// temperature max, Dout max), so any reordering must be made in both methods.
        /// </summary>
        public override string[] GetParameterValues()
        {
            // Integers use plain ToString, while each double goes through DoubleToString with 2
            // and the port enums through their own helpers.
            var result = new System.Collections.Generic.List<string>(
                new string[]
                {
                    DetectotCOMPort_BaudRate_DeviceActual.ToString(),
                ParityToString(DetectotCOMPort_Parity),
                    DetectotCOMPort_DataBits_DeviceActual.ToString(),
                    StopBitsToString(DetectotCOMPort_StopBits),
                    DoubleToString(LampVoltageMax_DeviceActual, 2),
                    DoubleToString(LampVoltageMin_DeviceActual, 2),
                    DoubleToString(LampCurrentMin_DeviceActual, 2),
                    DoubleToString(LampTemperatureMin_DeviceActual, 2),
                    DoubleToString(LampDoutMin_DeviceActual, 2),
                    DetectorCheckTimeInterval_DeviceActual.ToString(),
                    DoubleToString(LampCurrentMax_DeviceActual, 2),
                    DoubleToString(LampTemperatureMax_DeviceActual, 2),
                    DoubleToString(LampDoutMax_DeviceActual, 2)
                }
                );

            // A new array is built on each call, so callers may change it without touching this
            // object.
            return result.ToArray();
        }

        /// <summary>
        /// Returns false and changes nothing unless there are exactly 13 items; with 13 items it
        /// always returns true, even if some of them do not parse.
        /// </summary>
        protected override bool Parse()
        {
            if (ResponseParameters != null && ResponseParameters.Length == 13)
            {
                // A failed TryParse leaves the earlier value in place, for example the 9600
                // default, rather than writing 0.
                if (int.TryParse(ResponseParameters[0], out int test)) DetectotCOMPort_BaudRate_DeviceActual = test;
                // Unlike the numeric items, parity is assigned from the helper with no success
                // check.
                DetectotCOMPort_Parity = StringToParity(ResponseParameters[1]);
                if (int.TryParse(ResponseParameters[2], out test)) DetectotCOMPort_DataBits_DeviceActual = test;
                // Stop bits are likewise assigned from the helper with no success check.
                DetectotCOMPort_StopBits = StringTpStopBits(ResponseParameters[3]);
                // Doubles go through TryParseDoubleWithOrWithoutCulture, and an item that fails
                // leaves its limit at its previous value.
                if (StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[4], out double resultTest)) LampVoltageMax_DeviceActual = resultTest;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[5], out resultTest)) LampVoltageMin_DeviceActual = resultTest;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[6], out resultTest)) LampCurrentMin_DeviceActual = resultTest;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[7], out resultTest)) LampTemperatureMin_DeviceActual = resultTest;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[8], out resultTest)) LampDoutMin_DeviceActual = resultTest;
                // The interval is read with int.TryParse, so a reply such as "5.0" fails to parse
                // and leaves the earlier value in place.
                if (int.TryParse(ResponseParameters[9], out test)) DetectorCheckTimeInterval_DeviceActual = test;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[10], out resultTest)) LampCurrentMax_DeviceActual = resultTest;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[11], out resultTest)) LampTemperatureMax_DeviceActual = resultTest;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(ResponseParameters[12], out resultTest)) LampDoutMax_DeviceActual = resultTest;
                return true;
            }
            // Reached when ResponseParameters is null or holds any count other than 13; every
            // stored value is left as it was.
            return false;
        }

        #endregion Override / Abstract Members

    }
}
