/*
 * An image popup that reports how it is dismissed and can open LegionZone.exe at a chosen page.
 * Its paths match the other image popup except that a left click on the grid, not a button, opens
 * mlocation. Every click path calls CloseBalloon first, setting isClickBtnClose before the parent
 * TaskbarIcon balloon hides. The visibility handler therefore reports type 2 only for hides no
 * click caused. The close button reports type 1, the grid click type 3 and the settings button
 * type 4. ReportData sends each as the same tracking event, carrying the popup's strategy title.
 */
using GarriTra.Plugin.Model;
using GarriTra.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Windows;
using System.Windows.Input;

namespace GarriTra.Plugin.Popups
{
    /// <summary>
    /// StyleSpecialImageBalloon.xaml 的交互逻辑
    /// </summary>
    public partial class StyleSpecialImageBalloon : UserControlEx
    {
        /// <summary>
        /// Once set by CloseBalloon it stays true for the life of the control.
        /// </summary>
        private bool isClickBtnClose;
        //跳转
        private string mlocation = "";
        public StyleSpecialImageBalloon(PopupData data, string location)
        {
            mlocation = location;
            InitializeComponent();
            this.data = data;
            this.Loaded += StyleSpecialImageBalloon_Loaded;

            //监听弹窗出现和消失事件-智能调节使用
            this.IsVisibleChanged += StyleSpecialImageBalloon_IsVisibleChanged;
        }

        private void StyleSpecialImageBalloon_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = data;
        }

        private void StyleSpecialImageBalloon_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                bool isShow = (bool)e.NewValue;
                GlobalCurrentStatus.IsTipsDisplaying = isShow;
                LogHelper.Log(string.Format("[StyleSpecialImageBalloon] [IsVisibleChanged]  isShow = {0}", isShow));
                // Only hides not started by a click on this control report type 2.
                if (!isShow && !isClickBtnClose)
                {
                    ReportData("2");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[StyleSpecialImageBalloon] [IsVisibleChanged]  ex = " + ex.Message);
            }
        }

        private void ReportData(string type)
        {
            // Left empty when data is null; the event is sent regardless.
            string policyname = "";
            if (data != null)
            {
                //策略名称
                policyname = data.StrategyTitle;
            }

            LogHelper.Log("StyleSpecialImageBalloon] 大数据上报 ReportData type = " + type);
            Dictionary<string, string> lists = new Dictionary<string, string>
            {
                { "featurePushPopupClickType", type },
                { "featurePushPolicyname", policyname },
                { "ifImage", "1" }
            };
            LudpHelper.TrackEvent(
                "LZ_appBasicAbility",
                "LZ_featurePushPopupClick",
                "click",
                lists
            );
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseBalloon();
            ReportData("1");
        }

        /// <summary>
        /// 关闭弹窗
        /// </summary>
        private void CloseBalloon()
        {
            isClickBtnClose = true;
            var taskbarIcon = Hardcodet.Wpf.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this);
            if (taskbarIcon != null)
                taskbarIcon.CloseBalloon();
        }

        /// <summary>
        /// The left mouse button anywhere on the grid acts as the popup's main action.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CloseBalloon();
            LogHelper.Log("[StyleHaveImageBalloonBalloon] [Grid_MouseLeftButtonDown]  mlocation = " + mlocation);
            // With an empty location neither the launch nor the type 3 report happens.
            if (!"".Equals(mlocation))
            {
                OpenLegionZone(mlocation, false);
                // Reported after the launch attempt, which catches its own errors, so it is always
                // sent once the location is non-empty.
                ReportData("3");
            }
        }

        private void OpenLegionZone(string location, bool isSettingClick = false)
        {
            try
            {
                string file_path = Path.Combine(Utils.GetBasePath(), "LegionZone.exe");
                // Example: a location of "/Index?isSetUp=1" with isSettingClick true yields
                // "localhtml\index.html#/Index?isSetUp=1" after the base path. With false the "#"
                // is omitted.
                string feedbackUrl = Utils.GetBasePath() + (isSettingClick ? "localhtml\\index.html#" : "localhtml\\index.html") + location;
                LogHelper.Log("[StyleSpecialImageBalloon] [OpenLegionZone]  feedbackUrl = " + feedbackUrl);
                // The signature is checked before the file's existence, and a failed check ends
                // the launch after logging.
                if (!VerifySignature.Verify(file_path))
                {
                    LogHelper.Log("[StyleSpecialImageBalloon] [OpenLegionZone] 验证签名失败：file_path = " + file_path);
                    return;
                }
                if (!string.IsNullOrEmpty(file_path) && File.Exists(file_path))
                {
                    // Settings launches pass ftPushPopup_setting as --from, and grid launches pass
                    // ftPushPopup.
                    string clickType = isSettingClick ? string.Format("{0}", LegionZoneFromType.ftPushPopup_setting) : string.Format("{0}", LegionZoneFromType.ftPushPopup);
                    string arguments = " --url=" + HttpUtility.UrlPathEncode(feedbackUrl) + " --from=" + clickType;
                    LogHelper.Log("[StyleHaveImageBalloonBalloon]  arguments：" + arguments);
                    Process.Start(file_path, arguments);
                }
                else
                {
                    LogHelper.Log("[StyleSpecialImageBalloon]  未找到 OpenLegionZone 主程序：" + file_path);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[StyleSpecialImageBalloon]  启动 OpenLegionZone 主程序异常：ex = " + ex.Message);
            }
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            // Closing first sets isClickBtnClose, so this click reports only type 4 and not type 2
            // as well.
            CloseBalloon();
            ReportData("4");
            OpenLegionZone("/Index?isSetUp=1", true);
        }
    }
}
