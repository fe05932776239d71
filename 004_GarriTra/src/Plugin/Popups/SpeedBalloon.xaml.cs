/*
 * Shows a speed-ball popup whose bound data object is updated live from plugin notifications. On
 * load it subscribes to the shared PluginDlls event, binds the passed data to the speedBall
 * element and sets the Progress state. On unload it unsubscribes. Each notification runs on the UI
 * thread, is filtered to the SpeedBall category and deserialized. Its fields are then copied into
 * the data object, and its status either logs progress, switches the ball to Completed, or raises
 * CloseEvent for the owner.
 */
using Hardcodet.Wpf.TaskbarNotification;
using GarriTra.Plugin.Model;
using GarriTra.Plugin.Model.JsonData;
using GarriTra.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GarriTra.Plugin.Popups
{
    /// <summary>
    /// Parameterless callback raised through CloseEvent when a plugin reports the Close status.
    /// </summary>
    public delegate void CloseDelegate();
    /// <summary>
    /// SpeedBalloon.xaml 的交互逻辑
    /// </summary>
    public partial class SpeedBalloon : UserControl
    {
        /// <summary>
        /// Raised from inside the dispatcher call; the null check makes having no subscriber
        /// harmless.
        /// </summary>
        internal event CloseDelegate CloseEvent;
        /// <summary>
        /// Serves as the speedBall element's DataContext, and notifications mutate this same
        /// instance in place.
        /// </summary>
        private SpeedBallData data;

        public SpeedBalloon(SpeedBallData data)
        {
            InitializeComponent();
            this.data = data;
            this.Loaded += SpeedBalloon_Loaded;
            this.Unloaded += SpeedBalloon_Unloaded;
        }

        private void SpeedBalloon_Unloaded(object sender, RoutedEventArgs e)
        {
            PluginDlls.Instance.PluginEventDelegate -= Instance_PluginEventDelegate;
        }

        private void SpeedBalloon_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding leaves exactly one subscription even if Loaded fires again
            // without an Unloaded in between.
            PluginDlls.Instance.PluginEventDelegate -= Instance_PluginEventDelegate;
            PluginDlls.Instance.PluginEventDelegate += Instance_PluginEventDelegate;
            this.speedBall.DataContext = data;
            this.speedBall.Status = SpeedBallStatue.Progress;
        }

        private void Instance_PluginEventDelegate(string pluginName, PluginNotifyCategory category, string jsonData)
        {
            // Invoke is synchronous, so the notifying thread waits until the data and status
            // updates are applied.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Notifications of every other category share this event and are ignored here.
                if (category != PluginNotifyCategory.SpeedBall) return;

                JsonSpeedBallReceivedData m = JsonHelper.StringToObject<JsonSpeedBallReceivedData>(jsonData);
                // A null result leaves both the data and the ball status untouched.
                if (m == null) return;

                // These fields are copied for every status, including Close, before the switch
                // picks the extra action.
                data.Title = m.title;
                data.Delay = m.delay;
                data.Drop = m.drop;
                data.Flowsum = m.flowsum;
                data.Progress = m.progress;

                switch (m.status)
                {
                    case SpeedBallStauts.Speeding:
                        {
                            LogHelper.Log(string.Format("[SpeedBalloon] [Instance_PluginEventDelegate] 更新加速球进度：progress = {0}", m.progress));
                        }
                        break;

                    case SpeedBallStauts.Completed:
                        {
                            LogHelper.Log(string.Format("[SpeedBalloon] [Instance_PluginEventDelegate] 修改加速球状态：speedball_statue = {0}", SpeedBallStatue.Completed));
                            // Repeated Completed notifications do not reassign the status.
                            if (speedBall.Status != SpeedBallStatue.Completed)
                            {
                                speedBall.Status = SpeedBallStatue.Completed;
                            }
                        }
                        break;

                    case SpeedBallStauts.Close:
                        {
                            LogHelper.Log("[SpeedBalloon] [Instance_PluginEventDelegate] 关闭加速球。");
                            if (CloseEvent != null)
                            {
                                CloseEvent();
                            }
                        }
                        break;
                }
            }));
        }

        private void CloseBalloon()
        {
            var taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            if (taskbarIcon != null)
                taskbarIcon.CloseBalloon();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
