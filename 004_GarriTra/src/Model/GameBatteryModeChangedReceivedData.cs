namespace GarriTra.Model
{
    /// <summary>
    /// 电池模式发生变化的数据
    /// </summary>
    public class GameBatteryModeChangedReceivedData
    {
        /// <summary>
        /// 电源模式
        /// </summary>
        public int PowerMode { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int Status { get; set; }
    }
}
