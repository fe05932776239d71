using Galbetor.Database;
using LiteDB;

namespace Galbetor.Module.M600
{
    public class Configuration : BaseModel
    {
        public Configuration() : base()
        {
        }

        /// <summary>
        /// LiteDB maps this by its property name, so renaming it changes the stored field.
        /// </summary>
        public ObjectId ActivedProfile { get; set; }

        /// <summary>
        /// The device's profile flash counter last reported by /m600/flash_count. A sync whose
        /// counter differs re-sends the active profile.
        /// </summary>
        public int ActiveFlashCount { get; set; }
    }
}
