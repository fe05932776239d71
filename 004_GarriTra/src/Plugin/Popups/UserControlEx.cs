/*
 * Base control giving each balloon a shared protected PopupData field.
 */
using GarriTra.Plugin.Model;
using System.Windows;

namespace GarriTra.Plugin.Popups
{
    public class UserControlEx : System.Windows.Controls.UserControl
    {
        protected PopupData data;
    }
}
