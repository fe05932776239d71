/*
 * Shows a taskbar balloon for a PopupData item, records how the user dismissed or used it, and can
 * launch LegionZone.exe at a local HTML page. The constructor makes the balloon taller for long
 * titles or content. It also hooks Loaded, which binds the data, and IsVisibleChanged, which
 * copies visibility into GlobalCurrentStatus.IsTipsDisplaying. Every button handler first calls
 * CloseBalloon, which sets isClickBtnClose so that the hide that follows is not also reported as
 * an automatic close.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using GarriTra.Util;
using System.Web;
using Hardcodet.Wpf.TaskbarNotification;
using GarriTra.Plugin.Model;

namespace GarriTra.Plugin.Popups
{
    public partial class Style3Balloon : UserControlEx
    {
        /// <summary>
        /// Route appended to the local page; when it stays empty, the main click only closes the
        /// balloon.
        /// </summary>
        private string mlocation = "";
        /// <summary>
        /// Set by CloseBalloon; once true, hiding the balloon no longer sends click type 2.
        /// </summary>
        private bool isClickBtnClose = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="Style3Balloon" /> class.
        /// </summary>
        public Style3Balloon(PopupData data, String location)
        {
            mlocation = location;
            InitializeComponent();
            this.data = data;
            if (data != null)
            {
                // Integer division means a length of 40 gives 20 and passes, while 39 gives 19 and
                // does not. This check and the title check each add 24 independently, so a long
                // title and long content together add 48.
                if (data.Content != null && Utils.GetTextLength(data.Content) / 2 > 19)
                {
                    this.Height = this.Height + 24;
                }

                // The title threshold is lower: a length of 32 gives 16, which is over 15.
                if (data.Title != null && Utils.GetTextLength(data.Title) / 2 > 15)
                {
                    this.Height = this.Height + 24;
                }
            }

            this.Loaded += new System.Windows.RoutedEventHandler(this.Style3Balloon_Loaded);
            this.IsVisibleChanged += Style3Balloon_IsVisibleChanged;
        }

        private void Style3Balloon_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DataContext = data;
        }

        private void Style3Balloon_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            try
            {
                bool isShow = (bool)e.NewValue;
                GlobalCurrentStatus.IsTipsDisplaying = isShow;
                LogHelper.Log(string.Format("[Style3Balloon] [Style3Balloon_IsVisibleChanged]  isShow = {0}", isShow));

                // Hiding without a prior button click counts as an automatic close and sends type
                // 2.
                if (!isShow)
                {
                    if (!isClickBtnClose)
                    {
                        this.ReportData("2");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[Style3Balloon] [Style3Balloon_IsVisibleChanged]  ex = " + ex.Message);
            }
        }

        private void ReportData(string type)
        {
            // Left empty when data is null, so the event still carries the policy name key.
            var StrategyNameReport = "";
            if (null != data)
            {
                StrategyNameReport = data.StrategyTitle;
            }
            LogHelper.Log("[Style3Balloon] 大数据上报 ReportData type = " + type);
            Dictionary<string, string> lMap = new Dictionary<string, string>();
            lMap.Add("featurePushPopupClickType", type);     //1关闭2自动关闭3点击弹窗4设置
            lMap.Add("featurePushPolicyname", StrategyNameReport); //策略详情,个性化推送
            lMap.Add("ifImage", "2"); //是否有图 1有2无
            LudpHelper.TrackEvent("LZ_appBasicAbility", "LZ_featurePushPopupClick", "click", lMap);
        }

        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The close runs before the report, and the flag it sets stops the hide handler from
            // sending a second, automatic-close event.
            CloseBalloon();
            this.ReportData("1");
        }

        private void CloseBalloon()
        {
            isClickBtnClose = true;
            TaskbarIcon tb = TaskbarIcon.GetParentTaskbarIcon(this);
            tb?.CloseBalloon();
        }

        private void Btn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CloseBalloon();
            LogHelper.Log("[Style3Balloon] [Btn_Click]  mlocation = " + mlocation);
            // With no location, the balloon only closes and no type 3 event is sent.
            if (!"".Equals(mlocation))
            {
                OpenLegionZone(mlocation);
                this.ReportData("3");
            }
        }

        private void btnNotify_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CloseBalloon();
        }

        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void OpenLegionZone(string location, bool isSettingClick = false)
        {
            try
            {
                var logPath = Path.Combine(Utils.GetBasePath(), "LegionZone.exe");
                // Without isSettingClick, the location goes straight after index.html; with it, a
                // '#' comes first. So '/Index?isSetUp=1' becomes base path +
                // localhtml\index.html#/Index?isSetUp=1.
                var feedbackUrl = Utils.GetBasePath() + (isSettingClick ? "localhtml\\index.html#" : "localhtml\\index.html") + location;
                LogHelper.Log("[Style3Balloon] [OpenLegionZone]  feedbackUrl = " + feedbackUrl);

                // The launch is abandoned if the executable fails the signature check; the
                // existence check below only runs after this one passes.
                if (!VerifySignature.Verify(logPath))
                {
                    LogHelper.Log("[Style3Balloon] [OpenLegionZone] 验证签名失败：file_path = " + logPath);
                    return;
                }
                // 检查路径是否有效且文件是否存在
                if (!string.IsNullOrEmpty(logPath) && File.Exists(logPath))
                {
                    String fromType = isSettingClick ? string.Format("{0}", LegionZoneFromType.ftPushPopup_setting) : string.Format("{0}", LegionZoneFromType.ftPushPopup);
                    // The whole url is path-encoded before it is placed on the command line,
                    // followed by the from type.
                    string argumentstr = " --url=" + HttpUtility.UrlPathEncode(feedbackUrl) + " --from=" + fromType;
                    LogHelper.Log("[Style3Balloon]  arguments：" + argumentstr);
                    System.Diagnostics.Process.Start(logPath, argumentstr);
                }
                else
                {
                    LogHelper.Log("[Style3Balloon]  未找到 OpenLegionZone 主程序：" + logPath);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[Style3Balloon]  启动 OpenLegionZone 主程序异常：ex = " + ex.Message);
            }
        }

        private void btnSettings_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CloseBalloon();
            this.ReportData("4");
            // Opens the setup route with isSettingClick, so the fragment form of the url and the
            // setting from type are used.
            OpenLegionZone("/Index?isSetUp=1", true);
        }
    }
}
