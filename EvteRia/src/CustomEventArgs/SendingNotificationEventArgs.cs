/*
 * Carries a notification's header and text, and its constants give the fixed header strings
 * callers can pass as MessageHeader.
 */
namespace EvteRia.CustomEventArgs
{
    public class SendingNotificationEventArgs : BaseEventArgs
    {
        public const string QC_WARNING_HEADER = "QC Warning";

        public const string QC_ERROR_SUSPEND_SEQUENCE_HEADER = "QC Error - Suspend Sequence";

        public const string COMMUNICATION_WARNING_HEADER = "Instrument Communication Warning";

        public const string WARNING_HEADER = "Warning";

        public const string INFORMATION_HEADER = "Information";

        /// <summary>
        /// Because these are required, every object initializer must set MessageHeader and Message,
        /// so the empty defaults are always overwritten.
        /// </summary>
        public required string MessageHeader { get; set; } = string.Empty;

        public required string Message { get; set; } = string.Empty;

        public bool IsNormalMessage {  get; set; } = false;
    }
}
