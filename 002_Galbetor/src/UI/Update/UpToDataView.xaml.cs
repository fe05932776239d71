/*
 * Shows a localized version label followed by the running assembly's product version; OK closes
 * with true.
 */
using Legion;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Galbetor.UI.Update
{
    /// <summary>
    /// UptoDataView.xaml 的交互逻辑
    /// </summary>

    public partial class UpToDataView : Window
    {
        public UpToDataView()
        {
            InitializeComponent();

            string version = VersionUtility.VersionString();

            TextVersion.Text = $"{Legion.Pelvevo.Internationalization.FindString("Legion.Version")} {version}";
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
