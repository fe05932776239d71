using GarriTra.Config.Model.Base;

namespace GarriTra.Config.Model
{
    /// <summary>
    /// 账户配置
    /// </summary>
    public class Account : ConfigDataBase
    {
    }

    /// <summary>
    /// 配置数据
    /// </summary>
    public class ConfigData : ConfigDataBase
    {
    }

    /// <summary>
    /// 管理信息
    /// </summary>
    public class ManagerInfo : ConfigDataBase
    {
    }

    /// <summary>
    /// 数字配置
    /// </summary>
    public class NumberConfig : ConfigDataBase
    {
    }
}
