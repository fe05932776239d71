/*
 * VersionUtility reads the product version from the running assembly's file and formats Version
 * values with a padded last part. NewVersionView uses both to show the offered version next to the
 * installed one. Its OK button opens the download page in the default browser and closes with
 * true; Cancel closes with false.
 */
using Legion;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Galbetor.UI.Update
{
    internal class VersionUtility
    {
        internal static string VersionString()
        {
            // Location is the path of the running assembly's file, and the product version is read
            // from that file's version resource.
            var version = System.Reflection.Assembly.GetExecutingAssembly().Location;
            var fvi = FileVersionInfo.GetVersionInfo(version);
            return fvi.ProductVersion;
        }

        internal static string ConvertVerionToString(Version version)
        {
            // D5 pads the last part to five digits: Version(1, 2, 3, 42) gives "1.2.3.00042".
            return String.Format("{0}.{1}.{2}.{3:D5}", version.Major, version.Minor, version.Build, version.MinorRevision);
        }

        internal static void Check()
        {
        }
    }

    /// <summary>
    /// NewVersionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NewVersionView : Window
    {
        public NewVersionView(Version website_version)
        {
            InitializeComponent();

            string current_version = VersionUtility.VersionString();

            TextVersion.Text = $"{Legion.Pelvevo.Internationalization.FindString("Legion.Update.NewVersion")} {VersionUtility.ConvertVerionToString(website_version)}; {Legion.Pelvevo.Internationalization.FindString("Legion.Update.CurrentVersion")} {current_version}";
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute lets the shell open the URL in the default browser.
            Process.Start(new ProcessStartInfo
            {
                FileName = "https://support.example/downloads/accessorycentral",
                UseShellExecute = true,
                Verb = "open"
            });
            this.DialogResult = true;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
