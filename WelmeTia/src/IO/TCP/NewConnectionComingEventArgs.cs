/*
 * Event data handing a newly accepted connection to OnNewConnection subscribers.
 */
using System;

namespace WelmeTia.IO.TCP
{
    public class NewConnectionComingEventArgs : EventArgs
    {
        public TcpIncomingConnection ClientSocket { get; set; }
    }
}
