using System.Windows;
using Galbetor.UI.Update;
using Legion.Pelvevo;

namespace Galbetor.UI
{
    /// <summary>
    /// Shows the product and its version, and opens the update check.
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            TextVersion.Text = $"{Internationalization.FindString("Legion.Version")} {VersionUtility.VersionString()}";
        }

        /// <summary>
        /// Checks the web for a newer version (UpdateView, which then offers it or tells that this one is current).
        /// </summary>
        private void ButtonUpdate_Click(object sender, RoutedEventArgs e)
        {
            new UpdateView { Owner = this }.ShowDialog();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
