namespace GarriTra.Model
{
    /// <summary>
    /// Unread is an int rather than a bool because System.Text.Json does not read a JSON number
    /// into a bool.
    /// </summary>
    public class FeedbackInfo
    {
        /// <summary>
        /// 详细信息
        /// </summary>
        public string Detail { get; set; }

        /// <summary>
        /// 消息类型
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// 消息id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 主题
        /// </summary>
        public string Topic { get; set; }

        ///<summary>
        ///是否未读
        ///</summary>
        public int Unread { get; set; }
    }
}
