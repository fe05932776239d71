using System.Collections.Generic;

namespace GarriTra.Model
{
    /// <summary>
    /// The stored peripheral state: the devices already seen.
    /// </summary>
    public class ExternalDeviceData
    {
        /// <summary>
        /// Devices seen so far.
        /// </summary>
        public List<ExternalDeviceInfo> DeviceList { get; set; } = new List<ExternalDeviceInfo>();
    }
}
