/*
 * A taskbar balloon bound to a PopupData object that reports how feedback-style popups are
 * dismissed. Clicking the close button or the grid runs CloseBalloon, which sets isClickBtnClose
 * and closes the parent TaskbarIcon balloon. For FeedBack popups only, the click then sends a
 * tracking event with type 1 (button) or 3 (grid, which also launches LegionZone.exe on its
 * feedback page). A hide without such a click reports type 2 from the visibility handler, and the
 * flag keeps a click-driven close from reporting twice. Every visibility change also updates
 * GlobalCurrentStatus.IsTipsDisplaying.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Windows;
using System.Windows.Input;
using GarriTra.Plugin.Model;
using GarriTra.Util;

namespace GarriTra.Plugin.Popups
{
    /// <summary>
    /// Style1Balloon.xaml 的交互逻辑
    /// </summary>
    public partial class Style1Balloon : UserControlEx
    {
        /// <summary>
        /// Set by CloseBalloon before the balloon hides, and never cleared afterwards.
        /// </summary>
        private bool isClickBtnClose;

        public Style1Balloon(PopupData data)
        {
            InitializeComponent();
            this.data = data;
            this.data = data;
            if (data != null && data.Content != null)
            {
                // Example: a text length of 30 gives showLineNum 15, below 19, so the height
                // becomes 86. A length of 38 gives 19 and keeps the height from the XAML. Null
                // data or content also keeps it.
                var contentLength = Utils.GetTextLength(data.Content);
                int showLineNum = contentLength / 2;
                if (showLineNum < 19)
                {
                    this.Height = 86;
                }
            }
            // The DataContext is assigned on Loaded, once the control is in the visual tree.
            this.Loaded += Style1Balloon_Loaded;

            //监听弹窗出现和消失事件-智能调节使用
            this.IsVisibleChanged += Style1Balloon_IsVisibleChanged;
        }

        private void Style1Balloon_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = data;
        }

        private void Style1Balloon_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // NewValue of IsVisibleChanged is a boxed bool.
                bool isShow = (bool)e.NewValue;
                GlobalCurrentStatus.IsTipsDisplaying = isShow;
                LogHelper.Log(string.Format("[Style1Balloon] [Style1Balloon_IsVisibleChanged]  isShow = {0}", isShow));
                if (!isShow && !isClickBtnClose)
                {
                    // Non-feedback popups send nothing when they hide.
                    if (data.StyleId != PopupStyleType.FeedBack)
                    {
                        return;
                    }
                    LogHelper.Log("[Style1Balloon] 消失大数据上报");
                    Dictionary<string, string> lists = new Dictionary<string, string>
                    {
                        { "feedbackPopupClickType", "2" }
                    };
                    // Type 2 marks a hide that came neither from the close button nor from a grid
                    // click.
                    LudpHelper.TrackEvent(
                        "LZ_feedback",
                        "LZ_fbPopupClick",
                        "click",
                        lists
                    );
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[StyleGameEndBalloon] [Style1Balloon_IsVisibleChanged]  ex = " + ex.Message);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // CloseBalloon runs first and sets isClickBtnClose, so the hide it triggers does not
            // also report type 2.
            CloseBalloon();
            if (data != null && data.StyleId == PopupStyleType.FeedBack)
            {
                LogHelper.Log("[Style1Balloon] 反馈弹窗关闭大数据上报");
                Dictionary<string, string> lists = new Dictionary<string, string>
                {
                    { "feedbackPopupClickType", "1" }
                };
                LudpHelper.TrackEvent(
                    "LZ_feedback",
                    "LZ_fbPopupClick",
                    "click",
                    lists
                );
            }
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
        /// A click anywhere on the grid closes the balloon. For feedback popups it also reports
        /// type 3 and opens the feedback list.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CloseBalloon();
            if (data != null && data.StyleId == PopupStyleType.FeedBack)
            {
                LogHelper.Log("[Style1Balloon] 反馈弹窗关闭大数据上报");
                Dictionary<string, string> lists = new Dictionary<string, string>
                {
                    { "feedbackPopupClickType", "3" }
                };
                LudpHelper.TrackEvent(
                    "LZ_feedback",
                    "LZ_fbPopupClick",
                    "click",
                    lists
                );
                // Launched after the tracking event, so the event is sent whether or not the
                // launch succeeds.
                OpenLegionZone();
            }
        }

        private void OpenLegionZone()
        {
            try
            {
                // The executable and the local feedback page are both resolved under
                // Utils.GetBasePath().
                string file_path = Path.Combine(Utils.GetBasePath(), "LegionZone.exe");
                string feedbackUrl = Utils.GetBasePath() + "/localhtml/index.html#/Index/feedback/list";
                // The signature check comes before the existence check, and a failed verification
                // stops the launch with only a log entry.
                if (!VerifySignature.Verify(file_path))
                {
                    LogHelper.Log("[Style1Balloon] [OpenLegionZone] 验证签名失败：file_path = " + file_path);
                    return;
                }
                if (!string.IsNullOrEmpty(file_path) && File.Exists(file_path))
                {
                    // The page URL is path-encoded into --url, and --from carries the fBackPopup
                    // source tag.
                    string arguments = string.Format(" --url={0} --from={1}", HttpUtility.UrlPathEncode(feedbackUrl), LegionZoneFromType.fBackPopup);
                    Process.Start(file_path, arguments);
                }
                else
                {
                    LogHelper.Log("[Style1Balloon] [OpenLegionZone] 未找到 OpenLegionZone 主程序：" + file_path);
                }
            }
            catch (Exception ex)
            {
                // Launch errors are logged and swallowed, so the grid click handler does not
                // throw.
                LogHelper.Log("[Style1Balloon] [OpenLegionZone] 启动 OpenLegionZone 主程序异常：ex = " + ex.Message);
            }
        }
    }
}
