namespace GarriTra.Model
{
    /// <summary>
    /// 支持智能散热的数据
    /// </summary>
    public class GameSupportSmartFanReceivedData
    {
        /// <summary>
        /// 是否支持智能散热管理
        /// </summary>
        public SmartFanMode IsSupportSmartFan { get; set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        public MType MType { get; set; }
    }
}
