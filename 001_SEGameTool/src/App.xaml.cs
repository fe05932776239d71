/*
 * Runs the tool as one instance per executable path, then mirrors settings from a per-user
 * registry key onto two overlay windows. Startup takes a named mutex. If another process already
 * created it, same-named processes from a different executable path are killed, while a copy from
 * the same path makes this process exit. CreateTask writes the ability value, reads the auxiliary
 * mode, color and FPS mode once and applies them. It then starts a background task that blocks on
 * registry change notifications, rereads the values on each change and marshals window and
 * close-timer updates onto the UI thread. The process ends whenever that watch loop stops or
 * throws.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using Microsoft.Win32;

namespace SEGameTool
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Kept in a field so the named mutex stays owned after Application_Startup returns.
        /// </summary>
        Mutex mutex;
        /// <summary>
        /// Per-user path, under HKEY_CURRENT_USER, that every reader and writer here uses and that
        /// the background task watches for changes.
        /// </summary>
        readonly string configPath = @"SOFTWARE\Evritra\SmartEngine\SEGameToolPlugin\Configs";
        readonly string auxiliaryModeProperty = "AuxiliaryMode";
        readonly string AuxiliaryColorProperty = "AuxiliaryColor";
        readonly string fpsModeProperty = "FpsMode";
        /// <summary>
        /// Value name written by SetAbility.
        /// </summary>
        readonly string ability = "segametool";
        protected void Application_Startup(object sender, StartupEventArgs e)
        {
            bool run;
            // initiallyOwned is true; run comes back false when the named mutex already existed,
            // i.e. another process created it.
            mutex = new Mutex(true, "SEGameTool", out run);
            if (!run)
            {
                Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                int currentId = currentProcess.Id;

                // Only processes with this executable name are checked, and the current one is
                // skipped by id.
                var ps = System.Diagnostics.Process.GetProcessesByName("SEGameTool");
                string currentProcessName = Process.GetCurrentProcess().MainModule.FileName;
                for (int i = 0; i < ps.Count(); i++)
                {
                    if (ps[i].Id != currentId)
                    {
                        String otherProcessName = ps[i].MainModule.FileName;
                        // Compared by full main-module path: a same-named program from another
                        // location is killed, while a second copy of this exact executable makes
                        // this one leave instead.
                        if (currentProcessName != otherProcessName)
                        {
                            ps[i].Kill();
                        }
                        else
                        {
                            // Releases the handle, waits briefly and exits without ever creating
                            // the watcher task.
                            mutex.Dispose();
                            Thread.Sleep(200);
                            Environment.Exit(0);
                            return;
                        }
                    }
                }
            }

            CreateTask();
        }

        /// <summary>
        /// 创建监听任务
        /// </summary>
        void CreateTask()
        {
            // CreateSubKey inside SetAbility also creates the config key if it is absent, which
            // the watcher needs before it can open the key.
            SetAbility(1);
            
            // Mode falls back to 0 and color to a fixed default string when the registry has no
            // value.
            int a_mode = GetAuxiliaryMode();
            string a_color = GetAuxiliaryColor();
            AuxiliaryWindow.Instance.SetWindowState(a_mode, a_color);
            LogHelper.WriteLog("GetAuxiliaryMode:" + a_mode.ToString() + "; GetAuxiliaryColor:" + a_color);

            int f_mode = GetFPSMode();
            FPSWindow.Instance.SetWindowState(f_mode);
            LogHelper.WriteLog("GetFPSMode:" + f_mode.ToString());

            // The closures capture a_mode, a_color and f_mode, so each change notification
            // overwrites these same locals; later reads fall back to the previous values.
            Task t = new Task(() =>
            {
                int multiple = 0;
                IntPtr notifyEvent = IntPtr.Zero;
                IntPtr[] handles = null;
                IntPtr keyHandle = IntPtr.Zero;

                // Retries until the key opens, rewriting the ability value after each failure so
                // the key gets recreated; multiple becomes 1 only once both events exist.
                while (multiple == 0)
                {
                    if (RegistryHelper2.RegOpenKeyEx(RegistryHelper2.HKEY_CURRENT_USER, configPath, RegistryHelper2.RegOption.NonVolatile, (RegistryHelper2.RegSAM.WOW64_64Key | RegistryHelper2.RegSAM.Read), ref keyHandle) == 0)
                    {
                        // Both events are auto-reset and start unsignaled: the registry signals
                        // notifyEvent, and terminateEvent breaks the loop when set.
                        notifyEvent = RegistryHelper2.CreateEvent(IntPtr.Zero, false, false, null);
                        terminateEvent = RegistryHelper2.CreateEvent(IntPtr.Zero, false, false, null);
                        multiple = 1;

                        LogHelper.WriteLog("Multiple:" + multiple.ToString());
                        // Order matters: WaitForMultipleObjects returns 0 for a registry change
                        // and 1 for termination.
                        handles = new IntPtr[2] { notifyEvent, terminateEvent };
                    }
                    else
                    {
                        SetAbility(1);
                    }
                }

                var val = RegistryHelper2.REG_NOTIFY_CHANGE_NAME | RegistryHelper2.REG_NOTIFY_CHANGE_ATTRIBUTES | RegistryHelper2.REG_NOTIFY_CHANGE_LAST_SET | RegistryHelper2.REG_NOTIFY_CHANGE_SECURITY;
                try
                {
                    while (true)
                    {
                        // A registration fires only once, so it is renewed before every wait; it
                        // watches the whole subtree and returns at once, signaling notifyEvent
                        // later.
                        RegistryHelper2.RegNotifyChangeKeyValue(keyHandle, true, val, notifyEvent, true);
                        // waitAll is false so either event wakes the thread, and uint.MaxValue
                        // means no timeout.
                        uint result = RegistryHelper2.WaitForMultipleObjects(2U, handles, false, uint.MaxValue);
                        if (result == 0U)
                        {
                            RegistryKey currentUser = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                            if (multiple == 1)
                            {
                                using (RegistryKey subKey = currentUser.OpenSubKey(configPath))
                                {
                                    // A missing auxiliary mode becomes 0, whereas a missing color
                                    // or FPS mode keeps the value held before this change.
                                    a_mode = (int)subKey?.GetValue(auxiliaryModeProperty, 0);
                                    a_color = subKey?.GetValue(AuxiliaryColorProperty, a_color).ToString();
                                    LogHelper.WriteLog("WaitForMultipleObjects a_mode:" + a_mode.ToString() + "; a_color:" + a_color);                                    

                                    f_mode = (int)subKey?.GetValue(fpsModeProperty, f_mode);

                                    // Windows and Forms timers belong to the UI thread, so the
                                    // update is run there synchronously with Invoke.
                                    this.Dispatcher.Invoke(() =>
                                    {
                                    // The close timer runs only while both modes are 0 or 1, the
                                    // values AuxiliaryWindow treats as off; e.g. a_mode 1 with
                                    // f_mode 0 starts it, and a_mode 2 stops it.
                                    if (a_mode == 0 || a_mode == 1)
                                    {
                                        if (f_mode == 0 || f_mode == 1)
                                        {
                                            TaskHelper.Instance.StartTimerClose();
                                        }
                                        else
                                        {
                                            TaskHelper.Instance.StopTimerClose();
                                        }
                                    }
                                    else
                                    {
                                        TaskHelper.Instance.StopTimerClose();
                                    }

                                        AuxiliaryWindow.Instance.SetWindowState(a_mode, a_color);
                                        FPSWindow.Instance.SetWindowState(f_mode);
                                    });
                                }
                            }
                            
                            currentUser.Close();
                        }
                        else if (result == 1U)
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends the watch loop, and the finally block then terminates the
                    // process.
                    LogHelper.WriteLog("CreateTask catch ex:" + ex.Message);
                }
                finally
                {
                    LogHelper.WriteLog("CreateTask finally Exit");
                    // Pauses two seconds, then ends the whole process however the loop exited.
                    Thread.Sleep(2000);
                    Environment.Exit(0);
                }
            });
            t.Start();
        }

        /// <summary>
        /// 获取辅助窗口模式数据
        /// </summary>
        /// <returns></returns>
        int GetAuxiliaryMode()
        {
            // Reads from the 64-bit view; a missing key, a missing value or a non-int value (the
            // cast throws and is swallowed) all give 0.
            using (RegistryKey subKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).OpenSubKey(configPath, false))
            {
                try
                {
                    if (subKey != null)
                    {
                        object value = subKey.GetValue(auxiliaryModeProperty);
                        if (value != null)
                            return (int)value;
                    }
                }
                catch (Exception ex)
                { }

                return 0;
            }
        }

        /// <summary>
        /// 获取辅助窗口颜色数据
        /// </summary>
        /// <returns></returns>
        string GetAuxiliaryColor()
        {
            // Default in the same brace-wrapped name:number form that
            // AuxiliaryWindow.SetWindowState parses.
            string result = @"{""a"": 255, ""r"": 50, ""g"": 255, ""b"": 50}";

            try
            {
                // Opened through Registry.CurrentUser rather than an explicit 64-bit view like the
                // other readers.
                using (RegistryKey subKey = Registry.CurrentUser.OpenSubKey(configPath))
                {
                    if (subKey != null)
                    {
                        // ToString turns any stored type into text; the default is returned when
                        // the value is absent.
                        result = subKey.GetValue(AuxiliaryColorProperty, result).ToString();
                        subKey.Close();
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return result;
        }

        /// <summary>
        /// 获取游戏FPS模式数据
        /// </summary>
        /// <returns></returns>
        int GetFPSMode()
        {
            using (RegistryKey subKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).OpenSubKey(configPath, false))
            {
                try
                {
                    if (subKey != null)
                    {
                        // as int? yields null for a missing or non-integer value, so both cases
                        // return 0 without an exception.
                        int? value = subKey.GetValue(fpsModeProperty) as int?;
                        if (value.HasValue)
                            return value.Value;
                    }
                }
                catch (Exception ex)
                { }
                return 0;
            }
        }

        /// <summary>
        /// Clamps value to at least 1, creates the key if needed and stores it; returns "true" on
        /// success, or the exception message on failure.
        /// </summary>
        string SetAbility(int value)
        {
            try
            {
                if (value < 1)
                    value = 1;

                using (RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(configPath))
                {
                    if (subKey != null)
                    {
                        subKey.SetValue(ability, value);
                        subKey.Close();
                    }
                    else
                        return null == subKey ? "key == null" : "";
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return "true";
        }

        /// <summary>
        /// Termination event handle, created by the watcher task and placed second in its wait
        /// array.
        /// </summary>
        IntPtr terminateEvent = IntPtr.Zero;
    }
}
