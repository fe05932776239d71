using System;
using System.Runtime.InteropServices;

namespace IxteTix
{
    /// <summary>
    /// DPI awareness of the process.
    /// </summary>
    public static class WindowDPI
    {
        // DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2
        private static readonly IntPtr PerMonitorAwareV2 = new IntPtr(-4);
        // PROCESS_PER_MONITOR_DPI_AWARE
        private const int ProcessPerMonitorDpiAware = 2;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SetProcessDpiAwarenessContext(IntPtr value);

        [DllImport("shcore.dll")]
        private static extern int SetProcessDpiAwareness(int value);

        /// <summary>
        /// Makes the process per-monitor DPI aware; call before any window exists. Returns true on success.
        /// </summary>
        public static bool SetPerMonitorDPIAware()
        {
            try
            {
                if (SetProcessDpiAwarenessContext(PerMonitorAwareV2))
                {
                    return true;
                }
            }
            catch (EntryPointNotFoundException)
            {
                // before Windows 10 1703
            }
            try
            {
                return SetProcessDpiAwareness(ProcessPerMonitorDpiAware) == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
