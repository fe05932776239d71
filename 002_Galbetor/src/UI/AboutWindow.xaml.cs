using System.Windows;
using Galbetor.UI.Update;
using Legion.Pelvevo;

namespace Galbetor.UI
{
    /// <summary>
    /// Shows the product and its version.
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            TextVersion.Text = $"{Internationalization.FindString("Legion.Version")} {VersionUtility.VersionString()}";
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
