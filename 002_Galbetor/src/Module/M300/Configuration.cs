/*
 * Model derived from BaseModel that holds one LiteDB ObjectId, ActivedProfile.
 */
using Galbetor.Database;
using LiteDB;

namespace Galbetor.Module.M300
{
    public class Configuration : BaseModel
    {
        public Configuration() : base()
        {
        }

        public ObjectId ActivedProfile { get; set; }
    }
}
