using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GarriTra.LOE.Model
{
    /// <summary>
    /// 内存信息: the fields the plugin sends are kept as they came and passed on unchanged.
    /// </summary>
    public class MEMInfo
    {
        /// <summary>
        /// The fields as received.
        /// </summary>
        [JsonExtensionData]
        public Dictionary<string, JsonElement> Fields { get; set; }
    }

    /// <summary>
    /// 当前模式信息: the fields the plugin sends are kept as they came and passed on unchanged.
    /// </summary>
    public class SmartMode
    {
        /// <summary>
        /// The fields as received.
        /// </summary>
        [JsonExtensionData]
        public Dictionary<string, JsonElement> Fields { get; set; }
    }
}
