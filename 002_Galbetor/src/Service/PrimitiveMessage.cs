using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Galbetor.Service
{
    /// <summary>
    /// One JSON message exchanged with the device service over the pipe.
    /// </summary>
    public class PrimitiveMessage
    {
        /// <summary>
        /// Protocol schema, "pipe-1.0" for every request the client sends.
        /// </summary>
        [JsonProperty("schema")]
        public string Schema { get; set; }

        /// <summary>
        /// Request or event path, e.g. "/version" or "/k300/sync".
        /// </summary>
        [JsonProperty("path")]
        public string Path { get; set; }

        /// <summary>
        /// 0 reads, 1 writes (see <see cref="PrimitiveMessageMethod"/> and <see cref="Service.Method"/>).
        /// </summary>
        [JsonProperty("method")]
        public int Method { get; set; }

        /// <summary>
        /// Message category; "request-response" when the service leaves it out.
        /// </summary>
        [JsonProperty("category")]
        public string Category { get; set; }

        /// <summary>
        /// Device session the message belongs to; "*" for global messages.
        /// </summary>
        [JsonProperty("session")]
        public string Session { get; set; }

        /// <summary>
        /// Payload, a JSON object or array.
        /// </summary>
        [JsonProperty("content")]
        public JContainer Content { get; set; }

        /// <summary>
        /// Compact JSON, the payload written to the pipe.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }

        /// <summary>
        /// Indented JSON for the log.
        /// </summary>
        public string ToPrintableString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }

    /// <summary>
    /// Values of <see cref="PrimitiveMessage.Method"/>.
    /// </summary>
    public static class PrimitiveMessageMethod
    {
        public const int GET = 0;
        public const int POST = 1;
    }

    /// <summary>
    /// Values of <see cref="PrimitiveMessage.Method"/> under the names the mouse clients use.
    /// </summary>
    public static class Method
    {
        public const int Read = 0;
        public const int Write = 1;
    }

    /// <summary>
    /// Method values of service control requests.
    /// </summary>
    public enum ImcStatus
    {
        IMC_REQUEST = 1
    }
}
