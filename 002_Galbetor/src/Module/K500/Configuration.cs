/*
 * Stores device-level settings as a database model, holding the id of the profile the user
 * currently has active.
 */
using Galbetor.Database;
using LiteDB;
using Newtonsoft.Json;

namespace Galbetor.Module.K500
{
    /// <summary>
    ///     QC设备级别的其他信息配置
    /// </summary>
    public class Configuration : BaseModel
    {
        public ObjectId ActivedProfile { get; set; } //用户当前激活的profile
    }
}
