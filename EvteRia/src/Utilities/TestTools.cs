/*
 * Forces a blocking full collection, then waits for pending finalizers to finish.
 */
namespace EvteRia.Utilities
{
    public static class TestTools
    {
        public static void TestForceAndWaitForGC()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.WaitForFullGCComplete();
        }
    }
}
