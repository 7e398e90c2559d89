/*
 * A serializable Exception subclass that adds no members, offering just the empty, message-only
 * and message-with-inner-exception constructors.
 */
using System;

namespace WelmeTia.Utilities
{
    [global::System.Serializable]
    public class UnknownErrorOfSavingDataToDatabaseException : Exception
    {
        public UnknownErrorOfSavingDataToDatabaseException(string message) : base(message) { }
        public UnknownErrorOfSavingDataToDatabaseException(string message, Exception innerException) : base(message, innerException) { }
        public UnknownErrorOfSavingDataToDatabaseException() : base() { }
    }

}
