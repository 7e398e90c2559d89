namespace EvteRia.Utilities
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Disposes the object when it implements IDisposable; any other object is left as it is.
        /// </summary>
        public static void DisposeIfDisposable(this object obj)
        {
            if (obj is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }
}
