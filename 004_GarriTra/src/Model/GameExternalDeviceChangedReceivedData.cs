namespace GarriTra.Model
{
    /// <summary>
    /// 外设插拔的数据
    /// </summary>
    public class GameExternalDeviceChangedReceivedData
    {
        /// <summary>
        /// 外设类型
        /// </summary>
        public ExternalDeviceType DeviceType { get; set; }

        /// <summary>
        /// 插入或拔出
        /// </summary>
        public ExternalDeviceStatus Status { get; set; }

        /// <summary>
        /// 通知来源
        /// </summary>
        public ExternalDeviceAction Action { get; set; }

        /// <summary>
        /// Product id.
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// Vendor id.
        /// </summary>
        public string VID { get; set; }
    }
}
