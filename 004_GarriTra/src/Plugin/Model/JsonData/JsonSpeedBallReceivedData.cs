namespace GarriTra.Plugin.Model.JsonData
{
    /// <summary>
    /// 加速球最终加速结果数据
    /// </summary>
    public class JsonSpeedBallReceivedData
    {
        /// <summary>
        /// 状态值 0-启动加速 1-正在加速进度更新 2-加速完成
        /// </summary>
        public SpeedBallStauts status { get; set; }

        ///<summary>
        ///进度值 0~100
        ///</summary>
        public int progress { get; set; }

        /// <summary>
        /// title 加速球标题文字
        /// </summary>
        public string title { get; set; }

        ///<summary>
        ///延迟数据
        ///</summary>
        public string delay { get; set; }

        ///<summary>
        ///丢包数据
        ///</summary>
        public string drop { get; set; }

        ///<summary>
        ///节省流量数据
        ///</summary>
        public string flowsum { get; set; }
    }
}
