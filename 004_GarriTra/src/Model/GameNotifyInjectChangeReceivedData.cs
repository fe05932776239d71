namespace GarriTra.Model
{
    /// <summary>
    /// 性能监控切换通知信息的数据
    /// </summary>
    public class GameNotifyInjectChangeReceivedData
    {
        /// <summary>
        /// 全局游戏/进程后缀代表渠道
        /// </summary>
        public string GameName { get; set; }

        /// <summary>
        /// 注入程序的进程名
        /// </summary>
        public string ProcessName { get; set; }

        /// <summary>
        /// 进程 ID
        /// </summary>
        public int ProcessId { get; set; }

        /// <summary>
        /// 性能监控 是否开启 1为开启 0为关闭
        /// </summary>
        public int PerformanceMonitor { get; set; }

        /// <summary>
        /// 是否展示窗口 1显示 0为不显示
        /// </summary>
        public int IsShow { get; set; }
    }
}
