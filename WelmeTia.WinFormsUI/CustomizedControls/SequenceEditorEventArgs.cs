namespace WelmeTia.WinFormsUI.CustomizedControls
{
    /// <summary>
    /// Tells about one test command of a sequence editor: the command being sent, or whether
    /// sending it succeeded or failed.
    /// </summary>
    public class SequenceEditorEventArgs : EventArgs
    {
        public SequenceEditorEventArgs(string message)
        {
            Message = message;
        }

        /// <summary>
        /// The command the event is about, as the log shows it.
        /// </summary>
        public string Message { get; }
    }
}
