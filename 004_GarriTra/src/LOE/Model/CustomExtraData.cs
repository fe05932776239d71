namespace GarriTra.LOE.Model
{
    /// <summary>
    /// Payload of a custom message.
    /// </summary>
    public class CustomExtraData
    {
        /// <summary>
        /// The message text.
        /// </summary>
        public string message { get; set; }
    }
}
