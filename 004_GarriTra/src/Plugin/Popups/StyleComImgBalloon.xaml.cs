/*
 * An image push popup that reports each way it is dismissed and can open LegionZone.exe at a given
 * page. Every click path runs CloseBalloon first, which sets isClickBtnClose before hiding the
 * parent TaskbarIcon balloon, so the visibility handler reports type 2 only for other hides. The
 * close button reports type 1, and the main button opens mlocation and reports type 3 when the
 * location is non-empty. The settings button reports type 4 and opens the settings page.
 * ReportData sends all these types as one tracking event tagged with the popup's strategy title.
 */
using GarriTra.Plugin.Model;
using GarriTra.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Windows;

namespace GarriTra.Plugin.Popups
{
    /// <summary>
    /// StyleComImgBalloon.xaml 的交互逻辑
    /// </summary>
    public partial class StyleComImgBalloon : UserControlEx
    {
        /// <summary>
        /// Set on every click-driven close and never cleared, so later hides also skip the type 2
        /// report.
        /// </summary>
        private bool isClickBtnClose;
        //跳转
        private string mlocation = "";
        public StyleComImgBalloon(PopupData data, string location)
        {
            mlocation = location;
            InitializeComponent();
            InitializeComponent();
            this.data = data;
            this.Loaded += StyleComImgBalloon_Loaded;

            //监听弹窗出现和消失事件-智能调节使用
            this.IsVisibleChanged += StyleComImgBalloon_IsVisibleChanged;
        }

        private void StyleComImgBalloon_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = data;
        }

        private void StyleComImgBalloon_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                bool isShow = (bool)e.NewValue;
                GlobalCurrentStatus.IsTipsDisplaying = isShow;
                LogHelper.Log(string.Format("[StyleComImgBalloon] [IsVisibleChanged]  isShow = {0}", isShow));
                // Type 2 is reported for a hide that none of this control's buttons started.
                if (!isShow && !isClickBtnClose)
                {
                    ReportData("2");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[StyleComImgBalloon] [IsVisibleChanged]  ex = " + ex.Message);
            }
        }

        private void ReportData(string type)
        {
            // Stays empty when data is null, so the event is still sent with an empty policy name.
            string policyname = "";
            if (data != null)
            {
                //策略名称
                policyname = data.StrategyTitle;
            }

            LogHelper.Log("StyleComImgBalloon] 大数据上报 ReportData type = " + type);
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

        private void OpenLegionZone(string location, bool isSettingClick = false)
        {
            try
            {
                string file_path = Path.Combine(Utils.GetBasePath(), "LegionZone.exe");
                // Example: a settings click with "/Index?isSetUp=1" gives a URL ending in
                // "localhtml\index.html#/Index?isSetUp=1". Other calls leave out the "#", so the
                // location follows "index.html" directly.
                string feedbackUrl = Utils.GetBasePath() + (isSettingClick ? "localhtml\\index.html#" : "localhtml\\index.html") + location;
                LogHelper.Log("[StyleComImgBalloon] [OpenLegionZone]  feedbackUrl = " + feedbackUrl);
                // Verification runs before the existence check, and a failure only logs and
                // returns.
                if (!VerifySignature.Verify(file_path))
                {
                    LogHelper.Log("[StyleComImgBalloon] [OpenLegionZone] 验证签名失败：file_path = " + file_path);
                    return;
                }
                if (!string.IsNullOrEmpty(file_path) && File.Exists(file_path))
                {
                    // The --from tag separates settings launches (ftPushPopup_setting) from
                    // main-button launches (ftPushPopup).
                    string clickType = isSettingClick ? string.Format("{0}", LegionZoneFromType.ftPushPopup_setting) : string.Format("{0}", LegionZoneFromType.ftPushPopup);
                    string arguments = " --url=" + HttpUtility.UrlPathEncode(feedbackUrl) + " --from=" + clickType;
                    LogHelper.Log("[StyleComImgBalloon]  arguments：" + arguments);
                    Process.Start(file_path, arguments);
                }
                else
                {
                    LogHelper.Log("[StyleComImgBalloon]  未找到 OpenLegionZone 主程序：" + file_path);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[StyleComImgBalloon]  启动 OpenLegionZone 主程序异常：ex = " + ex.Message);
            }
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            CloseBalloon();
            ReportData("4");
            // The report is sent before the launch, so it goes out even if the launch fails.
            OpenLegionZone("/Index?isSetUp=1", true);
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            CloseBalloon();
            LogHelper.Log("[StyleComImgBalloon] [Grid_MouseLeftButtonDown]  mlocation = " + mlocation);
            // An empty location skips both the launch and the type 3 report, but the balloon is
            // still closed.
            if (!"".Equals(mlocation))
            {
                OpenLegionZone(mlocation, false);
                // OpenLegionZone catches its own exceptions, so this report is sent after any
                // launch outcome.
                ReportData("3");
            }
        }
    }
}
