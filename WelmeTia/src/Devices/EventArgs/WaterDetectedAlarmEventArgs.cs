/*
 * Event data for a water alarm that carries the device type and serial number; Message returns
 * ToString, which renders the device type through GetFriendlyName followed by the serial number on
 * one line.
 */
using System;

namespace WelmeTia.Devices.EventArgs;

public class WaterDetectedAlarmEventArgs : BaseEventArgs
{
    public WaterDetectedAlarmEventArgs(WelmeTia.Devices.Types.DeviceTypeIdentity deviceTypeIdentity,
        string deviceSerialNumber)
    {
        DeviceTypeIdentity = deviceTypeIdentity;
        DeviceSerialNumber = deviceSerialNumber;
    }

    public WelmeTia.Devices.Types.DeviceTypeIdentity DeviceTypeIdentity { get; init; }
    public string DeviceSerialNumber { get; init; }

    public string Message => ToString();

    public override string ToString()
    {
        return @"Water Alarm on Device: " + 
            WelmeTia.Devices.Types.GetFriendlyName(DeviceTypeIdentity) 
            + @" - " + DeviceSerialNumber;
    }
}
