/*
 * Translates between button actions and the five-byte codes used when writing key assignments, and
 * between mouse buttons and the one-byte codes used for macro triggers. KeyMatrixMap pairs mouse
 * actions and six media-key actions with their codes. GetKeyMatrixRaw finds the code for an
 * action, and GetKeyMatrixAction goes the other way, mostly by matching the first byte alone.
 * MacroMouseButtonMap and the two ConvertMacroMouseButton overloads do the same job for macro
 * buttons. All tables are static and shared by every caller.
 */
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyAction.Mouse;
using Legion.Pelvevo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Galbetor.Module.M600.Protocol.Layout.Mutation
{
    public class MouseActionTable
    {
        #region Fields
        #region Media
        /// <summary>
        /// Each media action is created once so the same instance can serve as its key in
        /// KeyMatrixMap below.
        /// </summary>
        public static readonly IBareButtonAction PlayPause = new KBBaseAction(new byte[] { 0x02, 0x06 }, Internationalization.FindString("Legion.Keyboard.PlayPause")); // Play / Pause
        public static readonly IBareButtonAction PrevTrack = new KBBaseAction(new byte[] { 0x04, 0x06 }, Internationalization.FindString("Legion.Keyboard.PreviouseTrack")); // Previous track
        public static readonly IBareButtonAction NextTrack = new KBBaseAction(new byte[] { 0x03, 0x06 }, Internationalization.FindString("Legion.Keyboard.NextTrack")); // Next track
        public static readonly IBareButtonAction VolUp = new KBBaseAction(new byte[] { 0x07, 0x06 }, Internationalization.FindString("Legion.Keyboard.VolumeUp")); // Volume up
        public static readonly IBareButtonAction VolDown = new KBBaseAction(new byte[] { 0x08, 0x06 }, Internationalization.FindString("Legion.Keyboard.VolumeDown")); // Volume down
        public static readonly IBareButtonAction VolMute = new KBBaseAction(new byte[] { 0x06, 0x06 }, Internationalization.FindString("Legion.Keyboard.Mute")); // Volume mute
        #endregion

        /// <summary>
        /// Bare Button Action Table for Write Key
        /// </summary>
        public static IDictionary<IBareButtonAction, byte[]> KeyMatrixMap = new Dictionary<IBareButtonAction, byte[]>
        {
            { new MouseButtonAction(MouseButton.Left), new byte[] {0xb0, 0x00, 0x00, 0x00, 0x00 } },
            { new MouseButtonAction(MouseButton.Right), new byte[] {0xb1, 0x00, 0x00, 0x00, 0x00 } },
            { new MouseButtonAction(MouseButton.Middle), new byte[] {0xb2, 0x00, 0x00, 0x00, 0x00 } },
            { new MouseButtonAction(MouseButton.XButton2), new byte[] {0xb3, 0x00, 0x00, 0x00, 0x00 } },
            { new MouseButtonAction(MouseButton.XButton1), new byte[] {0xb4, 0x00, 0x00, 0x00, 0x00 } },
            { new MouseButtonAction(MouseButtonAction.ScrollUp), new byte[] {0xb5, 0x00, 0x00, 0x00, 0x00 } },
            { new MouseButtonAction(MouseButtonAction.ScrollDown), new byte[] {0xb6, 0x00, 0x00, 0x00, 0x00 } },
            { new MouseButtonAction(MouseButtonAction.DPISwitch), new byte[] {0xc1, 0x00, 0x00, 0x00, 0x00 } },
            { new MouseButtonAction(MouseButtonAction.Stealth), new byte[] {0xd0, 0x00, 0x00, 0x00, 0x00 } },
            { new MouseButtonAction(MouseButtonAction.Disable1), new byte[] {0x00, 0x00, 0x00, 0x00, 0x00 } },
            { new MouseButtonAction(MouseButtonAction.Disable2), new byte[] {0x01, 0x00, 0x00, 0x00, 0x00 } },

            { PlayPause, new byte[] { 0x93, 0x00, 0x00, 0x00, 0x00 } },
            { PrevTrack, new byte[] { 0x95, 0x00, 0x00, 0x00, 0x00 } },
            { NextTrack, new byte[] { 0x96, 0x00, 0x00, 0x00, 0x00 } },
            { VolUp, new byte[] { 0x90, 0x00, 0x00, 0x00, 0x00 } },
            { VolDown, new byte[] { 0x91, 0x00, 0x00, 0x00, 0x00 } },
            { VolMute, new byte[] { 0x92, 0x00, 0x00, 0x00, 0x00 } },
        };

        /// <summary>
        /// Bare Button Action Table for trigger macro
        /// </summary>
        public static IDictionary<MouseButton, byte> MacroMouseButtonMap = new Dictionary<MouseButton, byte>
        {
           { MouseButton.Left, 0x01 },
           { MouseButton.Right, 0x02 },
           { MouseButton.Middle, 0x03 },
           { MouseButton.XButton1, 0x04 },
           { MouseButton.XButton2, 0x05 },
        };

        #endregion
        #region Method
        /// <summary>
        /// Scans every entry instead of using a dictionary lookup. An entry is compared only when
        /// the argument and the entry key are the same kind, MouseButtonAction or KBBaseAction. Any
        /// other action type, or no match, returns null. The table's own array is returned, not a
        /// copy.
        /// </summary>
        public static byte[] GetKeyMatrixRaw(IBareButtonAction bk)
        {
            foreach (var item in KeyMatrixMap)
            {
                // Matching goes through Equals rather than hashing, so a separate instance that
                // Equals a table key still finds its code; for example, a Middle action gives
                // {0xb2, 0, 0, 0, 0}.
                if (bk is MouseButtonAction ma_current && item.Key is MouseButtonAction ma_target && ma_current.Equals(ma_target))
                {
                    return item.Value;
                }

                if (bk is KBBaseAction kb_current && item.Key is KBBaseAction kb_target && kb_current.Equals(kb_target))
                {
                    return item.Value;
                }
            }

            return null;
        }
        
        public static IBareButtonAction GetKeyMatrixAction(byte[] raw)
        {
            foreach (var item in KeyMatrixMap)
            {
                // Codes starting with 0xf2 must match the whole raw array; all others match on the
                // first byte only, so any trailing bytes of raw are ignored.
                if (item.Value[0] == 0xf2)//trigger macro
                {
                    if (item.Value.SequenceEqual(raw))
                    {
                        return item.Key;
                    }
                }
                else if (item.Value[0] == raw[0])
                {
                    // The first entry in enumeration order whose first byte matches wins. For
                    // example, raw {0xb2, 0x01, 0, 0, 0} passes Left (0xb0) and Right (0xb1) and
                    // returns Middle.
                    return item.Key;
                }
            }

            // Null when no code starts with raw's first byte, for example 0xff.
            return null;
        }

        public static MouseButton ConvertMacroMouseButton(byte d)
        {
            // Reverse lookup by value. An unknown byte such as 0x06 yields the default pair, whose
            // Key is MouseButton.Left, the enum's zero value, which is the same result as 0x01.
            return MacroMouseButtonMap.Where(o =>
            {
                return o.Value == d;
            }).FirstOrDefault().Key;
        }

        public static byte ConvertMacroMouseButton(MouseButton d)
        {
            // The table covers all five MouseButton values; for example, XButton2 gives 0x05. A
            // value outside the enum throws KeyNotFoundException.
            return MacroMouseButtonMap[d];
        }
        #endregion
    }
}
