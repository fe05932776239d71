namespace GarriTra.Plugin.Model.JsonData
{
    /// <summary>
    /// 需要通过 弹窗 进行通知的数据
    /// </summary>
    public class JsonPopupReceivedData
    {
        /// <summary>
        /// 弹窗正文内容
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 弹窗显示持续时间 毫秒为单位、-1：不消失
        /// </summary>
        public int duration { get; set; }

        /// <summary>
        /// 加速状态 见狙击手主程序 LogoType 定义
        /// </summary>
        public PopupLogoType logo_id { get; set; }

        /// <summary>
        /// 弹窗标题
        /// </summary>
        public string title { get; set; }

        ///<summary>
        ///样式选择 --ok默认 -2：三个按钮 -4：两个按钮
        ///</summary>
        public PopupStyleType style_id { get; set; }

        /// <summary>
        /// --button触发 免费加速按钮要超链接才需要--
        /// </summary>
        public string action { get; set; }

        /// <summary>
        /// button文本
        /// </summary>
        public string button_text { get; set; }
    }
}
