/*
 * Produces display names for mouse buttons and for PS/2 set 1 scancodes. Mouse buttons map to
 * localized strings. Scancodes are first checked against a few fixed names. Otherwise the code
 * builds the lParam layout that the Windows GetKeyNameText expects, with the scan code in bits
 * 16–23 and the extended flag in bit 24, and retries with the extended flag flipped if the first
 * lookup returns nothing.
 */
using Galbetor.UI.KeyAction.WindowsAPI;
using System.Collections.Generic;
using System.Text;
using System.Windows.Input;

namespace Galbetor.Scancode
{
    public static class KeyNameUtil
    {
        private static readonly Dictionary<byte, string> SpecialName = new Dictionary<byte, string>()
        {
            { 0x73, "ろ" },
            { 0x7D, "¥" },
            { 0xF2, "한/옝" },
            { 0xF1, "한한" }
        };

        public static string GetButtonName(MouseButton button)
        {
            switch (button)
            {
                case MouseButton.Left:
                    return Legion.Pelvevo.Internationalization.FindString("Legion.Mouse.LeftButton");

                case MouseButton.Middle:
                    return Legion.Pelvevo.Internationalization.FindString("Legion.Mouse.MiddleButton");

                case MouseButton.Right:
                    return Legion.Pelvevo.Internationalization.FindString("Legion.Mouse.RightButton");

                case MouseButton.XButton2:
                    return Legion.Pelvevo.Internationalization.FindString("Legion.Mouse.Forward");

                case MouseButton.XButton1:
                    return Legion.Pelvevo.Internationalization.FindString("Legion.Mouse.Backward");

                default:
                    return "Unknown";
            }
        }

        public static string GetKeyNameByScancodePS2Set1(byte[] scan_code)
        {
            StringBuilder keyName = new StringBuilder(260);
            // For a two-byte code the second byte is the key checked against the fixed names, so
            // 0xE0 0x73 also yields the fixed name for 0x73.
            byte lastByte = scan_code.Length > 1 ? scan_code[1] : scan_code[0];
            if (SpecialName.ContainsKey(lastByte))
            {
                return SpecialName[lastByte];
            }
            int scan_code_internal = 0;
            // For example, 0x1E gives 0x001E0000 and 0xE0 0x48 gives 0x01480000; a two-byte code
            // not starting with 0xE0, or a longer code, leaves 0 for the first try.
            switch (scan_code.Length)
            {
                case 1:
                    scan_code_internal = scan_code[0] << 16;
                    break;

                case 2:
                    if (scan_code[0] == 0xE0)
                    {
                        scan_code_internal = 0x01000000 | (scan_code[1] << 16);
                    }
                    break;
            }
            if (UI.KeyAction.WindowsAPI.Windows.GetKeyNameText(scan_code_internal, keyName, 260) <= 0)
            {
                // The retry flips the extended flag, so 0xE0 0x48 retries as 0x00480000 and 0x1E
                // retries as 0x011E0000.
                if (scan_code[0] == 0xE0)
                {
                    scan_code_internal = scan_code[1] << 16;
                }
                else
                {
                    scan_code_internal = 0x01000000 | (scan_code[0] << 16);
                }
                UI.KeyAction.WindowsAPI.Windows.GetKeyNameText(scan_code_internal, keyName, 260);
            }
            return keyName.ToString();
        }
    }
}
