/*
 * Holds one command as text, which only code in the same assembly can set, and turns it into bytes
 * each time they are read.
 */
using System.Text;

namespace WelmeTia.Devices.AS
{
    public class ASCommand
    {
        public bool IsStringCommand { get; internal set; } = false;

        public byte[] BinaryCommand
        {
            get { return StringCommandToBytes; }
        }

        private byte[] StringCommandToBytes
        {
            get
            {
                // Uses the platform default encoding, so the bytes can differ between runtimes.
                return System.Text.Encoding.Default.GetBytes(StringCommand);
            }
        }

        private string _stringCommand = "";
        public string StringCommand
        {
            get { return _stringCommand; }
            internal set { _stringCommand = value; }
        }
    }
}
