/*
 * Wraps the native LZSpeeding.dll through P/Invoke behind the PluginProxyBase overrides.
 * InitPlugin calls the native Init and records the result in CanUse. RegisterDelegate,
 * CallSpecialMethod and Execute do nothing unless CanUse is true, so they depend on InitPlugin
 * having run first. Notifications raised by the DLL come back through SubPluginNotify_Callback,
 * which logs them and relays them, tagged with PluginName, to the parent callback. UninitPlugin
 * clears CanUse around the native UnInit and restores it only when UnInit reports failure.
 */
using GarriTra.Plugin.Model;
using GarriTra.Util;
using System;
using System.Runtime.InteropServices;
using GarriTra.Plugin.Popups;
using GarriTra.Common;
using GarriTra.Plugin.Model.JsonData;

namespace GarriTra.Plugin.PluginProxies
{
    /// <summary>
    /// 控制狙击手的插件
    /// </summary>
    public class PluginProxyLZSpeeding : PluginProxyBase
    {
        #region Private Attribute

        /// <summary>加速模块名</summary>
        private const string dllFileName = @"./trayplugin/LZSpeeding.dll";

        #endregion

        #region Dll Import

        /// <summary>
        /// 初始化加速插件
        /// </summary>
        /// <returns></returns>
        [DllImport(dllFileName, EntryPoint = "Init", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool Init();

        /// <summary>
        /// 设置 C# 端用于接收来自加速插件的通知
        /// </summary>
        /// <param name="pluginNotifyCallback"></param>
        [DllImport(dllFileName, EntryPoint = "SetNotifyFunc", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SetNotifyFunc(SubPluginDllNotifyCallback pluginNotifyCallback);

        /// <summary>
        /// 调用加速插件的方法
        /// </summary>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        [DllImport(dllFileName, EntryPoint = "CallMethod", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool CallMethod(string jsonData);

        /// <summary>
        /// 获取加速插件的特殊数据
        /// </summary>
        /// <param name="type"></param>
        /// <param name="szResponse"></param>
        /// <returns></returns>
        [DllImport(dllFileName, CharSet = CharSet.Unicode, EntryPoint = "GetServerInterfaceData", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool GetServerInterfaceData(int type, IntPtr szResponse);

        /// <summary>
        /// 反初始化加速插件
        /// </summary>
        /// <returns></returns>
        [DllImport(dllFileName, EntryPoint = "UnInit", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool UnInit();

        #endregion

        #region Construction

        /// <summary>
        /// Hands the parent notification callback and the DLL path to the base class; no native
        /// call is made here.
        /// </summary>
        public PluginProxyLZSpeeding(PluginDllNotifyCallback parentPluginNotifyCallback) : base(parentPluginNotifyCallback, dllFileName)
        { }

        #endregion

        #region Override Method

        protected override void InitPlugin()
        {
            try
            {
                if (Init())
                {
                    CanUse = true;
                    LogHelper.Log($"[PluginProxyLZSpeeding] [InitPlugin] 初始化 {dllFileName} 成功。");
                }
                else
                {
                    // A false return from Init disables every later call on this proxy.
                    CanUse = false;
                    LogHelper.Log($"[PluginProxyLZSpeeding] [InitPlugin] 初始化 {dllFileName} 失败。");
                }
            }
            catch (Exception ex)
            {
                // An exception, for example when the DLL or its entry point cannot be loaded, is
                // only logged, and CanUse keeps the value it had before.
                LogHelper.Log($"[PluginProxyLZSpeeding] [InitPlugin] 初始化 {dllFileName} 异常：ex = {ex.Message}");
            }
        }

        protected override void RegisterDelegate()
        {
            // Skipped when Init failed, so an uninitialised DLL is never given a callback pointer.
            if (CanUse)
            {
                try
                {
                    // A false return or an exception is only logged; CanUse stays true, so
                    // commands still go through without notifications.
                    if (SetNotifyFunc(subPluginNotifyCallback))
                    {
                        LogHelper.Log($"[PluginProxyLZSpeeding] [RegisterDelegate] 向 {dllFileName} 注册回调成功。");
                    }
                    else
                    {
                        LogHelper.Log($"[PluginProxyLZSpeeding] [RegisterDelegate] 向 {dllFileName} 注册回调失败。");
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log($"[PluginProxyLZSpeeding] [RegisterDelegate] 向 {dllFileName} 注册回调异常：ex = {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Maps a method name to the type code GetServerInterfaceData expects, and the DLL writes
        /// its answer into the caller-supplied response buffer. A disabled plugin or an unknown
        /// name returns false. A null method makes Equals throw inside the try, which is logged and
        /// also returns false.
        /// </summary>
        internal override bool CallSpecialMethod(string method, IntPtr response)
        {
            if (CanUse)
            {
                try
                {
                    LogHelper.Log($"[PluginProxyLZSpeeding] [CallSpecialMethod] 调用 method =  {method}");

                    // string.Equals is ordinal and case-sensitive, so "getpushdata" matches no
                    // branch and ends at false.
                    if (method.Equals("GetFeedbackData"))
                    {
                        // Codes: GetFeedbackData → 0, GetPushData → 1, GetServerSwitch → 2,
                        // GetCommunityData → 3.
                        return GetServerInterfaceData(0, response);
                    }
                    else if (method.Equals("GetPushData"))
                    {
                        return GetServerInterfaceData(1, response);
                    }
                    else if (method.Equals("GetServerSwitch"))
                    {
                        return GetServerInterfaceData(2, response);
                    }
                    else if (method.Equals("GetCommunityData"))//社区推送
                    {
                        return GetServerInterfaceData(3, response);
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.Log($"[PluginProxyLZSpeeding] [CallSpecialMethod] 调用 {dllFileName} 的 CallSpecialMethod 异常： ex = {ex.Message}");
                }
            }

            return false;
        }

        /// <summary>
        /// Forwards the JSON command string unchanged to the native CallMethod. Success, failure
        /// and exceptions are only logged, so the caller gets no result.
        /// </summary>
        internal override void Execute(string jsonData)
        {
            if (CanUse)
            {
                try
                {
                    if (CallMethod(jsonData))
                    {
                        LogHelper.Log($"[PluginProxyLZSpeeding] [Execute] 调用 {dllFileName} 的 CallMethod 成功：json_data = {jsonData}。");
                    }
                    else
                    {
                        LogHelper.Log($"[PluginProxyLZSpeeding] [Execute] 调用 {dllFileName} 的 CallMethod 失败：json_data = {jsonData}。");
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log($"[PluginProxyLZSpeeding] [Execute] 调用 {dllFileName} 的 CallMethod 异常：json_data = {jsonData}, ex = {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Runs whether or not Init succeeded. It has no try/catch, so an exception from UnInit
        /// reaches the caller with CanUse left false.
        /// </summary>
        internal override void UninitPlugin()
        {
            // Cleared before teardown so Execute and CallSpecialMethod stop issuing native calls
            // while UnInit runs.
            CanUse = false;

            if (UnInit())
            {
                LogHelper.Log($"[PluginProxyLZSpeeding] [UninitPlugin] 反初始化 {dllFileName} 成功。");
            }
            else
            {
                // After a failed UnInit the plugin counts as usable again.
                CanUse = true;
                LogHelper.Log($"[PluginProxyLZSpeeding] [UninitPlugin] 反初始化 {dllFileName} 失败。");
            }
        }

        /// <summary>
        /// Always true for this plugin.
        /// </summary>
        internal override bool IsRegisterCallback => true;

        protected override void SubPluginNotify_Callback(PluginNotifyCategory category, string jsonData)
        {
            LogHelper.Log($"[PluginProxyLZSpeeding] [SubPluginNotify_Callback] 收到来自 {PluginName} 的回调：category = {category}， json_data = {jsonData}。");

            // Without a parent callback the notification is only logged; otherwise category and
            // JSON are passed on unchanged.
            if (parentPluginNotifyCallback != null)
            {
                parentPluginNotifyCallback(PluginName, category, jsonData);
            }
        }

        #endregion
    }
}
