/*
 * Result objects for UI operations: a success flag and a message, with a print variant that also
 * carries the prepared FlowDocument.
 */
using System.Windows.Documents;

namespace EvteRia.Model
{
    public class UIOpsReturnValue
    {
        public UIOpsReturnValue(bool isSuccessful, string message)
        {
            IsSuccess = isSuccessful;
            // The message is stored as ErrorMessage whatever the value of isSuccessful.
            ErrorMessage = message;
        }

        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class UIOpsPreparePagesForPrintReturnValue : UIOpsReturnValue
    {
        public UIOpsPreparePagesForPrintReturnValue(bool isSuccessful, string message, FlowDocument flowDocument) : base(isSuccessful, message)
        {
            FlowDocument = flowDocument;
        }

        /// <summary>
        /// Set by the constructor; with init it cannot be reassigned after construction.
        /// </summary>
        public FlowDocument FlowDocument { get; init; }
    }
}
