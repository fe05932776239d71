/*
 * Base class for configuration data that raises PropertyChanged for change notification. Its JSON
 * derived-type attributes let System.Text.Json write a type discriminator when serializing through
 * the base type, and restore Account, ConfigData, ManagerInfo or NumberConfig instances from it.
 */
using System;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace GarriTra.Config.Model.Base
{
    /// <summary>
    /// 配置数据 基类
    /// </summary>
    [Serializable]
    [JsonDerivedType(typeof(Account), "Account")]
    [JsonDerivedType(typeof(ConfigData), "ConfigData")]
    [JsonDerivedType(typeof(ManagerInfo), "ManagerInfo")]
    [JsonDerivedType(typeof(NumberConfig), "NumberConfig")]
    public class ConfigDataBase : INotifyPropertyChanged
    {
        #region Event

        /// <summary>
        /// 属性值改变的时候触发此事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Protected Method

        /// <summary>
        /// Subclasses call this with a property name, which is passed unchanged into the event
        /// args.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // With no subscribers the event field is null, so the raise is skipped instead of
            // throwing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
