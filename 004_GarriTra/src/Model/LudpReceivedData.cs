using System.Collections.Generic;

namespace GarriTra.Model
{
    /// <summary>
    /// param is a list of key/value pairs, not a dictionary. This keeps the order and any duplicate
    /// keys as received.
    /// </summary>
    public class LudpReceivedData
    {
        /// <summary>
        /// 统计分类
        /// </summary>
        public string category { get; set; }

        /// <summary>
        /// 统计动作
        /// </summary>
        public string action { get; set; }

        /// <summary>
        /// 统计标签
        /// </summary>
        public string label { get; set; }

        /// <summary>
        /// 统计参数
        /// </summary>
        public List<LudpParam> param { get; set; }
    }

    public class LudpParam
    {
        /// <summary>
        /// 统计参数key
        /// </summary>
        public string key { get; set; }

        /// <summary>
        /// 统计参数值
        /// </summary>
        public string value { get; set; }
    }
}
