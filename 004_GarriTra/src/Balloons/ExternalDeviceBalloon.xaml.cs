/*
 * A WPF user control shown as a taskbar balloon for an external device, bound to the device info
 * passed to its constructor. When loaded it records a view event carrying the device's PID and
 * VID. Its open button starts a launcher from the application base path, then starts a HID helper
 * from a registry-supplied directory with the device's pid and vid. Each program starts only after
 * its signature check passes, and then the balloon closes and a click event is recorded. Closing
 * goes through the TaskbarIcon that hosts the control.
 */
using Hardcodet.Wpf.TaskbarNotification;
using GarriTra.Model;
using GarriTra.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace GarriTra.Balloons
{
    public partial class ExternalDeviceBalloon : UserControl
    {
        /// <summary>
        /// 显示在提示框中的文本
        /// </summary>
        public static readonly DependencyProperty BalloonTextProperty = DependencyProperty.Register(nameof(BalloonText), typeof(string), typeof(ExternalDeviceBalloon), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Device shown by the balloon and also the DataContext, so XAML bindings read from it; may
        /// be null, which the tracking code tolerates through null-conditional access.
        /// </summary>
        private ExternalDeviceInfo externalDeviceInfo = null;


        public ExternalDeviceBalloon(ExternalDeviceInfo externalDeviceInfo)
        {
            InitializeComponent();
            this.Loaded += ExternalDeviceBalloon_Loaded;
            this.externalDeviceInfo = externalDeviceInfo;
            this.DataContext = this.externalDeviceInfo;
        }

        private void ExternalDeviceBalloon_Loaded(object sender, RoutedEventArgs e)
        {
            // With a null device both entries hold null, which the nullable value type allows.
            Dictionary<string, string?> data = new Dictionary<string, string?>()
            {
                { "pid", externalDeviceInfo?.PID },
                { "vid", externalDeviceInfo?.VID },
            };

            LudpHelper.TrackEvent("LZ_performanceControl", "LZ_accessoriesPopShow", "pv", data);
        }

        /// <summary>
        /// 显示在提示框中的文本
        /// </summary>
        public string BalloonText
        {
            get { return (string)GetValue(BalloonTextProperty); }
            set { SetValue(BalloonTextProperty, value); }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Marking the click handled stops it from bubbling further up the element tree.
            e.Handled = true;
            CloseBalloon();
        }

        /// <summary>
        /// 打开畅玩平台启动器
        /// </summary>
        private void OpenLegionZone()
        {
            try
            {
                string basePath = Utils.GetBasePath();
                string lzMainPath = Path.Combine(basePath, "LegionZone.exe");

                // The signature check comes first; on failure it logs and returns without starting
                // anything.
                if (!VerifySignature.Verify(lzMainPath))
                {
                    LogHelper.Log($"[{nameof(ExternalDeviceBalloon)}] [{nameof(OpenLegionZone)}] 验证签名失败：file_path = {lzMainPath}");
                    return;
                }

                if (!string.IsNullOrEmpty(lzMainPath) && File.Exists(lzMainPath))
                {
                    // The only argument passed is the tray origin flag, with a leading space.
                    string arguments = $" --from={LegionZoneFromType.tray}";

                    Process.Start(lzMainPath, arguments);
                }
                else
                {
                    LogHelper.Log($"[{nameof(ExternalDeviceBalloon)}] [OpenLZMain] 未找到 LZMain 主程序：{lzMainPath}");
                }
            }
            catch (Exception ex)
            {
                // Any exception from path lookup, verification or process start is logged by
                // message only, so the click handler still goes on to the HID helper and the
                // close.
                LogHelper.Log($"[{nameof(ExternalDeviceBalloon)}] [OpenLZMain] 启动 LZMain 主程序异常：ex = {ex.Message}");
            }
        }

        /// <summary>
        /// 打开羽翼 HID 程序
        /// </summary>
        private void OpenLegionHid()
        {
            // Without device info there is no pid or vid to pass, so the helper is not started.
            if (externalDeviceInfo == null)
            {
                return;
            }

            try
            {
                string controlDebugPath = Path.Combine(RegistryHelper.Instance.GetLACPath(), "legion_hid.exe");

                if (!VerifySignature.Verify(controlDebugPath))
                {
                    LogHelper.Log($"[{nameof(ExternalDeviceBalloon)}] [{nameof(OpenLegionHid)}] 验证签名失败，终止调用：lac_exe_path = {controlDebugPath}");
                    return;
                }

                if (!string.IsNullOrEmpty(controlDebugPath) && File.Exists(controlDebugPath))
                {
                    // For example, PID "1234" and VID "5678" give " pid=1234 vid=5678".
                    string arguments = $" pid={externalDeviceInfo.PID} vid={externalDeviceInfo.VID}";

                    // The boolean result is only logged; the balloon closes either way.
                    if (SubProcessCreator.CreateProcess(controlDebugPath, arguments))
                    {
                        LogHelper.Log($"[{nameof(ExternalDeviceBalloon)}] [{nameof(OpenLegionHid)}] 已调用 legion_hid 程序：{controlDebugPath}");
                    }
                    else
                    {
                        LogHelper.Log($"[{nameof(ExternalDeviceBalloon)}] [{nameof(OpenLegionHid)}] 调用 legion_hid 程序失败：{controlDebugPath}");
                    }
                }
                else
                {
                    LogHelper.Log($"[{nameof(ExternalDeviceBalloon)}] [{nameof(OpenLegionHid)}] 未找到 legion_hid 程序：{controlDebugPath}");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log($"[{nameof(ExternalDeviceBalloon)}] [{nameof(OpenLegionHid)}] 启动 legion_hid 程序异常：ex = {ex.Message}");
            }
        }

        /// <summary>
        /// 关闭气泡提示框
        /// </summary>
        private void CloseBalloon()
        {
            // Returns null when the control is not hosted in a TaskbarIcon, in which case nothing
            // is closed.
            TaskbarIcon? taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbarIcon?.CloseBalloon();
        }

        private void btnOpenLegionHid_Click(object? sender, RoutedEventArgs e)
        {
            LogHelper.Log($"[{nameof(ExternalDeviceBalloon)}] [{nameof(btnOpenLegionHid_Click)}] 用户点击了弹框，准备调用 legion_hid 程序。");

            // Launcher first, then helper; each catches and logs its own failures, so one failing
            // does not stop the other, the close or the tracking.
            OpenLegionZone();
            OpenLegionHid();

            CloseBalloon();

            Dictionary<string, string?> data = new Dictionary<string, string?>()
            {
                { "pid", externalDeviceInfo?.PID },
                { "vid", externalDeviceInfo?.VID },
            };

            LudpHelper.TrackEvent("LZ_performanceControl", "LZ_accessoriesPopClick", "click", data);
        }
    }
}
