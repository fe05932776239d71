namespace GarriTra.Model
{
    /// <summary>
    /// A row of a process list.
    /// </summary>
    public class ProcessInfo
    {
        /// <summary>
        /// Process id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Memory the process uses.
        /// </summary>
        public int Memory { get; set; }
    }
}
