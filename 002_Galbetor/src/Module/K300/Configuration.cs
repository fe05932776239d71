/*
 * Holds one LiteDB ObjectId, ActivedProfile, on a Database.BaseModel-derived record.
 */
using LiteDB;

namespace Galbetor.Module.K300
{
    public class Configuration : Database.BaseModel
    {
        public ObjectId ActivedProfile { get; set; }
    }
}
