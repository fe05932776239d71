using System.Collections.Generic;

namespace GarriTra.Model
{
    /// <summary>
    /// An available update, shown by UpdateBalloon.
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>
        /// New version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// What the update brings, one line an entry.
        /// </summary>
        public List<string> UpdateList { get; set; }
    }
}
