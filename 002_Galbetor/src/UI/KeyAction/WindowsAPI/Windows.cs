using System.Runtime.InteropServices;
using System.Text;

namespace Galbetor.UI.KeyAction.WindowsAPI
{
    /// <summary>
    /// user32 functions used for key names.
    /// </summary>
    public static class Windows
    {
        /// <summary>
        /// Writes the name of the key in <paramref name="lParam"/> (scan code in bits 16-23, extended flag in bit 24).
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetKeyNameTextW", CharSet = CharSet.Unicode)]
        public static extern int GetKeyNameText(int lParam, StringBuilder lpString, int size);
    }
}
