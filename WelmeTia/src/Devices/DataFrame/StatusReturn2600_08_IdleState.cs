/*
 * Models the idle-state status frame of a 2600-family instrument and converts it both ways. Parse
 * fills typed properties from the base class's ResponseParameters strings, and GetParameterValues
 * rebuilds the string list from the same fields, in the same order. The display properties for the
 * heaters and DACs clamp what the user enters and convert it into the protected raw int fields,
 * which are the only values parsing and writing touch. Boolean outputs are read through IntToBool
 * and written through their _WriteBack counterparts. The buzzer is optional when reading, and only
 * the HMI device type writes it back.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System;

namespace WelmeTia.Devices.DataFrame
{
    public class StatusReturn2600_08_IdleState : StatusReturn
    {
        /// <summary>
        /// Alternative display names for the legacy and 2600H variants of the opto and buzzer
        /// outputs; the Display attributes below carry the 2600H wording.
        /// </summary>
        public const string Opto1_Idle_Legacy2600_DisplayName = "Opt 1 Aux";
        public const string Opto1_Idle_2600H_DisplayName = "Opt 1";
        public const string Opto2_Idle_Legacy2600_DisplayName = "Opt 2 Beep";
        public const string Opto2_Idle_2600H_DisplayName = "Opt 2";
        public const string DAC1_Pump_DisplayName = "DAC 1 Pump (0 - 100%)";
        public const string Buzzer_Idle_DisplayName = "Buzzer";

        /// <summary>
        /// Both constructors hand the raw frame and the device type to the base with the flag set
        /// to true; the stored device type later decides which parameter layout GetParameterValues
        /// produces.
        /// </summary>
        public StatusReturn2600_08_IdleState(byte[] input, Types.DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }

        public StatusReturn2600_08_IdleState(string input, Types.DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity) { }


        /// <summary>
        /// Pseudo attr strictly for WPF display only (has range checking)
        /// </summary>
        [Display(Name = "Heater A (PWM1) (1 - 25)", Description = "Heater A (1 - 25)", Order = 0)]
        public long PWM1_Display
        {
            get => PWM1;
            set
            {
                // Clamps to 1..MaxPWMLevelForHeaterA before storing, so 0 or a negative entry
                // becomes 1 and anything above the limit becomes the limit.
                if (value < 1) value = 1;
                if (value > MaxPWMLevelForHeaterA) value = MaxPWMLevelForHeaterA;

                // After clamping, the narrowing cast to int only sees values inside the heater
                // range.
                PWM1 = (int)value;
            }
        }


        /// <summary>
        /// Pseudo attr strictly for WPF display only (has range checking)
        /// </summary>
        [Display(Name = "Heater B (PWM2) (1 - 25)", Description = "Heater B (1 - 25)", Order = 1)]
        public long PWM2_Display {
            get => PWM2;
            set
            {
                // Same clamping as heater A, but against MaxPWMLevelForHeaterB.
                if (value < 1) value = 1;
                if (value > MaxPWMLevelForHeaterB) value = MaxPWMLevelForHeaterB;

                PWM2 = (int)value;
            }
        }


        [Display(Name = "Fan A", Description = "Fan A ON/OFF", Order = 2)]
        public bool Fan1 { get; set; }


        [Display(Name = "Fan B", Description = "Fan B ON/OFF", Order = 3)]
        public bool Fan2 { get; set; }


        [Display(Name = "Valve 1 (Vent)", Description = "Valve 1 (Vent) ON/OFF", Order = 4)]
        public bool V1 { get; set; }


        [Display(Name = "Valve 2 (Load A)", Description = "Valve 2 (Load A) ON/OFF", Order = 5)]
        public bool V2 { get; set; }


        [Display(Name = "Valve 3 (Gas)", Description = "Valve 3 (Gas) ON/OFF", Order = 6)]
        public bool V3 { get; set; }


        [Display(Name = "Valve 4 (Backflush)", Description = "Valve 4 (Backflush) ON/OFF", Order = 7)]
        public bool V4 { get; set; }


        [Display(Name = "Opt 1", Description = "Opt 1 ON/OFF", Order = 8)]
        public bool Opto1_Idle { get; set; }


        [Display(Name = "Opt 2", Description = "Opt 2 ON/OFF", Order = 9)]
        public bool Opto2_Idle { get; set; }


        /// <summary>
        /// Pseudo attr strictly for WPF display only (has range checking)
        /// </summary>
        [Display(Name = "DAC 1 Pump (0 - 100%)", Description = "DAC 1 Pump (0 - 100%)", Order = 10)]
        public double DAC1_Pump
        {
            // The raw DAC value spans 0..4095 and is scaled to a percentage; for example, raw 2048
            // reads back as about 50.01.
            get => DAC1_Pump_DeviceActual / 4095.0 * 100;
            set {

                // Out-of-range percentages are clamped rather than rejected, so the raw value
                // always stays within 0..4095.
                if (value < 0) value = 0;
                if (value > 100) value = 100;

                // Adding 0.5 before Math.Floor rounds half up, so 50% gives 2047.5 + 0.5 = 2048
                // and 100% gives exactly 4095.
                DAC1_Pump_DeviceActual = (int)Math.Floor(value / 100.0 * 4095.0 + 0.5);
            }
        }


        /// <summary>
        /// Pseudo attr strictly for WPF display only (has range checking)
        /// </summary>
        [Display(Name = "DAC 2 MFC (0 - 500 ml/min)", Description = "DAC 2 MFC (0 - 500 ml/min)", Order = 11)]
        public double DAC2_Mfc
        {
            // The same 12-bit scaling as the pump, but the full-scale value is
            // StatusReturn.MFC_MaxCapacity instead of 100.
            get => DAC2_Mfc_DeviceActual / 4095.0 * StatusReturn.MFC_MaxCapacity;
            set
            {
                if (value < 0) value = 0;
                if (value > StatusReturn.MFC_MaxCapacity) value = StatusReturn.MFC_MaxCapacity;

                // Rounds half up like the pump; if MFC_MaxCapacity were 500, an input of 250 would
                // give 2047.5 + 0.5, which floors to 2048.
                DAC2_Mfc_DeviceActual = (int)Math.Floor(value / StatusReturn.MFC_MaxCapacity * 4095.0 + 0.5);
            }
        }

        [Display(Name = "Buzzer", Description = "Buzzer ON/OFF", Order = 12)]
        public bool Buzzer_Idle { get; set; }



        //---------------------------------------------------------------


        /// <summary>
        /// Do not use. For serialization / deserialization only.
        /// </summary>
        [Editable(false)]
        protected int PWM1 { get; set; }


        /// <summary>
        /// Do not use. For serialization / deserialization only.
        /// </summary>
        [Editable(false)]
        protected int PWM2 { get; set; }


        /// <summary>
        /// Do not use. For serialization / deserialization only.
        /// </summary>
        [Editable(false)]
        protected int DAC1_Pump_DeviceActual { get; set; }


        /// <summary>
        /// Do not use. For serialization / deserialization only.
        /// </summary>
        [Editable(false)]
        protected int DAC2_Mfc_DeviceActual { get; set; }


        /// <summary>
        /// Do not use. For serialization / deserialization only.
        /// </summary>
        protected int Fan1_WriteBack => StatusReturn.BoolWriteBack(this.Fan1);


        /// <summary>
        /// Do not use. For serialization / deserialization only.
        /// </summary>
        protected int Fan2_WriteBack => StatusReturn.BoolWriteBack(this.Fan2);


        /// <summary>
        /// Do not use. For serialization / deserialization only.
        /// </summary>
        protected int V1_WriteBack => StatusReturn.BoolWriteBack(this.V1);


        /// <summary>
        /// Do not use. For serialization / deserialization only.
        /// </summary>
        protected int V2_WriteBack => StatusReturn.BoolWriteBack(this.V2);


        /// <summary>
        /// Do not use. For serialization / deserialization only.
        /// </summary>
        protected int V3_WriteBack => StatusReturn.BoolWriteBack(this.V3);


        /// <summary>
        /// Do not use. For serialization / deserialization only.
        /// </summary>
        protected int V4_WriteBack => StatusReturn.BoolWriteBack(this.V4);


        /// <summary>
        /// Do not use. For serialization / deserialization only.
        /// </summary>
        protected int Opto1_Idle_WriteBack => StatusReturn.BoolWriteBack(this.Opto1_Idle);


        /// <summary>
        /// Do not use. For serialization / deserialization only.
        /// </summary>
        protected int Opto2_Idle_WriteBack => StatusReturn.BoolWriteBack(this.Opto2_Idle);


        /// <summary>
        /// Succeeds only when ResponseParameters holds 12 or 13 entries; for null or any other
        /// length it returns false and leaves every property as it was.
        /// </summary>
        protected override bool Parse()
        {
            if (this.ResponseParameters != null)
            {
                if (this.ResponseParameters.Length is 12 or 13)
                {
                    // The positions are fixed: 0–1 heater PWM, 2–9 fans, valves and optos, 10–11
                    // raw DAC values. An entry that fails int.TryParse is skipped, so that field
                    // keeps its previous value instead of failing the parse.
                    if (int.TryParse(ResponseParameters[0], out int v1)) PWM1 = v1;
                    if (int.TryParse(ResponseParameters[1], out int v2)) PWM2 = v2;
                    if (int.TryParse(ResponseParameters[2], out int v3)) Fan1 = StatusReturn.IntToBool(v3);
                    if (int.TryParse(ResponseParameters[3], out int v4)) Fan2 = StatusReturn.IntToBool(v4);
                    if (int.TryParse(ResponseParameters[4], out int v5)) V1 = StatusReturn.IntToBool(v5);
                    if (int.TryParse(ResponseParameters[5], out int v6)) V2 = StatusReturn.IntToBool(v6);
                    if (int.TryParse(ResponseParameters[6], out int v7)) V3 = StatusReturn.IntToBool(v7);
                    if (int.TryParse(ResponseParameters[7], out int v8)) V4 = StatusReturn.IntToBool(v8);
                    if (int.TryParse(ResponseParameters[8], out int v9)) Opto1_Idle = StatusReturn.IntToBool(v9);
                    if (int.TryParse(ResponseParameters[9], out int v10)) Opto2_Idle = StatusReturn.IntToBool(v10);
                    // Raw DAC values are stored without range checks, unlike the setters of the
                    // display properties.
                    if (int.TryParse(ResponseParameters[10], out int v11)) DAC1_Pump_DeviceActual = v11;
                    if (int.TryParse(ResponseParameters[11], out int v12)) DAC2_Mfc_DeviceActual = v12;

                    // The buzzer is read only from a parseable 13th entry; with 12 entries, or an
                    // unparseable 13th, it is reset to false rather than keeping its old value.
                    if (ResponseParameters.Length is 13 && int.TryParse(ResponseParameters[12], out int v13))
                    {
                        this.Buzzer_Idle = StatusReturn.IntToBool(v13);
                    }
                    else
                    {
                        this.Buzzer_Idle = false;
                    }

                    // A frame of the right length counts as parsed even if some entries were
                    // skipped above.
                    return true;
                }    
            }

            return false;
        }


        public override string[] GetParameterValues()
        {
            // The output order must match the positions Parse reads, so a frame written here can
            // be parsed back into the same fields.
            if (this.DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600Legacy)
            {
                // The legacy layout has 12 entries and never includes the buzzer, even when
                // Buzzer_Idle is true.
                return new List<string>()
                {
                    PWM1.ToString(),
                    PWM2.ToString(),
                    Fan1_WriteBack.ToString(),
                    Fan2_WriteBack.ToString(),
                    V1_WriteBack.ToString(),
                    V2_WriteBack.ToString(),
                    V3_WriteBack.ToString(),
                    V4_WriteBack.ToString(),
                    Opto1_Idle_WriteBack.ToString(),
                    Opto2_Idle_WriteBack.ToString(),
                    DAC1_Pump_DeviceActual.ToString(),
                    DAC2_Mfc_DeviceActual.ToString()
                }.ToArray();
            }
            else if (this.DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600HMI)
            {
                // The HMI layout has the same 12 entries plus the buzzer as a 13th, matching the
                // optional entry Parse accepts.
                return new List<string>()
                {
                    PWM1.ToString(),
                    PWM2.ToString(),
                    Fan1_WriteBack.ToString(),
                    Fan2_WriteBack.ToString(),
                    V1_WriteBack.ToString(),
                    V2_WriteBack.ToString(),
                    V3_WriteBack.ToString(),
                    V4_WriteBack.ToString(),
                    Opto1_Idle_WriteBack.ToString(),
                    Opto2_Idle_WriteBack.ToString(),
                    DAC1_Pump_DeviceActual.ToString(),
                    DAC2_Mfc_DeviceActual.ToString(),
                    StatusReturn.BoolToIntString(this.Buzzer_Idle)
                }.ToArray();
            }
            else
            {
                // Any other device type yields an empty array rather than a partial frame.
                return Array.Empty<string>();
            }

            
        }


        /// <summary>
        /// Converts the raw MFC DAC value through DeviceTools for the given MFC type, defaulting to
        /// MFC500; this is a separate path from the linear MFC_MaxCapacity scaling used by the
        /// DAC2_Mfc property.
        /// </summary>
        public double Get_DAC2_Mfc_DeviceActual_To_FriendlyValue(Types.MFCType mMFCType = Types.MFCType.MFC500)
        {
            return DeviceTools.ActualDeviceMfcToFriendlyValueOfMfc(this.DAC2_Mfc_DeviceActual, mMFCType);
        }


        public int Set_FriendlyValue_To_DAC2_Mfc_DeviceActual(double friendlyValue, Types.MFCType mMFCType = Types.MFCType.MFC500)
        {
            // The conversion result is clamped to 0..Constants.MaxSetting26002700DACValue before
            // it is stored, and the clamped raw value is returned so the caller sees what was
            // actually set.
            int t = DeviceTools.FriendlyValueOfMfcToActualDeviceMfc(friendlyValue, mMFCType);
            if (t < 0) t = 0;
            if (t > Constants.MaxSetting26002700DACValue) t = Constants.MaxSetting26002700DACValue;

            this.DAC2_Mfc_DeviceActual = t;

            return t;
        }

    }
}
