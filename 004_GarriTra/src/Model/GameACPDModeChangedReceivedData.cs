namespace GarriTra.Model
{
    /// <summary>
    /// 游戏场景功能状态发生变化的数据
    /// </summary>
    public class GameACPDModeChangedReceivedData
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
