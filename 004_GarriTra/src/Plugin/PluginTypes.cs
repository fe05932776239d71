/*
 * Declares the plugin notification callbacks and the enums that classify plugin messages, popups,
 * speed-ball states and user actions. PluginDllNotifyCallback is the native-callable form, and
 * PluginEventDelegate has the same shape for managed subscribers.
 */
using System.Runtime.InteropServices;

namespace GarriTra.Plugin
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void PluginDllNotifyCallback(string pluginName, PluginNotifyCategory category, string jsonData);

    public delegate void PluginEventDelegate(string pluginName, PluginNotifyCategory category, string jsonData);

    public enum PluginNotifyCategory
    {
        Unknow = 0,
        Popup = 1,
        CallMethodCallback = 2,
        /// <summary>
        /// SpeedBall is 101, leaving a gap after CallMethodCallback (2).
        /// </summary>
        SpeedBall = 101,
    }

    public enum PopupLogoType
    {
        None = 0,
        LogionZone = 1,
    }

    public enum PopupStyleType
    {
        Unknow = 0,
        Style1 = 1,
        Style2 = 2,
        FeedBack = 3,
    }

    public enum SpeedBallStauts
    {
        Unknow = 0,
        Open = 1,
        Speeding = 2,
        Completed = 3,
        Close = 4,
    }

    public enum UserOperType
    {
        /// <summary>
        /// The values start at 1, so default(UserOperType), which is 0, has no name.
        /// </summary>
        ok = 1,
        close = 2,
    }
}
