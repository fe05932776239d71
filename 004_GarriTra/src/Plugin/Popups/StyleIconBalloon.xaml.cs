/*
 * Shows a community taskbar balloon for a post id. It sends a page-view event once loaded and
 * reports closes and clicks. A click opens LegionZone.exe at the forum detail route for that post.
 * The constructor binds nothing directly; Loaded sets DataContext, and IsVisibleChanged updates
 * GlobalCurrentStatus.IsTipsDisplaying and reports an automatic close if no button closed the
 * balloon first.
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
    public partial class StyleIconBalloon : UserControlEx
    {
        /// <summary>
        /// Post id appended to the forum detail route; it stays empty when the constructor receives
        /// an empty string.
        /// </summary>
        private string Id = "";
        private bool isClickBtnClose = false;
        /// <summary>
        /// A value of 3 adds the isMessage query to the opened route.
        /// </summary>
        private int UserType = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="StyleIconBalloon" /> class.
        /// </summary>
        public StyleIconBalloon(PopupData data, String tId, int userType)
        {
            InitializeComponent();
            this.data = data;
            this.Loaded += new System.Windows.RoutedEventHandler(this.StyleIconBalloon_Loaded);
            this.IsVisibleChanged += StyleIconBalloon_IsVisibleChanged;

            if (!tId.Equals(string.Empty))
            {
                Id = tId;
            }
            if (data != null)
            {
                int imageLength = Utils.GetTextLength(data.Content);
                // Shrinks the balloon to 130 only when there is no cover image and the text is
                // short: a length of 37 gives 18, which is under 19, while 38 gives 19, which is
                // not.
                if ((data.CoverImage == null) && (imageLength/2 < 19))
                {
                    this.Height = 130;
                }
            }
            UserType = userType;
        }

        private void StyleIconBalloon_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            try
            {
                bool isShow = (bool)e.NewValue;
                GlobalCurrentStatus.IsTipsDisplaying = isShow;

                if (!isShow)
                {
                    if (!isClickBtnClose)
                    {
                        this.ReportData(2);
                    }
                }
                LogHelper.Log(string.Format("[StyleIconBalloon] [StyleIconBalloon_IsVisibleChanged]  isShow = {0}", isShow));
            }
            catch (Exception ex)
            {
                LogHelper.Log("[StyleIconBalloon] [StyleIconBalloon_IsVisibleChanged]  ex = " + ex.Message);
            }
        }

        private void StyleIconBalloon_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DataContext = data;

            // The page-view event is sent on every Loaded, with no extra properties.
            LudpHelper.TrackEvent("LZ_appBasicAbility", "LZ_communityPopupShow", "pv", null);
        }

        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The report goes before CloseBalloon here. The flag CloseBalloon then sets keeps the
            // resulting hide from adding a type 2 event.
            this.ReportData(1);
            CloseBalloon();
        }

        private void CloseBalloon()
        {
            isClickBtnClose = true;
            TaskbarIcon tb = TaskbarIcon.GetParentTaskbarIcon(this);
            tb?.CloseBalloon();
        }

        private void Btn_Click(object sender, System.Windows.RoutedEventArgs e)     // Click
        {
            this.ReportData(3);
            CloseBalloon();

            // For example, id 42 with UserType 3 opens /forum/micro/detail/42?isMessage=1.
            string openPath = "/forum/micro/detail/" + Id;
            if (UserType == 3)
            {
                openPath += "?isMessage=1";
            }
            OpenLegionZone(openPath);
        }

        private void ReportData(int clickType)
        {
            LogHelper.Log(string.Format("[StyleIconBalloon] 大数据上报 ReportData clickType = {0}", clickType));
            Dictionary<string, string> lMap = new Dictionary<string, string>();
            lMap.Add("comPopupClickType", clickType.ToString() ?? "");  // 1 关闭 2 自动关闭 3 点击弹窗
            LudpHelper.TrackEvent("LZ_appBasicAbility", "LZ_communityPopupClick", "click", lMap);
        }

        private void OpenLegionZone(string location)
        {
            try
            {
                var logPath = Path.Combine(Utils.GetBasePath(), "LegionZone.exe");
                // The route is path-encoded inside the fragment, and the whole url is encoded
                // again for the command line.
                var url = Utils.GetBasePath() + "localhtml\\index.html#" + HttpUtility.UrlPathEncode(location);
                LogHelper.Log("[StyleIconBalloon] [OpenLegionZone]  url = " + url);

                if (!VerifySignature.Verify(logPath))
                {
                    LogHelper.Log("[StyleIconBalloon] [OpenLegionZone] 验证签名失败：file_path = " + logPath);
                    return;
                }
                // 检查路径是否有效且文件是否存在
                if (!string.IsNullOrEmpty(logPath) && File.Exists(logPath))
                {
                    string fromType = string.Format("{0}", LegionZoneFromType.communityPushPopup);
                    String argumemt = " --url=" + HttpUtility.UrlPathEncode(url) + " --from=" + fromType;
                    LogHelper.Log("[StyleIconBalloon]  arguments：" + argumemt);
                    System.Diagnostics.Process.Start(logPath, argumemt);
                }
                else
                {
                    LogHelper.Log("[StyleIconBalloon]  未找到 OpenLegionZone 主程序：" + logPath);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[StyleIconBalloon]  启动 OpenLegionZone 主程序异常：ex = " + ex.Message);
            }
        }
    }
}
