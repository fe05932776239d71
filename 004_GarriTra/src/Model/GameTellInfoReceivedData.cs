namespace GarriTra.Model
{
    /// <summary>
    /// 支持光动/语音灯的数据
    /// </summary>
    public class GameTellInfoReceivedData
    {
        /// <summary>
        /// mlSupportFlag==1 语音灯  =2光动
        /// </summary>
        public int MLSupport { get; set; }
    }
}
