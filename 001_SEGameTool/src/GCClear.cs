using System;

namespace SEGameTool
{
    /// <summary>
    /// Frees the memory of a closed overlay.
    /// </summary>
    public static class GCClear
    {
        /// <summary>
        /// Collects garbage, runs pending finalizers, then collects what they released.
        /// </summary>
        public static void RunGCClean()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
