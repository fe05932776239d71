/*
 * Shows an update notice inside a tray balloon, binds it to the given update info once loaded, and
 * records show and click tracking events. The update-now button starts the update executable from
 * the install directory, but only after its signature check passes. The close button and the end
 * of a launch attempt both close the hosting balloon.
 */
using Hardcodet.Wpf.TaskbarNotification;
using GarriTra.Model;
using GarriTra.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace GarriTra.Balloons
{
    /// <summary>
    /// UpdateBalloon.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateBalloon : UserControl
    {
        /// <summary>
        /// 升级信息
        /// </summary>
        private UpdateInfo updateInfo;

        public UpdateBalloon(UpdateInfo updateInfo)
        {
            InitializeComponent();

            // Kept until Loaded, when it becomes the data context of the root grid.
            this.updateInfo = updateInfo;

            this.Loaded += UpdateBalloon_Loaded;
        }

        /// <summary>
        /// Runs on each Loaded event, so the show event is tracked each time the control loads.
        /// </summary>
        private void UpdateBalloon_Loaded(object sender, RoutedEventArgs e)
        {
            rootGrid.DataContext = updateInfo;

            LudpHelper.TrackEvent("LZ_appBasicAbility", "LZ_palletUpdateShow", "pv", null);
        }

        private void btnUpdateNow_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Log("[UpdateBalloon] [btnUpdateNow_Click] 用户点击了立即升级，启动 LZUpdate 程序。");

            OpenLZUpdate();

            // Both buttons send the same click event name, and clickType tells them apart: "1" for
            // update now, "2" for close.
            var dic = new Dictionary<string, string>
            {
                { "clickType", "1" }
            };

            LudpHelper.TrackEvent("LZ_appBasicAbility", "LZ_palletUpdateClick", "click", dic);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            var dic = new Dictionary<string, string>
            {
                { "clickType", "2" }
            };

            LudpHelper.TrackEvent("LZ_appBasicAbility", "LZ_palletUpdateClick", "click", dic);

            CloseBalloon();
        }

        /// <summary>
        /// 托盘根据此UI气泡窗口隐藏。
        /// </summary>
        private void CloseBalloon()
        {
            // The lookup yields null when the control isn't hosted in a taskbar icon, and the
            // null-conditional call then does nothing.
            TaskbarIcon taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbarIcon?.CloseBalloon();
        }

        /// <summary>
        /// 打开LZUpdate程序
        /// </summary>
        private void OpenLZUpdate()
        {
            try
            {
                string updateExePath = System.IO.Path.Combine(RegistryHelper.Instance.InstallDir, "LZUpdate.exe");
                // The signature check runs before the existence check. On failure the method
                // returns early, so the closing call at the end isn't reached and the balloon
                // stays open.
                bool verifyResult = VerifySignature.Verify(updateExePath);
                if (!verifyResult)
                {
                    LogHelper.Log($"[UpdateBalloon] [OpenLZUpdate] 验证签名失败，终止调用：update_exe_path = {updateExePath}");
                    return;
                }

                if (!string.IsNullOrEmpty(updateExePath) && System.IO.File.Exists(updateExePath))
                {
                    Process.Start(updateExePath, " /lzinstall");
                }
                else
                {
                    LogHelper.Log($"[UpdateBalloon] [OpenLZUpdate] 未找到 LZUpdate 主程序：{updateExePath}");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log($"[UpdateBalloon] [OpenLZUpdate] 启动 LZUpdate 主程序异常：ex = {ex.Message}");
            }
            CloseBalloon();
        }
    }
}
