using System.Collections.Generic;

namespace GarriTra.Plugin.Model.JsonData
{
    /// <summary>
    /// System.Text.Json uses property names as written by default, so these lowercase names are the
    /// JSON keys. Renaming one changes the wire format.
    /// </summary>
    public class JsonCallMethodData
    {
        /// <summary>
        /// <summary>指令ID</summary>
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// <summary>指令名称</summary>
        /// </summary>
        public string method { get; set; }

        /// <summary>
        /// <summary>指令参数</summary>
        /// </summary>
        public List<string> param { get; set; }

        /// <summary>
        /// <summary>用户操作</summary>
        /// </summary>
        public string useroper { get; set; }
    }
}
