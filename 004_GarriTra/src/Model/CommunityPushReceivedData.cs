namespace GarriTra.Model
{
    /// <summary>
    /// 社区推送数据
    /// </summary>
    public class CommunityPushReceivedData
    {
        /// <summary>
        /// 用户类型
        /// </summary>
        public int UserType { get; set; }

        /// <summary>
        /// 图片地址
        /// </summary>
        public string Pirurl { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 社区推送Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 弹窗内容
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 弹窗标题
        /// </summary>
        public string Title { get; set; }
    }
}
