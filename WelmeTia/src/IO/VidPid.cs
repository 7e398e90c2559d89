/*
 * Holds a device's USB vendor and product IDs and its port name, and classifies them against three
 * product IDs under one vendor ID. The comparisons use string equality, which is exact and
 * case-sensitive, so an ID matches only in the constants' uppercase form. Any other pair,
 * including empty strings, counts as a serial port device.
 */
namespace WelmeTia.IO
{
    public class VidPid
    {
        public const string VID_Syrelor = "03EB";
        public const string PID_2600 = "2019";
        public const string PID_2700 = "2018";
        public const string PID_2600H = "201B";

        /// <summary>
        /// The static forms only call the matching instance method on the object passed in.
        /// </summary>
        public static bool IsSerialPort2600(VidPid vID_PID) => !vID_PID.Is2600USB() && !vID_PID.Is2700USB() && !vID_PID.Is2600HUSB();

        public static bool Is2600USB(VidPid vID_PID) => vID_PID.VID == VID_Syrelor && vID_PID.PID == PID_2600;
        public static bool Is2700USB(VidPid vID_PID) => vID_PID.VID == VID_Syrelor && vID_PID.PID == PID_2700;
        public static bool Is2600HUSB(VidPid vID_PID) => vID_PID.VID == VID_Syrelor && vID_PID.PID == PID_2600H;

        public bool Is2600USB() =>  VID == VID_Syrelor && PID == PID_2600; 
        public bool Is2700USB() =>  VID == VID_Syrelor && PID == PID_2700; 
        public bool Is2600HUSB() => VID == VID_Syrelor && PID == PID_2600H;
        public bool IsSerialPort2600() => !Is2600USB() && !Is2700USB() && !Is2600HUSB(); 

        public string VID { get; set; } = string.Empty;
        public string PID { get; set; } = string.Empty;
        public string COMPortName { get; set; } = string.Empty;
    }
}
