using System;
using System.Windows;
using GarriTra.Plugin.Model;
using GarriTra.Plugin.Popups;

namespace GarriTra.Plugin
{
    /// <summary>
    /// The WPF side of the plugin manager: balloons and the speed ball window.
    /// </summary>
    public partial class PluginDlls
    {
        partial void ShowPopup(PopupData data, int duration)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                UIElement balloon = data.StyleId == PopupStyleType.Style2 ? new Style2Balloon(data) : new Style1Balloon(data);
                App.ShowBalloon(balloon, duration < 0 ? null : duration);
            }));
        }

        partial void ShowSpeedBall(SpeedBallData data)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() => new WindowSpeedBall(data).Show()));
        }
    }
}
