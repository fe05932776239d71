namespace GarriTra
{
    /// <summary>
    /// Run-time state shared by the tray's parts.
    /// </summary>
    public static class GlobalCurrentStatus
    {
        /// <summary>
        /// The game mode last reported by the plugin.
        /// </summary>
        public static GameMode CurrentGameMode { get; set; }

        /// <summary>
        /// The game mode before a boost, restored by recovery.
        /// </summary>
        public static GameMode OriginalGameMode { get; set; }

        /// <summary>
        /// True while services are stopped for a game boost.
        /// </summary>
        public static bool InGameAccelerating { get; set; }

        /// <summary>
        /// Whether the device supports light/voice effects (ML).
        /// </summary>
        public static bool IsMLSupport { get; set; }

        /// <summary>
        /// True while a tray balloon is shown.
        /// </summary>
        public static bool IsTipsDisplaying { get; set; }

        /// <summary>
        /// Performance monitor switch.
        /// </summary>
        public static bool PerformMonitorSwitch { get; set; }

        /// <summary>
        /// Overdrive (down-clock detection) switch.
        /// </summary>
        public static bool OverDrive { get; set; }

        /// <summary>
        /// Memory optimisation switch.
        /// </summary>
        public static bool MemoryOptimizeSwitch { get; set; }

        /// <summary>
        /// System service optimisation switch.
        /// </summary>
        public static bool SystemServiceOptimize { get; set; }

        /// <summary>
        /// Performance mode of the monitor (GPerformMonitor.PerformanceMode as int).
        /// </summary>
        public static int PerformanceMode { get; set; }
    }
}
