/*
 * A taskbar balloon whose two buttons send the user's choice back to the plugin that raised the
 * popup. The close button and the main button each call Execute with UserOperType close or ok,
 * then close the parent TaskbarIcon balloon. Execute serialises a JsonCallMethodData holding a new
 * GUID, the popup's Action as method and the choice name. It then hands that JSON to
 * PluginDlls.Instance.Execute for data.PluginName. Visibility changes update
 * GlobalCurrentStatus.IsTipsDisplaying.
 */
using GarriTra.Plugin.Model;
using GarriTra.Plugin.Model.JsonData;
using GarriTra.Util;
using System;
using System.Windows;

namespace GarriTra.Plugin.Popups
{
    /// <summary>
    /// Style2Balloon.xaml 的交互逻辑
    /// </summary>
    public partial class Style2Balloon : UserControlEx
    {
        public Style2Balloon(PopupData data)
        {
            InitializeComponent();
            this.data = data;

            this.Loaded += Style2Balloon_Loaded;

            //监听弹窗出现和消失事件-智能调节使用
            this.IsVisibleChanged += Style2Balloon_IsVisibleChanged;
        }

        private void Style2Balloon_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                bool isShow = (bool)e.NewValue;
                GlobalCurrentStatus.IsTipsDisplaying = isShow;
                LogHelper.Log(string.Format("[Style2Balloon] [Style2Balloon_IsVisibleChanged]  isShow = {0}", isShow));
            }
            catch (Exception ex)
            {
                LogHelper.Log("[Style2Balloon] [Style2Balloon_IsVisibleChanged]  ex = " + ex.Message);
            }
        }

        private void Style2Balloon_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = data;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The plugin is told about the choice before the balloon is closed.
            Execute(UserOperType.close);
            CloseBalloon();
        }

        /// <summary>
        /// 关闭弹窗
        /// </summary>
        private void CloseBalloon()
        {
            var taskbarIcon = Hardcodet.Wpf.TaskbarNotification.TaskbarIcon.GetParentTaskbarIcon(this);
            if (taskbarIcon != null)
                taskbarIcon.CloseBalloon();
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            Execute(UserOperType.ok);
            CloseBalloon();
        }

        /// <summary>
        /// 插件调用
        /// </summary>
        /// <param name="useroper"></param>
        private void Execute(UserOperType useroper)
        {
            // Without data or a plugin name there is no target, so nothing is sent.
            if (data == null || string.IsNullOrEmpty(data.PluginName))
                return;
            string json = JsonHelper.ObjectToString(new JsonCallMethodData
            {
                id = Guid.NewGuid().ToString(),
                method = data.Action,
                useroper = useroper.ToString()
            });

            // An empty serialisation result is not forwarded to the plugin.
            if (!string.IsNullOrEmpty(json))
            {
                PluginDlls.Instance.Execute(data.PluginName, json);
            }
        }
    }
}
