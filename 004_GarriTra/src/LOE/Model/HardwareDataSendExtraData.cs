namespace GarriTra.LOE.Model
{
    // 硬件状态数据
    public class HardwareDataSendExtraData
    {
        /// <summary>
        /// GPUInfo mirrors CPUInfo member for member. In both, CurFreq is fractional while MaxFreq
        /// is a whole number.
        /// </summary>
        public CPUInfo CPUInfo { get; set; }

        public GPUInfo GPUInfo { get; set; }

        public MEMInfo MEMInfo { get; set; }

        public SmartMode SmartMode { get; set; }

        /// <summary>
        /// This is a free string, and no fixed set of values is enforced here.
        /// </summary>
        public string PowerStatus { get; set; }

        public string MTM { get; set; }
    }

    // CPU 信息
    public class CPUInfo
    {
        // CPU 负载
        public int LoadPercent { get; set; }

        // CPU 当前频率
        public double CurFreq { get; set; }

        // CPU 最大核心频率
        public int MaxFreq { get; set; }

        // CPU 当前风扇速度
        public int CurFanSpeed { get; set; }

        // CPU 最大风扇速度
        public int MaxFanSpeed { get; set; }

        // CPU 温度
        public int Temperature { get; set; }
    }

    // GPU 信息
    public class GPUInfo
    {
        // GPU 负载
        public int LoadPercent { get; set; }

        // GPU 当前频率
        public double CurFreq { get; set; }

        // GPU 最大核心频率
        public int MaxFreq { get; set; }

        // GPU 当前风扇速度
        public int CurFanSpeed { get; set; }

        // GPU 最大风扇速度
        public int MaxFanSpeed { get; set; }

        // GPU 温度
        public int Temperature { get; set; }
    }
}
