/*
 * Parses two kinds of status replies into named properties. The general-device class needs exactly
 * eight fields, with fields 1 to 7 non-blank, and copies them in order, passing field 0 through
 * FormatSerialNumber. The aux-port class reads five serial-port settings into editable properties.
 * Its GetParameterValues writes those settings back out in the same five-field order, so a parsed
 * reply can be changed and turned back into a parameter list.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO.Ports;
using WelmeTia.Utilities;
using WelmeTia.IO.Ports;

namespace WelmeTia.Devices.DataFrame;


/// <summary>
/// Identity details of a device. Each string starts empty and, having a private setter, is filled
/// only by Parse.
/// </summary>
public class StatusReturn2700_01_GeneralDevice : StatusReturn
{
    public override string[] GetParameterValues()
    {
        return []; // This Particular class dont support Get Command.  As this is derived from Status calss,   subsequent derivations/implmentation/forcing to need a non-null override.
    }




    #region

    [Display(Name = "Hardware Serial Number", Description = "Hardware Serial Number")]
    #region
    public string HardwareSerialNumber
    {
        get;
        private set;

    } = string.Empty;
    #endregion


    [Display(Name = "Firmware Revision", Description = "Firmware Revision")]
    #region
    public string FirmwareRevision
    {
        get;
        private set;

    } = string.Empty;

    #endregion

    [Display(Name = "Device Code", Description = "Device Code")]
    #region
    public string DeviceCode
    {
        get;
        private set;

    } = string.Empty;
    #endregion


    [Display(Name = "Escape Code", Description = "Escape Code")]
    #region
    public string EscapeCode
    {
        get;
        private set;

    } = string.Empty;
    #endregion

    [Display(Name = "Firmware Model", Description = "Firmware Model")]
    #region
    public string FirmwareModel
    {
        get;
        private set;

    } = string.Empty;
    #endregion

    [Display(Name = "Hardware Model", Description = "Hardware Model")]
    #region
    public string HardwareModel
    {
        get;
        private set;

    } = string.Empty;
    #endregion

    [Display(Name = "Hardware Version", Description = "Hardware Version")]
    #region
    public string HardwareVersion
    {
        get;
        private set;

    } = string.Empty;
    #endregion

    [Display(Name = "Protocol Version", Description = "Protocol Version")]
    #region
    public string ProtocolVersion
    {
        get;
        private set;

    } = string.Empty;
    #endregion
    #endregion

    #region

    public StatusReturn2700_01_GeneralDevice(string resBody, Types.DeviceTypeIdentity deviceTypeIdentity):base(resBody,false,deviceTypeIdentity)
    {
    }
    public StatusReturn2700_01_GeneralDevice(byte[] resBody, Types.DeviceTypeIdentity deviceTypeIdentity) : base(resBody, false, deviceTypeIdentity)
    {

    }


    #endregion


    /// <summary>
    /// Field 0 must exist but may be blank, because the blank check covers only fields 1 to 7; one
    /// blank field among those rejects the whole reply and leaves every property empty.
    /// </summary>
    protected override bool Parse()
    {
        if (ResponseParameters == null || ResponseParameters.Length != 8 
            || string.IsNullOrWhiteSpace( ResponseParameters[1]) 
            || string.IsNullOrWhiteSpace(ResponseParameters[2])
            || string.IsNullOrWhiteSpace(ResponseParameters[3])
            || string.IsNullOrWhiteSpace(ResponseParameters[4])
            || string.IsNullOrWhiteSpace(ResponseParameters[5])
            || string.IsNullOrWhiteSpace(ResponseParameters[6])
            || string.IsNullOrWhiteSpace(ResponseParameters[7])
            
            )
            return false;

        // The other seven fields are stored exactly as received, with no trimming.
        HardwareSerialNumber = StatusReturn.FormatSerialNumber(ResponseParameters[0]);
        FirmwareRevision = ResponseParameters[1];
        DeviceCode = ResponseParameters[2];
        EscapeCode = ResponseParameters[3]; 
        FirmwareModel = ResponseParameters[4];
        HardwareModel = ResponseParameters[5];
        HardwareVersion = ResponseParameters[6];
        ProtocolVersion = ResponseParameters[7];
        

        return true;
    }



}



/// <summary>
/// Passes true to the base constructor, unlike the general-device class; its settings have public
/// setters, so they can change after parsing.
/// </summary>
public class StatusReturn2700_03_AuxPortChar : StatusReturn
{

    #region
    public StatusReturn2700_03_AuxPortChar(byte[] input, Types.DeviceTypeIdentity deviceTypeIdentity) : base(input, true, deviceTypeIdentity)
    {
    }
    public StatusReturn2700_03_AuxPortChar(string input, Types.DeviceTypeIdentity deviceTypeIdentity) : base(input,true, deviceTypeIdentity)
    {
    }

    #endregion

    #region
    [Display(Name = "Aux COM Port Stop Bits", Description = "Aux COM Port Stop Bits")]
    public StopBits AuxCOMPort_StopBits
    {
        get;
        set;


    } = StopBits.One;



    // The Device docs state 115200 is the maxBit rate; but it doesnt work at a BAUD rate of greater than 19.2 k;  seemingly comms works but does not respond and becomes flakey.
    protected int AuxCOMPort_BaudRate_DeviceActual
    {
        // The defaults of 9600 baud and 8 data bits remain whenever the matching reply field
        // doesn't parse as an integer.
        get;
        private set;


    } = 9600;




    protected int AuxCOMPort_DataBits_DeviceActual
    {
        get;
        private set;


    } = 8;



    [Display(Name = "Aux COM Port Baud Rate (2400 - 115200)", Description = "Aux COM Port Baud Rate (2400 - 115200)")]
    public WelmeTia.IO.Ports.SerialPort.BaudRate AuxCOMPort_BaudRate_Display
    {
        get
        {

            // Casts the stored int to the enum; a rate with no named member still round-trips as
            // its number.
            return (WelmeTia.IO.Ports.SerialPort.BaudRate)AuxCOMPort_BaudRate_DeviceActual;

        }
        set
        {
            // No range check here, unlike the data-bits setter.
            AuxCOMPort_BaudRate_DeviceActual = (int)value;
        }
    }





    [Display(Name = "Aux COM Port Parity", Description = "Aux COM Port Parity")]
    public Parity AuxCOMPort_Parity
    {
        get;
        set;


    }



    [Display(Name = "Aux COM Port Data Bits (5 - 8)", Description = "Aux COM Port Data Bits (5 - 8)")]
    public int AuxCOMPort_DataBits_Display
    {
        get
        {

            return AuxCOMPort_DataBits_DeviceActual;

        }
        set
        {

            // Clamps to 5..8, so 4 becomes 5 and 9 becomes 8; Parse writes the stored value
            // directly and skips this clamp.
            if (value < 5)
                value = 5;
            if (value > 8)
                value = 8;

            AuxCOMPort_DataBits_DeviceActual = value;
        }
    }





    [Display(Name = "Aux COM Port Flow Control", Description = "Aux COM Port Flow Control ON/OFF")]
    public bool AuxCOMPort_FlowControl
    {
        get;
        set;


    }
    #endregion




    /// <summary>
    /// Order matches Parse: baud rate, parity, data bits, stop bits and flow control, with flow
    /// control written as "1" or "0".
    /// </summary>
    public override string[] GetParameterValues()
    {

        // Syrelor says 9600 bits/sec,   8 data bits, 1 stop bits,   no parity,  no flow control.

        List<string> values = new();

        values.Add(this.AuxCOMPort_BaudRate_DeviceActual.ToString());
        values.Add(ParityToString(this.AuxCOMPort_Parity));
        values.Add(this.AuxCOMPort_DataBits_DeviceActual.ToString());
        values.Add(StopBitsToString(this.AuxCOMPort_StopBits));
        values.Add(this.AuxCOMPort_FlowControl == true ? "1" : "0");



        return values.ToArray();
    }

    protected override bool Parse()
    {
        // Needs exactly five fields; parity, stop bits and flow control are always overwritten,
        // while baud rate and data bits change only when their field parses.
        if (ResponseParameters == null || ResponseParameters.Length != 5)
            return false;

        // The out variable has the same name as the property, which is why the assignment uses
        // this.
        if (int.TryParse(ResponseParameters[0], out int AuxCOMPort_BaudRate_DeviceActual))
            this.AuxCOMPort_BaudRate_DeviceActual = AuxCOMPort_BaudRate_DeviceActual;

        this.AuxCOMPort_Parity = StringToParity(ResponseParameters[1]);

        if (int.TryParse(ResponseParameters[2], out int AuxCOMPort_DataBits_DeviceActual))
            this.AuxCOMPort_DataBits_DeviceActual = AuxCOMPort_DataBits_DeviceActual;

        this.AuxCOMPort_StopBits = StringTpStopBits(ResponseParameters[3]);
        
        // Only the exact text "1", after trimming, turns flow control on; "01", "true" or "ON"
        // leave it off.
        this.AuxCOMPort_FlowControl = ResponseParameters[4].Trim().Equals("1");

        return true;


    }


}
