using System;

namespace GarriTra.Model
{
    /// <summary>
    /// 性能监控切换通知信息
    /// </summary>
    public class InjectChangeInfo
    {
        /// <summary>
        /// 注入程序进程ID
        /// </summary>
        public Int32 ProcessId { get; set; }

        /// <summary>
        /// 注入程序名称
        /// </summary>
        public string ProcessName { get; set; }

        /// <summary>
        /// 注入程序全局名称
        /// </summary>
        public string GameName { get; set; }

        /// <summary>
        /// 性能监控开关状态 1打开 0关闭
        /// </summary>
        public int PerformanceMonitor { get; set; }

        /// <summary>
        /// 是否展示窗口开关 1 打开 0 关闭
        /// </summary>
        public int IsShow { get; set; }
    }
}
