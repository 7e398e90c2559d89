/*
 * Six StatusReturn subclasses each decode one comma-separated device reply that has a fixed number
 * of fields. The base constructor splits the reply and calls Parse, which checks the field count,
 * copies the fields into properties and returns the validity flag. A numeric field that fails
 * int.TryParse leaves its property at the default while Parse still returns true, except in
 * StatusReturn2600_02_MainPortChar, where it makes Parse fail. Flags are set only by the exact
 * token "Y". StatusReturn2600_03_AuxPortChar and StatusReturn2600_05_PWMHeaterMaxLimits pass
 * writable true, expose clamping display setters over protected backing values, and emit those
 * values from GetParameterValues in the order Parse reads them; the other classes return an empty
 * array.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO.Ports;
using System.Linq;

using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.DataFrame
{
    #region 2600

    /// <summary>
    /// Generate By COM Port
    /// </summary>
    public class StatusReturn2600_01_GeneralDevice : StatusReturn
    {
        /// <summary>
        /// Passes writable false; the reply is parsed inside the base constructor, so the
        /// properties are already filled when this constructor returns.
        /// </summary>
        public StatusReturn2600_01_GeneralDevice(
            byte[] input
          , DeviceTypeIdentity deviceTypeIdentity)
            : base(input, false, deviceTypeIdentity)
        {
        }

        public StatusReturn2600_01_GeneralDevice(
            string input
          , DeviceTypeIdentity deviceTypeIdentity)
            : base(input, false, deviceTypeIdentity)
        {
        }

        [Display(Name = "Serial Number", Description = "Serial Number")]
        public string SerialNumber { get; private set; } = string.Empty;

        [Display(Name = "Firmware Revision", Description = "Firmware Revision")]
        public string FirmwareRevision { get; private set; } = string.Empty;

        /// <summary>
        /// None from S/N 2714 on
        /// 
        /// ANALYSIS ANALYZER
        /// TOC TOC
        /// TN TN
        /// TIC TIC
        /// TD TC
        /// TC TD
        /// SA SA
        /// ONASIS ONASIS
        /// POMPEII POMPEII
        /// Z Z
        /// 
        /// Default ASCII code for ';' is 59
        /// </summary>
        [Display(Name = "Device Code", Description = "Device Code")]
        public string DeviceCode { get; private set; } = string.Empty;

        [Display(Name = "Escape Code", Description = "Escape Code")]
        public string EscapeCode { get; private set; } = string.Empty;

        public override string[] GetParameterValues()
        {
            return new string[] { };
        }


        /// <summary>
        /// Needs exactly four fields, with the last three not blank. Empty entries are already
        /// removed by the split, so a blank here is a whitespace-only field such as " ". The first
        /// field is padded to four characters, so "27" becomes "0027", and on failure every
        /// property stays string.Empty.
        /// </summary>
        protected override bool Parse()
        {
            if (this.ResponseParameters != null && this.ResponseParameters.Length == 4 &&
                !string.IsNullOrWhiteSpace(this.ResponseParameters[1]) &&
                !string.IsNullOrWhiteSpace(this.ResponseParameters[2]) &&
                !string.IsNullOrWhiteSpace(this.ResponseParameters[3]))
            {
                SerialNumber = FormatSerialNumber(this.ResponseParameters[0]);
                FirmwareRevision = this.ResponseParameters[1];
                DeviceCode = this.ResponseParameters[2];
                EscapeCode = this.ResponseParameters[3];
                return true;
            }
            return false;
        }
    }

    public class StatusReturn2600_02_MainPortChar : StatusReturn
    {
        public StatusReturn2600_02_MainPortChar(
            byte[] input
          , DeviceTypeIdentity deviceTypeIdentity)
            : base(input, false, deviceTypeIdentity)
        {
        }

        public StatusReturn2600_02_MainPortChar(
            string input
          , DeviceTypeIdentity deviceTypeIdentity)
            : base(input, false, deviceTypeIdentity)
        {
        }

        /// <summary>
        /// Most Newer COM Device use 115200
        /// Some Older COM Device (Includring MTIC) use 19200
        /// S/N 2714 to  S/N 2719 use 115200
        /// </summary>
        [Display(Name = "Main COM Port Baud Rate", Description = "Main COM Port Baud Rate")]
        public int MainCOMPort_BaudRate { get; private set; } = 19200;

        /// <summary>
        /// Returns no values; only the writable classes in this file emit their fields.
        /// </summary>
        public override string[] GetParameterValues()
        {
            return new string[] { };
        }

        /// <summary>
        /// Response Body
        /// 1+4
        /// </summary>
        protected override bool Parse()
        {
            // Accepts either one field or four, but only the first is read. "115200" sets the baud
            // rate, while a non-integer such as "fast" makes Parse return false and leaves the
            // default 19200.
            if (this.ResponseParameters != null && (this.ResponseParameters.Length == 1 || this.ResponseParameters.Length == 4))
            {
                int iValueBuffer;
                if (int.TryParse(this.ResponseParameters[0], out iValueBuffer))
                {
                    MainCOMPort_BaudRate = iValueBuffer;
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// After S/N 2714
    /// </summary>
    public class StatusReturn2600_03_AuxPortChar : StatusReturn
    {
        /// <summary>
        /// Passes writable true, unlike the replies above that are built read-only.
        /// </summary>
        public StatusReturn2600_03_AuxPortChar(
            byte[] input
          , DeviceTypeIdentity deviceTypeIdentity)
            : base(input, true, deviceTypeIdentity)
        {
        }

        public StatusReturn2600_03_AuxPortChar(
            string input
          , DeviceTypeIdentity deviceTypeIdentity)
            : base(input, true, deviceTypeIdentity)
        {
        }

        /// <summary>
        /// 2400, 4800, 9600, 19200, 38400, 57600, 115200 (bits/sec)from S/N 3239 on
        /// 9600, 19200, 38400, 57600, 115200 (bits/sec) from S/N 2714 to S/N 3238
        /// </summary>
        protected int AuxCOMPort_BaudRate_DeviceActual { get; private set; } = 9600;
        /// <summary>
        /// Casts the stored int to the BaudRate enum and back, so a device value with no matching
        /// member still round-trips as the same number.
        /// </summary>
        [Display(Name = "Aux COM Port Baud Rate (2400 - 115200)", Description = "Aux COM Port Baud Rate (2400 - 115200)")]
        public IO.Ports.SerialPort.BaudRate AuxCOMPort_BaudRate_Display
        {
            get
            {
                return (IO.Ports.SerialPort.BaudRate)AuxCOMPort_BaudRate_DeviceActual;
            }
            set
            {
                AuxCOMPort_BaudRate_DeviceActual = (int)value;
            }
        }

        /// <summary>
        /// None , Odd , Even
        /// </summary>
        [Display(Name = "Aux COM Port Parity", Description = "Aux COM Port Parity")]
        public System.IO.Ports.Parity AuxCOMPort_Parity { get; set; }

        /// <summary>
        /// Up to 5 - 8 from S/N 4160 on
        /// All of the options for up to 2590 on
        /// </summary>
        protected int AuxCOMPort_DataBits_DeviceActual { get; private set; } = 8;
        [Display(Name = "Aux COM Port Data Bits (5 - 8)", Description = "Aux COM Port Data Bits (5 - 8)")]
        public int AuxCOMPort_DataBits_Display
        {
            get
            {
                return AuxCOMPort_DataBits_DeviceActual;
            }
            // Clamps to 5-8, so 9 becomes 8 and 4 becomes 5. Parse writes the backing value
            // directly, so a device-reported value outside this range is kept as reported.
            set
            {
                if (value < 5)
                    value = 5;
                if (value > 8)
                    value = 8;
                AuxCOMPort_DataBits_DeviceActual = value;
            }
        }

        /// <summary>
        /// 1 or 2 stop bit from S/N 2714 on
        /// </summary>
        [Display(Name = "Aux COM Port Stop Bits", Description = "Aux COM Port Stop Bits")]
        public System.IO.Ports.StopBits AuxCOMPort_StopBits { get; set; } = StopBits.One;

        /// <summary>
        /// Emits baud, parity token, data bits and stop-bit token in the order Parse reads them,
        /// for example "19200", "E", "8", "1", so a parsed reply maps back to the same four fields.
        /// </summary>
        public override string[] GetParameterValues()
        {
            return new List<string>()
            {
                this.AuxCOMPort_BaudRate_DeviceActual.ToString(),
                StatusReturn.ParityToString(this.AuxCOMPort_Parity),
                this.AuxCOMPort_DataBits_DeviceActual.ToString(),
                StatusReturn.StopBitsToString(this.AuxCOMPort_StopBits),
            }.ToArray();
        }

        /// <summary>
        /// Requires exactly four fields and returns true whenever the count matches. An unparsable
        /// baud or data-bit field keeps the current value (9600 and 8 by default), and unknown
        /// parity or stop-bit tokens become None and One.
        /// </summary>
        protected override bool Parse()
        {
            if (this.ResponseParameters != null && this.ResponseParameters.Length == 4)
            {
                int inputInteger;
                if (int.TryParse(ResponseParameters[0], out inputInteger))
                    this.AuxCOMPort_BaudRate_DeviceActual = inputInteger;
                this.AuxCOMPort_Parity = StringToParity(this.ResponseParameters[1]);
                if (int.TryParse(this.ResponseParameters[2], out inputInteger))
                    this.AuxCOMPort_DataBits_DeviceActual = inputInteger;
                this.AuxCOMPort_StopBits = StringTpStopBits(this.ResponseParameters[3]);
                return true;
            }
            return false;
        }
    }

    public class StatusReturn2600_04_MainPortCharMisc : StatusReturn
    {
        public StatusReturn2600_04_MainPortCharMisc(
            byte[] input
          , DeviceTypeIdentity deviceTypeIdentity)
            : base(input, false, deviceTypeIdentity)
        {
        }

        public StatusReturn2600_04_MainPortCharMisc(
            string input
          , DeviceTypeIdentity deviceTypeIdentity)
            : base(input, false, deviceTypeIdentity)
        {
        }

        /// <summary>
        /// From S/N 2714 on
        /// 10 ms for Onasis or above
        /// 100 ms for Pompeii or above
        /// 50 ms for TOCTN
        /// </summary>
        [Display(Name = "Main COM Port Idle Time", Description = "Main COM Port Idle Time")]
        public int MainCOMPort_IdleTime { get; private set; }

        /// <summary>
        /// From S/N 2714 on
        /// 1 ms for Onasis or above
        /// 13 ms for TOCTN
        /// </summary>
        [Display(Name = "Main COM Port Response Delay", Description = "Main COM Port Response Delay")]
        public int MainCOMPort_ResponseDelay { get; private set; }

        [Display(Name = "Main COM Port Checksum Activated", Description = "Main COM Port Checksum Activated")]
        public bool MainCOMPort_ChecksumActivated { get; private set; }

        public override string[] GetParameterValues()
        {
            return new string[] { };
        }

        protected override bool Parse()
        {
            // Needs exactly three fields. Idle time and response delay keep 0 when their fields
            // are not integers, and the checksum is on only for the case-sensitive token "Y".
            if (this.ResponseParameters != null && this.ResponseParameters.Length == 3)
            {
                int inputInteger;
                if (int.TryParse(ResponseParameters[0], out inputInteger))
                    MainCOMPort_IdleTime = inputInteger;
                if (int.TryParse(ResponseParameters[1], out inputInteger))
                    MainCOMPort_ResponseDelay = inputInteger;
                MainCOMPort_ChecksumActivated = this.ResponseParameters[2] == "Y";
                return true;
            }
            return false;
        }
    }

    public class StatusReturn2600_05_PWMHeaterMaxLimits : StatusReturn
    {
        /// <summary>
        /// Upper clamp for both heater time setters; the trigger-level setters clamp instead to
        /// 1..MaxPWMLevel, which is 254.
        /// </summary>
        public const int MaxHeaterTimeConst = 3000;
        /// <summary>
        /// These defaults are the values held before Parse runs and the values kept when a field
        /// fails to parse.
        /// </summary>
        public const int MaxHeaterATimeDefaultConst = 32;
        public const int MaxHeaterBTimeDefaultConst = 32;
        public const int HeaterA_ActiveTriggerLevelDefaultConst = 50;
        public const int HeaterB_ActiveTriggerLevelDefaultConst = 50;

        public StatusReturn2600_05_PWMHeaterMaxLimits(
            byte[] input
          , DeviceTypeIdentity deviceTypeIdentity)
            : base(input, true, deviceTypeIdentity)
        {
        }

        public StatusReturn2600_05_PWMHeaterMaxLimits(
            string input
          , DeviceTypeIdentity deviceTypeIdentity)
            : base(input, true, deviceTypeIdentity)
        {
        }

        /// <summary>
        /// NOT from S/N 2421 (depadded to 0)
        /// Yes from S/N 2431 on (Actual Value)
        /// 3000 seconds is depadded to 0
        /// Main and Aux case for TiltSlide is 32 seconds
        /// </summary>
        protected int MaxHeaterATime_DeviceActual { get; private set; } = MaxHeaterATimeDefaultConst;
        [Display(Name = "Time Limit for Heater A (0 - 3000 sec.)", Description = "Time Limit for Heater A (0 - 3000 sec.)")]
        public int MaxHeaterATime_Display
        {
            get
            {
                return MaxHeaterATime_DeviceActual;
            }
            set
            {
                // Clamps to 0-3000, so 5000 stores 3000 and -5 stores 0.
                if (value < 0)
                    value = 0;
                if (value > MaxHeaterTimeConst)
                    value = MaxHeaterTimeConst;
                MaxHeaterATime_DeviceActual = value;
            }
        }

        /// <summary>
        /// Heater B counterpart of the A time limit, with the same default of 32 and the same
        /// 0-3000 clamp in its setter.
        /// </summary>
        protected int MaxHeaterBTime_DeviceActual { get; private set; } = MaxHeaterBTimeDefaultConst;
        [Display(Name = "Time Limit for Heater B (0 - 3000 sec.)", Description = "Time Limit for Heater B (0 - 3000 sec.)")]
        public int MaxHeaterBTime_Display
        {
            get
            {
                return MaxHeaterBTime_DeviceActual;
            }
            set
            {
                if (value < 0)
                    value = 0;
                if (value > MaxHeaterTimeConst)
                    value = MaxHeaterTimeConst;
                MaxHeaterBTime_DeviceActual = value;
            }
        }
        /// <summary>
        /// NOT from S/N 2421 (Actual Value)
        /// Yes from S/N 2431 on (depadded to 0, a device in WelmeTia writing 0 will set the value to 50 on device)
        /// Range from 1 to 254, defalut is 50 (Actual Value)
        /// Pompeii Complete case (Seri. No. 2643) is no support
        /// TiltSlide Complete case (Seri. No. 2550) is no support
        /// </summary>
        protected int HeaterA_ActiveTriggerLevel_DeviceActual { get; private set; } = HeaterA_ActiveTriggerLevelDefaultConst;
        [Display(Name = "Time Limit Trigger Threshold for Heater A (1 - 254)", Description = "Time Limit Trigger Threshold for Heater A (1 - 254)")]
        public int HeaterA_ActiveTriggerLevel_Display
        {
            get
            {
                return HeaterA_ActiveTriggerLevel_DeviceActual;
            }
            set
            {
                // Clamps to 1-254, so 0 becomes 1 and 300 becomes 254.
                if (value < 1)
                    value = 1;
                if (value > MaxPWMLevel)
                    value = MaxPWMLevel;
                HeaterA_ActiveTriggerLevel_DeviceActual = value;
            }
        }

        /// <summary>
        /// Heater B counterpart of the A trigger level, with the same default of 50 and the same
        /// 1-254 clamp.
        /// </summary>
        protected int HeaterB_ActiveTriggerLevel_DeviceActual { get; private set; } = HeaterB_ActiveTriggerLevelDefaultConst;
        [Display(Name = "Time Limit Trigger Threshold for Heater B (1 - 254)", Description = "Time Limit Trigger Threshold for Heater B (1 - 254)")]
        public int HeaterB_ActiveTriggerLevel_Display
        {
            get
            {
                return HeaterB_ActiveTriggerLevel_DeviceActual;
            }
            set
            {
                if (value < 1)
                    value = 1;
                if (value > MaxPWMLevel)
                    value = MaxPWMLevel;
                HeaterB_ActiveTriggerLevel_DeviceActual = value;
            }
        }

        /// <summary>
        /// Fields are read in the order A time, B time, A trigger, B trigger, the same order
        /// GetParameterValues emits. Each unparsable field keeps its current value (32, 32, 50, 50
        /// on a fresh instance), and parsed values are stored without the display clamps.
        /// </summary>
        protected override bool Parse()
        {
            /* Pompeii Complete case after Sequence Editor is added
             * 1 + 4
             * [0]2673
             * [1]0
             * [2]32
             * [3]32
             * Original Pompeii Complete case is 1+2
            */
            if (this.ResponseParameters != null && this.ResponseParameters.Length == 4)
            {  
                int inputInteger;
                if (int.TryParse(ResponseParameters[0], out inputInteger))
                    MaxHeaterATime_DeviceActual = inputInteger;
                if (int.TryParse(ResponseParameters[1], out inputInteger))
                    MaxHeaterBTime_DeviceActual = inputInteger;
                if (int.TryParse(ResponseParameters[2], out inputInteger))
                    HeaterA_ActiveTriggerLevel_DeviceActual = inputInteger;
                if (int.TryParse(ResponseParameters[3], out inputInteger))
                    HeaterB_ActiveTriggerLevel_DeviceActual = inputInteger;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Emits the four backing values in Parse order, giving "32", "32", "50", "50" for an
        /// instance that kept its defaults.
        /// </summary>
        public override string[] GetParameterValues()
        {
            return new List<string>
            {
                MaxHeaterATime_DeviceActual.ToString(),
                MaxHeaterBTime_DeviceActual.ToString(),
                HeaterA_ActiveTriggerLevel_DeviceActual.ToString(),
                HeaterB_ActiveTriggerLevel_DeviceActual.ToString(),
            }.ToArray();
        }
    }

    public class StatusReturn2600_06_WatchDog_DAC_Cal : StatusReturn
    {
        public StatusReturn2600_06_WatchDog_DAC_Cal(
            byte[] input
          , DeviceTypeIdentity deviceTypeIdentity)
            : base(input, false, deviceTypeIdentity)
        {
        }

        public StatusReturn2600_06_WatchDog_DAC_Cal(
            string input
          , DeviceTypeIdentity deviceTypeIdentity)
            : base(input, false, deviceTypeIdentity)
        {
        }

        /// <summary>
        /// Set only by Parse; the range in the display name is not enforced anywhere in this class.
        /// </summary>
        [Display(Name = "Watch Dog Timeout (0 - 200 sec.)", Description = "Watch Dog Timeout (0 - 200 sec.)")]
        public int WatchDogTimeout { get; private set; }

        [Display(Name = "DAC 1 Pump Scale (0 - 5000)", Description = "DAC 1 Pump Scale (0 - 5000)")]
        public int DAC1_PumpScale { get; private set; }

        [Display(Name = "DAC 2 MFC Scale (0 - 5000)", Description = "DAC 2 MFC Scale (0 - 5000)")]
        public int DAC2_MFCScale { get; private set; }

        [Display(Name = "DAC 1 Pump Offset", Description = "DAC 1 Pump Offset")]
        public int DAC1_PumpScale_Offset { get; private set; }

        [Display(Name = "DAC 2 MFC Offset", Description = "DAC 2 MFC Offset")]
        public int DAC2_MFCScale_Offset { get; private set; }

        [Display(Name = "Inhibit AD24", Description = "Inhibit AD24 ON/OFF")]
        public bool InhibitAD24 { get; private set; }

        public override string[] GetParameterValues()
        {
            return new string[] { };
        }


        /// <summary>
        /// Needs exactly six fields: watch dog timeout, pump scale, MFC scale, the two offsets,
        /// then the AD24 flag, which is on only for "Y". Integers that fail to parse keep 0.
        /// </summary>
        protected override bool Parse()
        {
            if (this.ResponseParameters != null &&
                this.ResponseParameters.Length == 6)
            {
                int inputInteger;
                if (int.TryParse(this.ResponseParameters[0], out inputInteger))
                    this.WatchDogTimeout = inputInteger;
                if (int.TryParse(this.ResponseParameters[1], out inputInteger))
                    this.DAC1_PumpScale = inputInteger;
                if (int.TryParse(this.ResponseParameters[2], out inputInteger))
                    this.DAC2_MFCScale = inputInteger;
                if (int.TryParse(this.ResponseParameters[3], out inputInteger))
                    this.DAC1_PumpScale_Offset = inputInteger;
                if (int.TryParse(this.ResponseParameters[4], out inputInteger))
                    this.DAC2_MFCScale_Offset = inputInteger;
                this.InhibitAD24 = this.ResponseParameters[5] == "Y";
                return true;
            }
            return false;
        }
    }

    #endregion

}
