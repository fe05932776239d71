namespace GarriTra.Model
{
    /// <summary>
    /// 清理内存完成的数据
    /// </summary>
    public class GameCleanMemoryCompletedReceivedData
    {
        /// <summary>
        /// 清理的内存
        /// </summary>
        public int CleanedMemory { get; set; }

        /// <summary>
        /// 内存
        /// </summary>
        public int Dram { get; set; }
    }
}
