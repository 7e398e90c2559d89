/*
 * Event data carrying received or outgoing bytes together with their count.
 */
using System;

namespace WelmeTia.IO.TCP
{
    public class DataComingEventArgs : EventArgs
    {
        public byte[] Data { get; set; } = [];

        public int Size { get; set; }
    }
}
