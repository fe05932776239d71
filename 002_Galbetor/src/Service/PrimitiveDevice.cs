using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Galbetor.Service
{
    /// <summary>
    /// A device the service reports.
    /// </summary>
    public class PrimitiveDevice
    {
        /// <summary>
        /// System path of the device.
        /// </summary>
        [JsonProperty("devicePath")]
        public string DevicePath { get; set; }

        /// <summary>
        /// Model name: K300, K500, M300, M500 or M600.
        /// </summary>
        [JsonProperty("modelName")]
        public string ModelName { get; set; }

        /// <summary>
        /// Session that addresses the device in every later message.
        /// </summary>
        [JsonProperty("session")]
        public string Session { get; set; }

        /// <summary>
        /// Fields beyond the three above (e.g. deviceMode); null when there are none.
        /// </summary>
        [JsonProperty("extra")]
        public JObject Extra { get; set; }
    }
}
