using System.Collections.Generic;
using System.ServiceProcess;

namespace GarriTra
{
    /// <summary>
    /// A Windows service the game boost stops, with the state it had before.
    /// </summary>
    public class ServiceStatus
    {
        /// <summary>
        /// The services stopped during a game boost (names in lower case).
        /// </summary>
        public static List<ServiceStatus> ServiceStatusCollection { get; set; } = new List<ServiceStatus>
        {
            new ServiceStatus { ServiceName = "wsearch" },
            new ServiceStatus { ServiceName = "sysmain" },
            new ServiceStatus { ServiceName = "spooler" },
        };

        /// <summary>
        /// Service name (lower case).
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// Display name.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Status before the boost.
        /// </summary>
        public ServiceControllerStatus OriginalStatus { get; set; }

        /// <summary>
        /// Status now.
        /// </summary>
        public ServiceControllerStatus CurrentStatus { get; set; }

        /// <summary>
        /// Service type.
        /// </summary>
        public ServiceType ServiceType { get; set; }

        /// <summary>
        /// Start type.
        /// </summary>
        public ServiceStartMode StartType { get; set; }

        /// <summary>
        /// Whether the service exists on this system.
        /// </summary>
        public bool IsExist { get; set; }
    }
}
