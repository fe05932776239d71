namespace GarriTra.LOE.Model
{
    /// <summary>
    /// Custom envelope: type, action and payload, without header, timestamp and code.
    /// </summary>
    public class EvritraOneCustomMessageInfo<T>
    {
        /// <summary>
        /// Message type name.
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// Action name.
        /// </summary>
        public string action { get; set; }

        /// <summary>
        /// Payload.
        /// </summary>
        public T extra { get; set; }
    }
}
