/*
 * A WPF user control shown as a taskbar balloon for a peripheral, bound to the device info passed
 * to its constructor. Its visibility is mirrored into a shared global flag so that other code can
 * tell a tip is on screen. The experience button starts a launcher after a signature check and
 * then closes the balloon. The close, settings and notify buttons only close it through the
 * hosting TaskbarIcon.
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
    public partial class PeripheralBalloon : UserControl
    {
        public static readonly DependencyProperty BalloonTextProperty = DependencyProperty.Register(nameof(BalloonText), typeof(string), typeof(PeripheralBalloon), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Device shown by the balloon and also the DataContext for the XAML bindings; may be null.
        /// </summary>
        private ExternalDeviceInfo externalDeviceInfo = null;


        public PeripheralBalloon(ExternalDeviceInfo externalDeviceInfo)
        {
            InitializeComponent();
            this.Loaded += ExternalDeviceBalloon_Loaded;
            this.externalDeviceInfo = externalDeviceInfo;
            this.DataContext = this.externalDeviceInfo;
            // Keeps the global tips flag in step with the balloon: true while shown, false once
            // hidden.
            this.IsVisibleChanged += PeripheralBalloon_IsVisibleChanged;
        }
        private void PeripheralBalloon_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // IsVisible changes carry a boxed bool, so the cast holds; the try keeps any
                // failure here logged instead of thrown into WPF event dispatch.
                GlobalCurrentStatus.IsTipsDisplaying = (bool)e.NewValue;
            }
            catch (Exception ex)
            {
                LogHelper.Log(string.Format("[{0}] [{1}]  ex = {2}", nameof(PeripheralBalloon), nameof(PeripheralBalloon_IsVisibleChanged), ex.Message));
            }
        }

        private void ExternalDeviceBalloon_Loaded(object sender, RoutedEventArgs e)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("pid", externalDeviceInfo?.PID);
            data.Add("vid", externalDeviceInfo?.VID);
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
            // Marking the click handled stops it from bubbling to parent elements.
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
                    LogHelper.Log($"[{nameof(PeripheralBalloon)}] [{nameof(OpenLegionZone)}] 验证签名失败：file_path = {lzMainPath}");
                    return;
                }

                if (!string.IsNullOrEmpty(lzMainPath) && File.Exists(lzMainPath))
                {
                    // The tray origin flag, with a leading space, is the only argument.
                    string arguments = $" --from={LegionZoneFromType.tray}";

                    Process.Start(lzMainPath, arguments);

                }
                else
                {
                    LogHelper.Log($"[{nameof(PeripheralBalloon)}] [OpenLZMain] 未找到 LZMain 主程序：{lzMainPath}");
                }
            }
            catch (Exception ex)
            {
                // Any exception from path lookup, verification or start is logged by message only,
                // so the caller still closes the balloon.
                LogHelper.Log($"[ExternalDeviPeripheralBalloonceBalloon] [OpenLZMain] 启动 LZMain 主程序异常：ex = {ex.Message}");
            }
        }

        /// <summary>
        /// 关闭气泡提示框
        /// </summary>
        private void CloseBalloon()
        {
            // Null when the control has no TaskbarIcon parent, in which case nothing happens.
            TaskbarIcon? taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbarIcon?.CloseBalloon();
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            // Settings only dismisses the balloon here; it starts nothing.
            CloseBalloon();
        }

        private void btnNotify_Click(object sender, RoutedEventArgs e)
        {
            CloseBalloon();
        }

        private void btnExperience_Click(object sender, RoutedEventArgs e)
        {
            // The launcher is started before closing; its failures are logged inside, so the close
            // always runs.
            OpenLegionZone();
            CloseBalloon();
        }
    }
}
