namespace GarriTra.LOE.Model
{
    /// <summary>
    /// Payload of mode_changed.
    /// </summary>
    public class ModeChangedExtraData
    {
        /// <summary>
        /// GameMode as a number.
        /// </summary>
        public int smart_mode { get; set; }
    }
}
