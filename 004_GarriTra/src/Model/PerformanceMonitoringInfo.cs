using System;

namespace GarriTra.Model
{
    /// <summary>
    /// Readings are strings, so they carry whatever text and units the sender supplies, and nothing
    /// here parses them. A missing layout field reads as 0: horizontal, top-left, and a font size
    /// outside 10/12/14.
    /// </summary>
    public class PerformanceMonitoringInfo
    {
        /// <summary>
        /// GPU帧率
        /// </summary>
        public String FPS { get; set; }

        /// <summary>
        /// GPU 频率值
        /// </summary>
        public String GPU_Clock { get; set; }

        /// <summary>
        /// GPU 占用值
        /// </summary>
        public String GPU_Usage { get; set; }

        /// <summary>
        /// GPU 温度值
        /// </summary>
        public String GPU_Temperature { get; set; }

        /// <summary>
        /// GPU 功耗值
        /// </summary>
        public String GPU_Power { get; set; }

        /// <summary>
        /// GPU 风扇转速值
        /// </summary>
        public String GPU_FanSpeed { get; set; }

        /// <summary>
        /// GPU 显存占用
        /// </summary>
        public String GPU_Mem_Usage { get; set; }

        /// <summary>
        /// CPU 频率值
        /// </summary>
        public String CPU_Clock { get; set; }

        /// <summary>
        /// CPU 使用率值
        /// </summary>
        public String CPU_Usage { get; set; }

        /// <summary>
        /// CPU 温度值
        /// </summary>
        public String CPU_Temperature { get; set; }

        /// <summary>
        /// CPU 功耗值
        /// </summary>
        public String CPU_Power { get; set; }

        /// <summary>
        /// CPU 风扇转速值
        /// </summary>
        public String CPU_FanSpeed { get; set; }

        /// <summary>
        /// DRAM 频率
        /// </summary>
        public String DRAM_Clock { get; set; }

        /// <summary>
        /// DRAM 使用率
        /// </summary>
        public String DRAM_Usage { get; set; }

        /// <summary>
        /// 性能监控窗口方向 0 横向展示 1 纵向展示
        /// </summary>
        public int Orientation { get; set; }

        /// <summary>
        /// 性能监控窗口位置 0 左上 1 右上 2 右下 3 左下
        /// </summary>
        public int Location { get; set; }

        /// <summary>
        /// 性能监控窗口字体大小 10 12 14
        /// </summary>
        public int FontSize { get; set; }
    }
}
