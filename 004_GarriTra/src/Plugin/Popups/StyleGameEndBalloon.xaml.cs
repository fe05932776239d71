/*
 * Shows an end-of-game taskbar balloon with a game background image, a letter grade icon and a
 * percentage, and reports how it closes. It can also launch LegionZone.exe at a route inside the
 * local HTML page. The constructor sizes the balloon, then fills the image and score fields of the
 * shared PopupData through UpdateScore before Loaded binds that data. IsVisibleChanged updates
 * GlobalCurrentStatus.IsTipsDisplaying. On a hide it may send click type 2 and bump the
 * ClickCountForOne registry counter, depending on two flags. Here CloseBalloon sets neither flag;
 * each button handler sets the one it needs before closing.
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
    public partial class StyleGameEndBalloon : UserControlEx
    {
        private string mlocation = "";
        private bool isClickBtnClose = false;
        /// <summary>
        /// Set by the close and settings buttons; it only suppresses the automatic-close report,
        /// not the registry counter update.
        /// </summary>
        private bool isExitReport = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="StyleGameEndBalloon" /> class.
        /// </summary>
        public StyleGameEndBalloon(PopupData data, String location, string picUri, string gameHelperLevel)
        {
            // The height is set before InitializeComponent and only for long content: 40 or more
            // gives 40 / 2 = 20 > 19.
            if(data != null && data.Content != null && Utils.GetTextLength(data.Content) / 2 > 19)
            {
                this.Height = 110;
            }
            mlocation = location;
            InitializeComponent();
            this.data = data;
            // Runs before Loaded assigns DataContext, so the image and score values are already in
            // data when binding starts.
            UpdateScore(picUri, gameHelperLevel);
            this.Loaded += new System.Windows.RoutedEventHandler(this.StyleGameEndBalloon_Loaded);
            this.IsVisibleChanged += StyleGameEndBalloon_IsVisibleChanged;
        }

        private void StyleGameEndBalloon_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            try
            {
                bool isShow = (bool)e.NewValue;
                GlobalCurrentStatus.IsTipsDisplaying = isShow;
                LogHelper.Log(string.Format("[StyleGameEndBalloon] [StyleGameEndBalloon_IsVisibleChanged]  isShow = {0}", isShow));

                if (!isShow)
                {
                    // After close or settings only isExitReport is true, so the type 2 event is
                    // skipped but the counter below still grows. After show-detail, both the
                    // report and the counter are skipped.
                    if (!isExitReport && !isClickBtnClose)
                    {
                        this.ReportData(2);
                    }
                    if (!isClickBtnClose)
                    {
                        int clickCount = RegistryHelper.Instance.GetRegistryIntDataForKey("ClickCountForOne");
                        LogHelper.Log(string.Format("[StyleGameEndBalloon] [StyleGameEndBalloon_IsVisibleChanged]  ClickCountForOne = {0}", clickCount));
                        // Stops growing once the stored value passes 3, so the counter ends at 4.
                        if (clickCount <= 3)
                        {
                            RegistryHelper.Instance.SetRegistryIntDataForKey("ClickCountForOne", ++clickCount);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[StyleGameEndBalloon] [StyleGameEndBalloon_IsVisibleChanged]  ex = " + ex.Message);
            }
        }

        private void StyleGameEndBalloon_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DataContext = data;
        }

        /// <summary>
        /// Returns 1 when PerformMonitorSwitch is off. Otherwise it adds 1 each for a performance
        /// mode other than kNotOptimise and kDynamicOptimise, OverDrive, memory optimisation and
        /// system service optimisation, giving a range of 1 to 5. For example, OverDrive plus
        /// memory optimisation gives 3.
        /// </summary>
        private int getScoreGrade()
        {
            int grade = 1;
            if (GlobalCurrentStatus.PerformMonitorSwitch)
            {
                if (GlobalCurrentStatus.PerformanceMode != (int)GPerformMonitor.PerformanceMode.kNotOptimise && GlobalCurrentStatus.PerformanceMode != (int)GPerformMonitor.PerformanceMode.kDynamicOptimise)
                {
                    grade++;
                }
                if (GlobalCurrentStatus.OverDrive)
                {
                    grade++;
                }
                if (GlobalCurrentStatus.MemoryOptimizeSwitch)
                {
                    grade++;
                }
                if (GlobalCurrentStatus.SystemServiceOptimize)
                {
                    grade++;
                }
            }
            return grade;
        }

        private void UpdateScore(string picUri, string gameHelperLevel)
        {
            try
            {
                var uri = picUri;
                // An empty picUri falls back to the packed default background image. A null picUri
                // skips this and fails in the Uri constructor, and the catch below logs it.
                if ("".Equals(uri))
                {
                    uri = "pack://application:,,,/images/default_game_bg.png";
                }
                // If data is null, this line throws and the catch logs it, so no score fields are
                // set.
                data.GameBackground = new System.Windows.Media.Imaging.BitmapImage(new Uri(uri));
                // Random.Next excludes its upper bound, so S yields 90 to 93, A 85 to 88, B 80 to
                // 83, C 75 to 78 and D 70 to 73.
                Random random = new Random();
                LogHelper.Log("[UpdateScore]   GameHelperLevel = " + gameHelperLevel);
                if (gameHelperLevel == "S")
                {
                    data.ScoreBackground = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/images/icon_s.png"));
                    data.Percentage = random.Next(90, 94).ToString() + "%";
                }
                else if (gameHelperLevel == "A")
                {
                    data.ScoreBackground = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/images/icon_a.png"));
                    data.Percentage = random.Next(85, 89).ToString() + "%";
                }
                else if (gameHelperLevel == "B")
                {
                    data.ScoreBackground = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/images/icon_b.png"));
                    data.Percentage = random.Next(80, 84).ToString() + "%";
                }
                else if (gameHelperLevel == "C")
                {
                    data.ScoreBackground = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/images/icon_c.png"));
                    data.Percentage = random.Next(75, 79).ToString() + "%";
                }
                else if (gameHelperLevel == "D")
                {
                    data.ScoreBackground = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/images/icon_d.png"));
                    data.Percentage = random.Next(70, 74).ToString() + "%";
                }
            }
            catch (Exception ex) {
                LogHelper.Log("[UpdateScore]   ex = " + ex.Message);
            }
        }

        private void ReportData(int clickType)
        {
            var StrategyNameReport = "";
            if (null != data)
            {
                StrategyNameReport = data.StrategyTitle;
            }
            LogHelper.Log(string.Format("[StyleGameEndBalloon] 大数据上报 ReportData UserType = 1, clickType = {0}", clickType));
            Dictionary<string, string> lMap = new Dictionary<string, string>();
            // The user property is always sent as "1" by this balloon.
            lMap.Add("perfMPopupUserProperty", "1");     //1大神2高手
            lMap.Add("perfMPopupClickType", clickType.ToString() ?? ""); //1关闭2自动关闭3设置4点击弹窗
            LudpHelper.TrackEvent("LZ_appBasicAbility", "LZ_perfMonitPopupClick", "click", lMap);
        }

        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.isExitReport = true;
            CloseBalloon();
            this.ReportData(1);
        }

        /// <summary>
        /// Unlike the other balloons, this sets no flag; the callers set isExitReport or
        /// isClickBtnClose themselves first.
        /// </summary>
        private void CloseBalloon()
        {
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
                // The location is path-encoded inside the fragment here, and the whole url is
                // encoded again on the command line below.
                var url = Utils.GetBasePath() + "localhtml\\index.html#" + HttpUtility.UrlPathEncode(location);
                LogHelper.Log("[StyleGameEndBalloon] [OpenLegionZone]  url = " + url);

                if (!VerifySignature.Verify(logPath))
                {
                    LogHelper.Log("[StyleGameEndBalloon] [OpenLegionZone] 验证签名失败：file_path = " + logPath);
                    return;
                }
                // 检查路径是否有效且文件是否存在
                if (!string.IsNullOrEmpty(logPath) && File.Exists(logPath))
                {
                    string fromType = isSettingClick ? string.Format("{0}", LegionZoneFromType.perfMPopup_setting) : string.Format("{0}", LegionZoneFromType.perfMPopup);
                    // The game-end type is fixed at 1 in the arguments.
                    String argumemt = " --url=" + HttpUtility.UrlPathEncode(url) + " --from=" + fromType + " --gameendtype=1";
                    LogHelper.Log("[StyleGameEndBalloon]  arguments：" + argumemt);
                    System.Diagnostics.Process.Start(logPath, argumemt);
                }
                else
                {
                    LogHelper.Log("[StyleGameEndBalloon]  未找到 OpenLegionZone 主程序：" + logPath);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[StyleGameEndBalloon]  启动 OpenLegionZone 主程序异常：ex = " + ex.Message);
            }
        }

        private void btnSettings_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.isExitReport = true;
            CloseBalloon();
            OpenLegionZone("/Index?isSetUp=1", true);
            this.ReportData(3);
        }

        private void btnShowDetial(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting isClickBtnClose before closing skips both the type 2 report and the
            // ClickCountForOne update when the balloon hides.
            this.isClickBtnClose = true;
            CloseBalloon();
            OpenLegionZone(this.mlocation);
            this.ReportData(4);
        }
    }
}
