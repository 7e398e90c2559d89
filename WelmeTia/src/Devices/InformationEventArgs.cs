using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices;

public class InformationEventArgs : BaseEventArgs
{
    /// <summary>
    /// Every property marked required must be set in the object initializer, or the code will not
    /// compile.
    /// </summary>
    public required string Information { get; set; }

    public required CommandTypeOf26002700 CommType { get; set; }

    public required bool IsErrorMessage { get; set; }

    public required bool IsWarningMessage { get; set; }

    public required bool RecommendedToBeRecorded { get; set; }

    ///<summary>
    ///
    ///Method: <see cref="SerialPortBase.LogOut(InformationEventArgs)"/>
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
