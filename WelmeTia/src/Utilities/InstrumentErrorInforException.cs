/*
 * A plain serializable Exception subclass carrying no extra data, with only the empty, message and
 * message-plus-inner constructors.
 */
namespace WelmeTia.Utilities
{
    using System;

    [global::System.Serializable]
    public class InstrumentErrorInforException : Exception
    {
        public InstrumentErrorInforException(string message) : base(message) { }
        public InstrumentErrorInforException(string message, Exception innerException) : base(message, innerException) { }
        public InstrumentErrorInforException() : base() { }
    }
}
