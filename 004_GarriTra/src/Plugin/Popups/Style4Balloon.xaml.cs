/*
 * Shows a taskbar balloon for a performance-monitor notice of a given type, reports each way it
 * closes, and can launch LegionZone.exe at a route inside the local HTML page. The constructor
 * picks one of two fixed heights from the content length and hooks Loaded to bind the data. It
 * also hooks IsVisibleChanged, which updates GlobalCurrentStatus.IsTipsDisplaying and handles
 * automatic hides. On a hide with no prior button click, it sends click type 2 and bumps the
 * ClickCountForTwo registry counter. Button handlers close first, then open LegionZone and report.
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
    public partial class Style4Balloon : UserControlEx
    {
        private string mlocation = "";
        private bool isClickBtnClose = false;
        /// <summary>
        /// Set by the close and settings buttons so the hide handler skips the automatic-close
        /// report.
        /// </summary>
        private bool isExitReport = false;
        /// <summary>
        /// Sent both as the popup user property in events and as --gameendtype on the launch
        /// command line.
        /// </summary>
        private int mType = 2;

        /// <summary>
        /// Initializes a new instance of the <see cref="Style4Balloon" /> class.
        /// </summary>
        public Style4Balloon(PopupData data, String location, int type)
        {
            mlocation = location;
            mType = type;
            InitializeComponent();
            this.data = data;
            // With null data or null content, the height keeps its default. Otherwise a length of
            // 40 or more (40 / 2 = 20 > 19) gives 148, and anything shorter gives 124.
            if (data != null && data.Content != null)
            {
                if (Utils.GetTextLength(data.Content) / 2 > 19)
                {
                    this.Height = 148;
                }
                else
                {
                    this.Height = 124;
                }
            }
            this.Loaded += new System.Windows.RoutedEventHandler(this.Style4Balloon_Loaded);
            this.IsVisibleChanged += Style4Balloon_IsVisibleChanged;
        }

        private void Style4Balloon_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DataContext = data;
        }

        private void Style4Balloon_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            try
            {
                bool isShow = (bool)e.NewValue;
                GlobalCurrentStatus.IsTipsDisplaying = isShow;
                LogHelper.Log(string.Format("[Style4Balloon] [Style4Balloon_IsVisibleChanged]  isShow = {0}", isShow));

                if (!isShow)
                {
                    // CloseBalloon sets isClickBtnClose for every button, so in this class either
                    // flag alone suppresses the type 2 report.
                    if (!this.isExitReport && !isClickBtnClose)
                    {
                        this.ReportData(2);
                    }
                    if (!isClickBtnClose)
                    {
                        int clickCount = RegistryHelper.Instance.GetRegistryIntDataForKey("ClickCountForTwo");
                        LogHelper.Log(string.Format("[Style4Balloon] [Style4Balloon_IsVisibleChanged]  ClickCountForTwo = {0}", clickCount));
                        // The counter only grows while it is 3 or less, so it stops at 4: a stored
                        // 3 becomes 4, and a stored 4 is left as is.
                        if (clickCount <= 3)
                        {
                            RegistryHelper.Instance.SetRegistryIntDataForKey("ClickCountForTwo", ++clickCount);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[Style4Balloon] [Style4Balloon_IsVisibleChanged]  ex = " + ex.Message);
            }
        }

        private void ReportData(int clickType)
        {
            var StrategyNameReport = "";
            if (null != data)
            {
                StrategyNameReport = data.StrategyTitle;
            }
            LogHelper.Log(string.Format("[Style4Balloon] 大数据上报 ReportData UserType = {0}, clickType = {1}", mType, clickType));
            Dictionary<string, string> lMap = new Dictionary<string, string>();
            // The user property comes from mType, not from the popup data.
            lMap.Add("perfMPopupUserProperty", mType.ToString() ?? "");     //1大神2高手
            lMap.Add("perfMPopupClickType", clickType.ToString() ?? ""); //1关闭2自动关闭3设置4点击弹窗
            LudpHelper.TrackEvent("LZ_appBasicAbility", "LZ_perfMonitPopupClick", "click", lMap);
        }

        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            isExitReport = true;
            CloseBalloon();
            this.ReportData(1);
        }

        private void CloseBalloon()
        {
            isClickBtnClose = true;
            TaskbarIcon tb = TaskbarIcon.GetParentTaskbarIcon(this);
            tb?.CloseBalloon();
        }

        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void OpenLegionZone(string location, bool isSettingClick = false)
        {
            try
            {
                var logPath = Path.Combine(Utils.GetBasePath(), "LegionZone.exe");
                // Unlike the Style3 balloon, the location here always follows a '#', so it is used
                // as a route within index.html.
                var uri = Utils.GetBasePath() + "localhtml\\index.html#" + location;
                LogHelper.Log("[Style4Balloon] [OpenLegionZone]  uri = " + uri);

                if (!VerifySignature.Verify(logPath))
                {
                    LogHelper.Log("[Style4Balloon] [OpenLegionZone] 验证签名失败：file_path = " + logPath);
                    return;
                }
                // 检查路径是否有效且文件是否存在
                if (!string.IsNullOrEmpty(logPath) && File.Exists(logPath))
                {
                    String fromType = isSettingClick ? string.Format("{0}", LegionZoneFromType.perfMPopup_setting) : string.Format("{0}", LegionZoneFromType.perfMPopup);
                    // The url is path-encoded once as a whole, and mType is appended as
                    // --gameendtype.
                    String argumemt = string.Format(" --url={0} --from={1} --gameendtype={2}", HttpUtility.UrlPathEncode(uri), fromType, mType);
                    LogHelper.Log("[Style4Balloon]  arguments：" + argumemt);
                    System.Diagnostics.Process.Start(logPath, argumemt);
                }
                else
                {
                    LogHelper.Log("[Style4Balloon]  未找到 OpenLegionZone 主程序：" + logPath);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[Style4Balloon]  启动 OpenLegionZone 主程序异常：ex = " + ex.Message);
            }
        }

        private void btnSettings_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Flags the report as explicit before closing, so the hide caused by CloseBalloon does
            // not add a type 2 event.
            isExitReport = true;
            CloseBalloon();
            OpenLegionZone("/Index?isSetUp=1", true);
            this.ReportData(3);
        }

        private void btnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Opens the stored location and reports type 4; CloseBalloon's flag keeps the hide
            // from reporting type 2.
            CloseBalloon();
            OpenLegionZone(mlocation, true);
            this.ReportData(4);
        }
    }
}
