/*
 * Event data: a message number and the pointer that travels with it.
 */
using System;

namespace CommLibrary
{
    public class MessageEventArgs : EventArgs
    {
        public int Message { get; set; }
        public IntPtr lParam { get; set; }
    }
}
