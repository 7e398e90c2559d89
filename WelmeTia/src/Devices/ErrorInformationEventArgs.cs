using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices;

public class ErrorInformationEventArgs : BaseEventArgs
{
    public string? ErrorInformation { get; set; }

    /// <summary>
    /// Device type the message belongs to.
    /// </summary>
    public CommandTypeOf26002700 CommandType { get; set; }

    ///<summary>
    ///
    ///Method: <see cref="SerialPortBase.LogOut(ErrorInformationEventArgs)"/>
    ///<br/><b>Do not</b>
    ///use following in default constructor
    ///<br/><code>EventTimeStamp = DateTimeOffset.Now</code>
    ///Reference:
    ///<br/> 
    ///<a href="https://learn.microsoft.com/zh-tw/dotnet/csharp/language-reference/proposals/csharp-11.0/required-members#required-properties-and-initialization">
    ///Required members | Microsoft Learn (microsoft.com)
    ///<br/>Required properties and initialization
    ///</a>
    ///</summary>
    public required DateTimeOffset? EventTimeStamp { get; set; }
}
