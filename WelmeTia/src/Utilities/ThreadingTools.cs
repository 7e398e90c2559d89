using System.Threading;

namespace WelmeTia.Utilities
{
    public static class ThreadingTools
    {
        /// <summary>
        /// Blocks the calling thread; on the UI thread the window stops responding meanwhile.
        /// </summary>
        public static void TakeADelay(int milliseconds) => Thread.Sleep(milliseconds);
    }
}
