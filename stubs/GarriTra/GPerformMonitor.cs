// Stand-in for the native performance-monitor module's PerformanceMode enum (GPerformMonitor), which is not in
// the sources: only the two members GarriTra names.
namespace GPerformMonitor
{
    /// <summary>
    /// Optimisation mode of the performance monitor.
    /// </summary>
    public enum PerformanceMode
    {
        kNotOptimise = 0,
        kDynamicOptimise = 1,
    }
}
