/*
 * Event data naming the connection, by DeviceID, whose receive or send failed.
 */
using System;

namespace WelmeTia.IO.TCP
{
    public class ClientFailedEventArgs : EventArgs
    {
        public Guid DeviceID { get; set; }
    }
}
