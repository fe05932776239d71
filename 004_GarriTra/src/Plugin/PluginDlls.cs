using System.Collections.Generic;
using GarriTra.Plugin.Model;
using GarriTra.Plugin.Model.JsonData;
using GarriTra.Plugin.PluginProxies;
using GarriTra.Util;

namespace GarriTra.Plugin
{
    /// <summary>
    /// Plugin manager: creates and keeps the proxies, routes calls to them by name and hands on their notifications.
    /// </summary>
    public partial class PluginDlls
    {
        private static readonly object instanceLock = new object();
        private static PluginDlls instance;

        private readonly List<PluginProxyBase> pluginProxies = new List<PluginProxyBase>();

        /// <summary>
        /// Kept referenced: the proxies hand it to native code.
        /// </summary>
        private readonly PluginDllNotifyCallback pluginDllNotifyCallback;

        /// <summary>
        /// Every plugin notification, as it came.
        /// </summary>
        public event PluginEventDelegate PluginEventDelegate;

        private PluginDlls()
        {
            pluginDllNotifyCallback = PluginDllNotify_Callback;
            pluginProxies.Add(new PluginProxyLZSpeeding(pluginDllNotifyCallback));
        }

        /// <summary>
        /// The shared instance; the first use loads the plugins.
        /// </summary>
        public static PluginDlls Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new PluginDlls();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Hands a plugin notification on: raises PluginEventDelegate, shows a Popup as a balloon and opens the
        /// speed ball on SpeedBall status Open.
        /// </summary>
        public void PluginDllNotify_Callback(string pluginName, PluginNotifyCategory category, string jsonData)
        {
            LogHelper.Log($"[PluginDlls] [PluginDllNotify_Callback] plugin_name = {pluginName}, category = {category}, json_data = {jsonData}");
            PluginEventDelegate?.Invoke(pluginName, category, jsonData);

            if (category == PluginNotifyCategory.Popup)
            {
                JsonPopupReceivedData popup = JsonHelper.StringToObject<JsonPopupReceivedData>(jsonData);
                if (popup == null)
                {
                    return;
                }
                ShowPopup(new PopupData
                {
                    Title = popup.title,
                    Content = popup.content,
                    StyleId = popup.style_id,
                    PluginName = pluginName,
                    Action = popup.action,
                    ButtonText = popup.button_text,
                }, popup.duration);
            }
            else if (category == PluginNotifyCategory.SpeedBall)
            {
                JsonSpeedBallReceivedData speedBall = JsonHelper.StringToObject<JsonSpeedBallReceivedData>(jsonData);
                if (speedBall != null && speedBall.status == SpeedBallStauts.Open)
                {
                    ShowSpeedBall(new SpeedBallData
                    {
                        Title = speedBall.title,
                        Delay = speedBall.delay,
                        Drop = speedBall.drop,
                        Flowsum = speedBall.flowsum,
                        Progress = speedBall.progress,
                    });
                }
            }
        }

        /// <summary>
        /// Calls the plugin whose PluginName matches with the JSON command.
        /// </summary>
        public void Execute(string pluginName, string json)
        {
            PluginProxyBase proxy = pluginProxies.Find(p => p.PluginName == pluginName);
            if (proxy == null)
            {
                LogHelper.Log($"[PluginDlls] [Execute] 未找到插件：plugin_name = {pluginName}");
                return;
            }
            proxy.Execute(json);
        }

        /// <summary>
        /// Unloads every plugin that was loaded.
        /// </summary>
        public void UninitPlugins()
        {
            foreach (PluginProxyBase proxy in pluginProxies)
            {
                try
                {
                    if (proxy.CanUse)
                    {
                        proxy.UninitPlugin();
                    }
                }
                catch (System.Exception ex)
                {
                    LogHelper.Log($"[PluginDlls] [UninitPlugins] 反初始化 {proxy.PluginName} 异常：ex = {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Shows the popup on the tray icon for duration ms (-1: until closed).
        /// </summary>
        partial void ShowPopup(PopupData data, int duration);

        /// <summary>
        /// Opens the speed ball window.
        /// </summary>
        partial void ShowSpeedBall(SpeedBallData data);
    }
}
