/*
 * Button handlers; setting DialogResult closes the dialog, reporting true for the confirm button
 * and false for cancel.
 */
using System.Windows;

namespace Galbetor.UI
{
    public partial class LegionMessageWindow
    {
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
