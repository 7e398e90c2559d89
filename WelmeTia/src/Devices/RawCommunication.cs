/*
 * Records one raw message with its direction. The private setters fix both values once the object
 * is constructed.
 */
namespace WelmeTia.Devices;

public class RawCommunication
{
    private RawCommunication()
    {

    }

    public RawCommunication(Types.CommunicationDirection direction, byte[] communicationBody)
    {
        CommunicationDirection = direction;
        // The array reference is stored without copying, so later writes to the caller's buffer
        // appear here.
        CommunicationBody = communicationBody;
    }

    public Types.CommunicationDirection CommunicationDirection { get; private set; }
    public byte[] CommunicationBody { get; private set; }
}

public class RawCommEventArgs : System.EventArgs
{
    public RawCommunication? rawCommunication { get; set; }
}
