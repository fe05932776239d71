using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GarriTra.Balloons;
using GarriTra.LOE;
using GarriTra.Model;
using GarriTra.Plugin;
using GarriTra.Plugin.Model;
using GarriTra.Plugin.Popups;
using GarriTra.Util;
using Hardcodet.Wpf.TaskbarNotification;

namespace GarriTra
{
    /// <summary>
    /// The tray process: tray icon, plugins, EvritraOne link, game-boost recovery, analytics and the balloons the
    /// plugins ask for.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// How long a balloon without its own duration stays (ms).
        /// </summary>
        private const int BalloonTimeout = 10000;

        private static TaskbarIcon trayIcon;
        private DispatcherTimer autoReportTimer;

        /// <summary>
        /// Entry point.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            CommandLine.CommandLineArgs = new List<string>(args);
            App app = new App { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            app.Run();
        }

        /// <summary>
        /// Shows a balloon on the tray icon; a null timeout keeps it until it closes itself.
        /// </summary>
        internal static void ShowBalloon(UIElement balloon, int? timeout)
        {
            trayIcon?.ShowCustomBalloon(balloon, PopupAnimation.Slide, timeout);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            LogHelper.Log("[App] [OnStartup] GarriTra 启动：args = " + string.Join(" ", CommandLine.CommandLineArgs));

            MenuItem exitItem = new MenuItem { Header = "退出" };
            exitItem.Click += (s, a) => Shutdown();
            trayIcon = new TaskbarIcon
            {
                IconSource = new BitmapImage(new Uri("pack://application:,,,/images/tray.ico")),
                ToolTipText = "GarriTra",
                ContextMenu = new ContextMenu { Items = { exitItem } },
            };
            trayIcon.ForceCreate(false);

            // 异常退出后恢复游戏加速前的服务
            Optimize.Instance.RecoveryDataForExceptionExit();

            SubscribePluginDll();
            _ = PluginDlls.Instance;

            EvritraOne.Instance.Init();

            // 定时自动上报
            LudpHelper.AutoReport();
            autoReportTimer = new DispatcherTimer { Interval = TimeSpan.FromHours(1) };
            autoReportTimer.Tick += (s, a) => LudpHelper.AutoReport();
            autoReportTimer.Start();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            autoReportTimer?.Stop();
            EvritraOne.Instance.Stop();
            PluginDlls.Instance.UninitPlugins();
            trayIcon?.Dispose();
            base.OnExit(e);
        }

        private static void OnUiThread(Action action)
        {
            Current.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Hands on what the main plugin reports.
        /// </summary>
        private static void SubscribePluginDll()
        {
            PluginDll plugin = PluginDll.Instance;
            plugin.GameStarted += (sender, gameInfo) =>
            {
                GlobalCurrentStatus.OriginalGameMode = GlobalCurrentStatus.CurrentGameMode;
                Optimize.Instance.AccelerateBackground();
            };
            plugin.GameEnded += (sender, gameInfo) => Optimize.Instance.StartRecovery();
            plugin.GameExceptionExit += sender => Optimize.Instance.StartRecovery();
            plugin.GameModeChanged += (sender, newMode, senderType) =>
            {
                GlobalCurrentStatus.CurrentGameMode = newMode;
                EvritraOne.Instance.OnGameModeChanged(newMode);
            };
            plugin.GameHardwareInfoChanged += (sender, hardwareInfo) =>
                EvritraOne.Instance.SendHardwareToEvritraOneDevice(JsonHelper.ObjectToString(hardwareInfo));
            plugin.GameExternalDeviceChanged += (sender, device) => OnUiThread(() => ShowExternalDeviceBalloon(device));
            plugin.GameEndShowBall += (sender, data) => OnUiThread(() =>
                ShowBalloon(new StyleGameEndBalloon(new PopupData { Title = data.GameName }, string.Empty, data.Pirurl ?? string.Empty, data.GameHelperLevel), BalloonTimeout));
            plugin.PluginNotify += (category, json) => OnUiThread(() => ShowNotifyBalloon(category, json));
        }

        /// <summary>
        /// A plugged peripheral: the first time it is seen PeripheralBalloon, later ExternalDeviceBalloon.
        /// </summary>
        private static void ShowExternalDeviceBalloon(GameExternalDeviceChangedReceivedData device)
        {
            if (device == null || device.Status != ExternalDeviceStatus.In)
            {
                return;
            }

            ExternalDeviceInfo info = new ExternalDeviceInfo { PID = device.PID, VID = device.VID, DeviceType = device.DeviceType };
            ExternalDeviceData known = ExternalDeviceDataOperation.Read() ?? new ExternalDeviceData();
            if (known.DeviceList.Exists(d => d.PID == info.PID && d.VID == info.VID))
            {
                ShowBalloon(new ExternalDeviceBalloon(info), BalloonTimeout);
                return;
            }
            known.DeviceList.Add(info);
            ExternalDeviceDataOperation.Save(known);
            ShowBalloon(new PeripheralBalloon(info), BalloonTimeout);
        }

        /// <summary>
        /// The plugin's generic notifications: FeaturePush (PopupData fields plus Location and Special),
        /// PerfMonitorPush (PopupData fields plus Location and Type), CommunityPush (CommunityPushReceivedData)
        /// and Update (UpdateInfo).
        /// </summary>
        private static void ShowNotifyBalloon(string category, string json)
        {
            try
            {
                JsonNode node = JsonNode.Parse(json);
                string location = node?["Location"]?.ToString() ?? string.Empty;
                switch (category)
                {
                    case "FeaturePush":
                        {
                            PopupData data = JsonHelper.StringToObject<PopupData>(json);
                            if (string.IsNullOrEmpty(data.CoverImage))
                            {
                                ShowBalloon(new Style3Balloon(data, location), BalloonTimeout);
                            }
                            else if (node?["Special"]?.GetValue<bool>() == true)
                            {
                                ShowBalloon(new StyleSpecialImageBalloon(data, location), BalloonTimeout);
                            }
                            else
                            {
                                ShowBalloon(new StyleComImgBalloon(data, location), BalloonTimeout);
                            }
                        }
                        break;
                    case "PerfMonitorPush":
                        ShowBalloon(new Style4Balloon(JsonHelper.StringToObject<PopupData>(json), location, node?["Type"]?.GetValue<int>() ?? 2), BalloonTimeout);
                        break;
                    case "CommunityPush":
                        {
                            CommunityPushReceivedData push = JsonHelper.StringToObject<CommunityPushReceivedData>(json);
                            PopupData data = new PopupData
                            {
                                Title = push.Title,
                                Content = push.Message,
                                CoverImage = string.IsNullOrEmpty(push.Pirurl) ? null : push.Pirurl,
                            };
                            ShowBalloon(new StyleIconBalloon(data, push.Id ?? string.Empty, push.UserType), BalloonTimeout);
                        }
                        break;
                    case "Update":
                        ShowBalloon(new UpdateBalloon(JsonHelper.StringToObject<UpdateInfo>(json)), null);
                        break;
                    default:
                        LogHelper.Log($"[App] [ShowNotifyBalloon] 未处理的通知：category = {category}");
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log($"[App] [ShowNotifyBalloon] 显示通知失败：category = {category}, ex = {ex.Message}");
            }
        }
    }
}
