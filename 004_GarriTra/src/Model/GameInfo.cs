namespace GarriTra.Model
{
    /// <summary>
    /// The game that started or ended.
    /// </summary>
    public class GameInfo
    {
        /// <summary>
        /// Full game name.
        /// </summary>
        public string GameName { get; set; }

        /// <summary>
        /// Process name.
        /// </summary>
        public string ProcessName { get; set; }

        /// <summary>
        /// Process id.
        /// </summary>
        public int ProcessId { get; set; }
    }
}
