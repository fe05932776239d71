namespace GarriTra.Model
{
    /// <summary>
    /// None of the codes is range-checked. A missing mem_major reads as 0, full memory, not -1,
    /// uninitialised. A perf_model of 3 is 1 and 2 combined: CPU plus GPU.
    /// </summary>
    public class DetailsInfo
    {
        /// <summary>
        /// 支持注入的模式
        /// </summary>
        public int support_model { get; set; }

        /// <summary>
        /// 当前注入模式 1：CPU 2：GPU 3：CPUGPU
        /// </summary>
        public int perf_model { get; set; }

        /// <summary>
        /// 游戏加速开关
        /// </summary>
        public int game_boost { get; set; }

        /// <summary>
        /// 性能监控内容
        /// </summary>
        public string perf_monitor { get; set; }

        /// <summary>
        /// 防误触设置
        /// </summary>
        public string antimistouch { get; set; }

        /// <summary>
        /// 降频检测设置
        /// </summary>
        public int over_drive { get; set; }

        /// <summary>
        /// 灯效
        /// </summary>
        public int sound_light { get; set; }

        /// <summary>
        /// 内存状态 0:完整内存 1:非完整内存 2:纯英文模式 -1:尚未菜单初始化
        /// </summary>
        public int mem_major { get; set; }

        /// <summary>
        /// 系统状态 0:初始状态 1:点击开启 2:已开启 3:点击关闭 4:已关闭 5:游戏/控制台已关闭,重启注入宝终结性能监控
        /// </summary>
        public int sys_major { get; set; }
    }
}
