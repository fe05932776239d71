namespace GarriTra.Model
{
    /// <summary>
    /// A plugged mouse or keyboard.
    /// </summary>
    public class ExternalDeviceInfo
    {
        /// <summary>
        /// Product id.
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// Vendor id.
        /// </summary>
        public string VID { get; set; }

        /// <summary>
        /// Mouse or keyboard.
        /// </summary>
        public ExternalDeviceType DeviceType { get; set; }
    }
}
