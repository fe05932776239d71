using System.Collections.Generic;

namespace GarriTra
{
    /// <summary>
    /// The boost state saved so it can be undone after a crash.
    /// </summary>
    public class RecoveryData
    {
        /// <summary>
        /// Whether services were stopped.
        /// </summary>
        public bool InGameAccelerating { get; set; }

        /// <summary>
        /// The services and their states before the boost.
        /// </summary>
        public List<ServiceStatus> ServiceStatusCollection { get; set; }

        /// <summary>
        /// The game mode before the boost.
        /// </summary>
        public GameMode OriginalGameMode { get; set; }
    }
}
