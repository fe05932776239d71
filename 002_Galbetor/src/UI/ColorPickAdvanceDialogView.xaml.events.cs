/*
 * Input filters for the dialog's text boxes: marking the event handled drops typed text that
 * starts with anything but a decimal digit, for the channels, or a hex digit, for the hex box.
 */
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace Galbetor.UI
{
    // Events
    public partial class ColorPickAdvanceDialogView
    {
        private void TextBoxColorChannel_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("^[0-9]+");
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void TextBoxHex_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("^[0-9a-fA-F]");
            e.Handled = !regex.IsMatch(e.Text);
        }
    }
}
