/*
 * Wraps the native ludp.dll event-reporting library and a device-hash call in WrapPlugin.dll. The
 * static constructor decides once whether events may be sent: the registry opt-out flag must be
 * off and ludp.dll must pass a signature check, and only then is the native library initialised.
 * TrackEvent copies a string dictionary into an unmanaged array of BSTR key/value pairs under a
 * lock, calls trackEvent2 and frees that memory. AutoReport gathers mode and switch states from
 * registry and global state into the periodic status event and sends it through TrackEvent. The
 * two ID getters return fixed fallback strings when their native call throws.
 */
using GarriTra.Util;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace GarriTra
{
    class LudpHelper
    {
        /// <summary>
        /// Assigned in the static constructor. TrackEvent holds it for the whole marshal, call and
        /// free sequence.
        /// </summary>
        private static readonly object ludpLock = null;

        /// <summary>
        /// ludp AppToken
        /// </summary>
        private static readonly string appToken = "YOUR_LUDP_APP_TOKEN";
        /// <summary>
        /// 初始化ludp开关
        /// </summary>
        private static Boolean isTrack = false;

        /// <summary>
        /// 是否第一次启动LZTray
        /// </summary>
        private static bool firstStart = true;

        /// <summary>
        /// 是否通过验签机制
        /// </summary>
        private static bool isValidSign = false;

        /// <summary>
        /// 上报
        /// </summary>
        /// <param name="hWnd">应用程序窗口，不能为空</param>
        /// <param name="AppToken">应用程序标识</param>
        /// <param name="AppVersionName">应用程序版本</param>
        /// <param name="AppCodeName">应用程序代码</param>
        /// <param name="CacheDir">事件上报存储目录</param>
        /// <param name="sChannel">渠道号</param>
        /// <param name="ProxyServer">代理服务器</param>
        /// <param name="bCustomProxy">是否自定义设置代理服务器</param>
        /// <param name="CacheMaxSize">一次数据包大小上限</param>
        /// <returns>负数 失败</returns>
        [DllImport("ludp.dll", EntryPoint = "initialize", CharSet = CharSet.Unicode)]
        static extern int Initialize(IntPtr hWnd, string sAppToken,
            string sAppVersionName = "", UInt32 sAppVersionCode = 100, string sCacheDir = "",
            string sChannel = "", String sProxyServer = "", Boolean bCustomProxy = false, Int32 iLogLevel = 2, UInt32 CacheMaxSize = 0);

        /// <summary>
        /// 数据打点
        /// </summary>
        /// <param name="sCategory">目前支持String， int, double</param>
        /// <param name="sAction"></param>
        /// <param name="sLabel"></param>
        /// <param name="iValue"></param>
        /// <param name="iPairCount"></param>
        /// <param name="pPairs"></param>
        /// <returns></returns>
        [DllImport("ludp.dll", EntryPoint = "trackEvent2", CharSet = CharSet.Unicode)]
        static extern int TrackEvent2(string sCategory, string sAction, string sLabel, int iValue, int iPairCount, IntPtr pPairs);

        [DllImport("ludp.dll", EntryPoint = "initialize2", CharSet = CharSet.Unicode)]
        static extern int Initialize2(IntPtr hWnd, IntPtr config);

        [DllImport("ludp.dll", EntryPoint = "getUniqeDeviceID", CharSet = CharSet.Unicode)]
        static extern String GetUniqeDeviceID();

        /// <summary>
        /// 获取Warp SN Hash值
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        [DllImport("WrapPlugin.dll", EntryPoint = "GetDeviceSNHash", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetDeviceSNHash([MarshalAs(UnmanagedType.LPTStr)] StringBuilder buffer, int size);

        /// <summary>
        /// Runs once, before the first use of any member. Any exception is logged and swallowed,
        /// leaving isTrack and isValidSign at whatever values had been reached.
        /// </summary>
        static LudpHelper()
        {
            try
            {
                LogHelper.Log("初始化Ludp。");
                // Created before the registry and signature calls, so an exception from those
                // still leaves TrackEvent a lock object to take.
                ludpLock = new object();
                // Tracking is the inverse of the stored quit flag: a user who has quit the plan
                // gets isTrack false.
                isTrack = !RegistryHelper.Instance.GetIsQuitUEPlan();

                if (VerifySignature.Verify("ludp.dll"))
                {
                    isValidSign = true;
                    // Positional arguments are: no window handle, the token, the registry version
                    // as version name, version code 100, no cache dir, SupplyID as channel, no
                    // proxy, log level 2 and cache max size 0.
                    Initialize(IntPtr.Zero, appToken, RegistryHelper.Instance.GetVersion(), 100, "", RegistryHelper.Instance.SupplyID, "", false, 2, 0);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("初始化Ludp失败：ex = " + ex.Message);
            }
        }

        /// <summary>
        /// 数据打点
        /// </summary>
        /// <param name="category">事件目录</param>
        /// <param name="action">事件动作</param>
        /// <param name="label">事件名称</param>
        /// <param name="dicParams">参数</param>
        public static void TrackEvent(String category, String action, String label, IDictionary<string, string> dicParams)
        {
            lock (ludpLock)
            {
                try
                {
                    // Both gates must pass: if the signature check failed or the user opted out,
                    // the call returns before any memory is allocated.
                    if (!isValidSign || !isTrack)
                    {
                        return;
                    }

                    List<ParamPair> listParams = new List<ParamPair>();
                    IntPtr pPairs;
                    // A null dictionary yields zero pairs, and the native call is still made with
                    // a count of 0.
                    if (dicParams != null)
                    {
                        foreach (var key in dicParams.Keys)
                        {
                            // Each key and value is copied into its own BSTR. These copies are
                            // released only after trackEvent2 returns, which is the loop below.
                            IntPtr keyPtr = Marshal.StringToBSTR(key);
                            IntPtr valuePtr = Marshal.StringToBSTR(dicParams[key]);

                            listParams.Add(new ParamPair { Key = keyPtr, Value = valuePtr });
                            LogHelper.Log("\t[LudpHelper] [TrackEvent] key = " + key + ", value = " + dicParams[key]);
                        }
                    }

                    // Allocates one contiguous block holding count times the ParamPair size, laid
                    // out as a native array.
                    pPairs = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ParamPair)) * listParams.Count);

                    for (int i = 0; i < listParams.Count; i++)
                    {
                        // Pair i starts at base plus i times the struct size. For example, with
                        // three pairs the last one (i = 2) begins two struct sizes past pPairs.
                        IntPtr offset = new IntPtr(pPairs.ToInt64() + Marshal.SizeOf(typeof(ParamPair)) * i);
                        Marshal.StructureToPtr(listParams[i], offset, true);
                    }

                    // The numeric value argument is always sent as 0; the data travels only in the
                    // pairs.
                    TrackEvent2(category, action, label, 0, listParams.Count, pPairs);
                    // Freed only after the native call returns, so the library must not keep these
                    // pointers beyond the call.
                    Marshal.FreeHGlobal(pPairs);
                    foreach (var pair in listParams)
                    {
                        Marshal.FreeBSTR(pair.Key);
                        Marshal.FreeBSTR(pair.Value);
                    }
                    // dicParams?.Count prints as an empty value when no dictionary was passed.
                    LogHelper.Log(string.Format("[LudpHelper] [TrackEvent] 数据打点成功：category = {0}, action = {1}, label = {2}, param_count = {3}: ", category, action, label, dicParams?.Count));
                }
                catch (Exception e)
                {
                    LogHelper.Log("[LudpHelper] [TrackEvent] 数据打点失败：error = " + e.Message + ", category = " + category + ", action = " + action);
                }
            }
        }


        /// <summary>
        /// 定时自动上报【事件ID：LZ_appActive】
        /// 暂时无需定制唯一ID，不宽分机种，每个型号
        /// </summary>
        public static void AutoReport()
        {
            // Sends one LZ_appActive event carrying five string fields, then clears firstStart, so
            // only the first report in a process run carries firstStart = 1.
            LogHelper.Log("[LudpHelper] [AutoReport]开始定时自动上报数据。");

            String performanceModeStatus = "performanceModeStatus";
            String st0;
            // Modes map to codes: Quiet 1, Balance 2, Beast 3, Customize 4, Extreme 224; any other
            // value gives 0.
            switch (GlobalCurrentStatus.CurrentGameMode)
            {
                case GameMode.Quiet:
                    st0 = "1";
                    break;
                case GameMode.Balance:
                    st0 = "2";
                    break;
                case GameMode.Beast:
                    st0 = "3";
                    break;
                case GameMode.Customize:
                    st0 = "4";
                    break;
                case GameMode.Extreme:
                    st0 = "224";
                    break;
                default:
                    st0 = "0";
                    break;
            }

            String settingStartStatus = "settingStartStatus";
            String st1 = RegistryHelper.Instance.GetIsGarriTraAutoRun() ? "1" : "0";

            String gameAssistantStatus = "gameAssistantStatus";
            //OCSwitch
            String st2 = RegistryHelper.Instance.GetIsPerformOCMode() ? "1" : "0";
            //MLswitch
            if (GlobalCurrentStatus.IsMLSupport)
            {
                // st2 becomes "OC-ML". For example, OC mode on with ML unsupported gives "1-0".
                st2 += "-1";
            }
            else
            {
                // The array string then reads, for example, "[1-0,1,0,1]" for OC on, ML off, boost
                // on, monitor off and anti-mistouch on.
                st2 += "-0";
            }
            //加速功能：BW_GamingBoost switch
            String st3 = RegistryHelper.Instance.GetIsGamingBoost() ? "1" : "0";
            //性能监视器：LZGamingViewer switch
            String st4 = RegistryHelper.Instance.GetIsPerformMonitor() ? "1" : "0";
            //防误触：AntiMistouch switch
            String st5 = RegistryHelper.Instance.GetIsMisTouch() ? "1" : "0";
            //生成上报数据
            String st6 = "[" + st2 + "," + st3 + "," + st4 + "," +st5 + "]";

            String firstStatus = "firstStart";
            String st7 = firstStart ? "1" : "0";

            String gameAssMasterSwitchStatus = "gameAssMasterSwitchStatus";
            // Only a stored value of exactly 1 counts as on; any other integer reports "0".
            String st8 = RegistryHelper.Instance.GetRegistryIntDataForKey("GameAssistSwitch") == 1 ? "1" : "0";

            Dictionary<string, string> dicValues = new Dictionary<string, string>()
            {
                { performanceModeStatus, st0 },
                { settingStartStatus, st1 },
                { gameAssistantStatus, st6 },
                { firstStatus, st7 },
                { gameAssMasterSwitchStatus, st8 }
            };

            // Sent with an empty label. TrackEvent decides on its own whether anything is actually
            // transmitted.
            TrackEvent("LZ_appActive", "LZ_palletActive", "", dicValues);

            // Cleared even when TrackEvent skipped or failed, because TrackEvent catches its own
            // exceptions and returns normally.
            firstStart = false;
            LogHelper.Log("[LudpHelper] [AutoReport]定时自动上报数据结束。");
        }

        public static Boolean IsTrack { get => isTrack; }

        public static Boolean FirstStart { get => firstStart; }

        /// <summary>
        /// 获取uuid
        /// </summary>
        /// <returns>错误返回：10000</returns>
        public static String GetUUID()
        {
            // "10000" is returned only if the native call throws; otherwise the library's result
            // is passed through as is.
            string uuid = "10000";
            try
            {
                uuid = GetUniqeDeviceID();
            }
            catch (Exception e)
            {
                LogHelper.Log("[LudpHelper] [GetUUID] 失败：error = " + e.Message + ", ");
            }

            return uuid;
        }


        /// <summary>
        /// 获取Warp设备SNHash
        /// </summary>
        /// <returns>错误返回：10001</returns>
        public static String GetWarpSNHash()
        {
            // "10001" is returned only if the native call throws; otherwise the result is whatever
            // text the call left in the buffer.
            string warpSNHash = "10001";
            try
            {
                StringBuilder buffer = new StringBuilder(256);
                GetDeviceSNHash(buffer, 260);
                warpSNHash = buffer.ToString();
                // Clearing the builder does not change warpSNHash, which already holds its own
                // string from ToString.
                buffer.Clear();
            }
            catch (Exception e)
            {
                LogHelper.Log("[LudpHelper] [GetWarpSNHash] 失败：error = " + e.Message + ", ");
            }

            return warpSNHash;
        }
    }
}
