/*
 * Base for stored records: an ObjectId key plus three bool-returning delegates that, once
 * EnableOpeartion binds them to a LiteDB collection, write or remove the object itself.
 */
using LiteDB;
using System;

namespace Galbetor.Database
{
    public class BaseModel
    {
        public ObjectId Id { get; set; }

        // Operation
        [BsonIgnore]
        public Func<bool> Upsert { get; protected set; }

        [BsonIgnore]
        public Func<bool> Updata { get; protected set; }

        [BsonIgnore]
        public Func<bool> Delete { get; protected set; }

        static public void EnableOpeartion<T>(ILiteCollection<T> Collection, T o) where T : BaseModel
        {
            o.Upsert = () => Collection.Upsert(o);
            o.Updata = () => Collection.Update(o);
            // The lambda reads o.Id when it is called, so the current Id at that time is the one
            // deleted.
            o.Delete = () => Collection.Delete(o.Id);
        }

        static public void DisableOpeartion<T>(T o) where T : BaseModel
        {
            o.Upsert = null;
            o.Updata = null;
            o.Delete = null;
        }
    }
}
