/*
 * A serializable Exception subclass with no added state, exposing only the empty, message and
 * message-plus-inner constructors.
 */
namespace WelmeTia.Utilities
{
    using System;

    [global::System.Serializable]
    public class Wrong2700FrameException : Exception
    {
        public Wrong2700FrameException(string message) : base(message) { }
        public Wrong2700FrameException(string message, Exception innerException) : base(message, innerException) { }
        public Wrong2700FrameException() : base() { }
    }
}
