// Stand-in for Hardcodet.Wpf.TaskbarNotification.TaskbarIcon (package Hardcodet.NotifyIcon.Wpf, not served):
// the tray icon comes from the served H.NotifyIcon.Wpf; this type only keeps the name the balloons use.
using System.Windows;

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// Tray icon that shows custom balloons; CloseBalloon and ShowCustomBalloon come from H.NotifyIcon.
    /// </summary>
    public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
    {
        /// <summary>
        /// The tray icon that hosts the balloon holding this element, or null when it is not shown by one.
        /// </summary>
        public static new TaskbarIcon GetParentTaskbarIcon(DependencyObject element)
        {
            return H.NotifyIcon.TaskbarIcon.GetParentTaskbarIcon(element) as TaskbarIcon;
        }
    }
}
