/*
 * Holds fixed lookup tables that pair button actions with two-byte raw codes, and mouse buttons
 * with single macro bytes. KeyMatrixMap is the shared state. GetKeyMatrixRaw scans it from action
 * to bytes, and GetKeyMatrixAction scans it from bytes back to action, both linearly. The media
 * actions are declared as static fields before the map because its initializer reuses those same
 * instances as keys. Static initializers run in textual order, so moving the map above them would
 * pass null keys to the dictionary and make type initialization throw. Lookups that find nothing
 * return null rather than throwing.
 */
using System.Collections.Generic;
using System.Linq;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyAction.Mouse;
using Legion.Pelvevo;
using MouseButton = System.Windows.Input.MouseButton;

namespace Galbetor.Module.K300.Protocol.Layout.Mutation
{
    /// <summary>
    /// Every member is static, so the class works only as a container for the tables and keeps no
    /// per-instance state.
    /// </summary>
    public class KeyboardActionTable
    {
        // Media key action
        public static readonly IBareButtonAction GameMode = new KBBaseAction(new byte[] { 0x01, 0x0C }, "Game Mode");
        /// <summary>
        /// Each media action carries its own two-byte code, and the same bytes are repeated as its
        /// value in KeyMatrixMap, so changing one side here means changing the other to keep the
        /// two lookups consistent. Display names come from Internationalization.FindString, which
        /// runs once when the class is first initialized.
        /// </summary>
        public static readonly IBareButtonAction PlayPause = new KBBaseAction(new byte[] { 0x02, 0x06 }, Internationalization.FindString("Legion.Keyboard.PlayPause"));
        /// <summary>
        /// Game Mode and Backlight use fixed English names instead of a lookup. Backlight shares
        /// first byte 0x03 with NextTrack and differs only in the second byte (0x0C versus 0x06),
        /// so both bytes are needed to tell them apart.
        /// </summary>
        public static readonly IBareButtonAction Backlight = new KBBaseAction(new byte[] { 0x03, 0x0C }, "Backlight");
        public static readonly IBareButtonAction PrevTrack = new KBBaseAction(new byte[] { 0x04, 0x06 }, Internationalization.FindString("Legion.Keyboard.PreviouseTrack"));
        public static readonly IBareButtonAction NextTrack = new KBBaseAction(new byte[] { 0x03, 0x06 }, Internationalization.FindString("Legion.Keyboard.NextTrack"));
        public static readonly IBareButtonAction VolUp = new KBBaseAction(new byte[] { 0x07, 0x06 }, Internationalization.FindString("Legion.Keyboard.VolumeUp"));
        public static readonly IBareButtonAction VolDown = new KBBaseAction(new byte[] { 0x08, 0x06 }, Internationalization.FindString("Legion.Keyboard.VolumeDown"));
        public static readonly IBareButtonAction VolMute = new KBBaseAction(new byte[] { 0x06, 0x06 }, Internationalization.FindString("Legion.Keyboard.Mute"));
        /// <summary>
        /// Ordinary keys are KBAction instances built from one byte. Most of them map to that byte
        /// followed by 0x00, e.g. 0x29 gives {0x29, 0x00}. A few take a different first byte with
        /// 0x02 second, e.g. 0x3D gives {0x13, 0x02}. Keys 0xE0 through 0xE6 map to a single set
        /// bit, 0x01 up to 0x40, followed by 0x08, and 0xE7 maps to {0x00, 0x0C}. The field is
        /// public, static and not readonly, so code elsewhere can replace or edit it, and both
        /// lookups will see the change.
        /// </summary>
        public static IDictionary<IBareButtonAction, byte[]> KeyMatrixMap = new Dictionary<IBareButtonAction, byte[]>
        {
            { new KBAction(new byte[]{ 0x29 }, true), new byte[]{ 0x29, 0x00 } },
            { new KBAction(new byte[] { 0x3A }, true), new byte[] { 0x3A, 0x00 } },
            { new KBAction(new byte[]{ 0x3B }, true), new byte[]{ 0x3B, 0x00 } },
            { new KBAction(new byte[]{ 0x3C }, true), new byte[]{ 0x3C, 0x00 } },
            { new KBAction(new byte[]{ 0x3D }, true), new byte[]{ 0x13, 0x02 } },
            { new KBAction(new byte[]{ 0x3E }, true), new byte[]{ 0x14, 0x02 } },
            { new KBAction(new byte[]{ 0x3F }, true), new byte[]{ 0x15, 0x02 } },
            { new KBAction(new byte[]{ 0x40 }, true), new byte[]{ 0x16, 0x02 } },
            { new KBAction(new byte[]{ 0x41 }, true), new byte[]{ 0x17, 0x02 } },
            { new KBAction(new byte[]{ 0x42 }, true), new byte[]{ 0x18, 0x02 } },
            { new KBAction(new byte[]{ 0x43 }, true), new byte[]{ 0x19, 0x02 } },
            { new KBAction(new byte[]{ 0x44 }, true), new byte[]{ 0x1A, 0x02 } },
            { new KBAction(new byte[]{ 0x45 }, true), new byte[]{ 0x1B, 0x02 } },
            { new KBAction(new byte[]{ 0x46 }, true), new byte[]{ 0x46, 0x00 } },
            { new KBAction(new byte[]{ 0x47 }, true), new byte[]{ 0x47, 0x00 } },
            { new KBAction(new byte[]{ 0x48 }, true), new byte[]{ 0x48, 0x00 } },

            { new KBAction(new byte[]{ 0x35 }, true), new byte[]{ 0x35, 0x00 } },
            { new KBAction(new byte[]{ 0x1E }, true), new byte[]{ 0x1E, 0x00 } },
            { new KBAction(new byte[]{ 0x1F }, true), new byte[]{ 0x1F, 0x00 } },
            { new KBAction(new byte[]{ 0x20 }, true), new byte[]{ 0x20, 0x00 } },
            { new KBAction(new byte[]{ 0x21 }, true), new byte[]{ 0x21, 0x00 } },
            { new KBAction(new byte[]{ 0x22 }, true), new byte[]{ 0x22, 0x00 } },
            { new KBAction(new byte[]{ 0x23 }, true), new byte[]{ 0x23, 0x00 } },
            { new KBAction(new byte[]{ 0x24 }, true), new byte[]{ 0x24, 0x00 } },
            { new KBAction(new byte[]{ 0x25 }, true), new byte[]{ 0x25, 0x00 } },
            { new KBAction(new byte[]{ 0x26 }, true), new byte[]{ 0x26, 0x00 } },
            { new KBAction(new byte[]{ 0x27 }, true), new byte[]{ 0x27, 0x00 } },
            { new KBAction(new byte[]{ 0x2D }, true), new byte[]{ 0x2D, 0x00 } },
            { new KBAction(new byte[]{ 0x2E }, true), new byte[]{ 0x2E, 0x00 } },
            { new KBAction(new byte[]{ 0x2A }, true), new byte[]{ 0x2A, 0x00 } },

            { new KBAction(new byte[]{ 0x49 }, true), new byte[]{ 0x49, 0x00 } },
            { new KBAction(new byte[]{ 0x4A }, true), new byte[]{ 0x4A, 0x00 } },
            { new KBAction(new byte[]{ 0x4B }, true), new byte[]{ 0x4B, 0x00 } },
            { new KBAction(new byte[]{ 0x53 }, true), new byte[]{ 0x53, 0x00 } },
            { new KBAction(new byte[]{ 0x54 }, true), new byte[]{ 0x54, 0x00 } },
            { new KBAction(new byte[]{ 0x55 }, true), new byte[]{ 0x55, 0x00 } },
            { new KBAction(new byte[]{ 0x56 }, true), new byte[]{ 0x56, 0x00 } },
            { new KBAction(new byte[]{ 0x2B }, true), new byte[]{ 0x2B, 0x00 } },

            { new KBAction(new byte[]{ 0x14 }, true), new byte[]{ 0x14, 0x00 } },
            { new KBAction(new byte[]{ 0x1A }, true), new byte[]{ 0x1A, 0x00 } },
            { new KBAction(new byte[]{ 0x8 }, true), new byte[]{ 0x8, 0x00 } },
            { new KBAction(new byte[]{ 0x15 }, true), new byte[]{ 0x15, 0x00 } },
            { new KBAction(new byte[]{ 0x17 }, true), new byte[]{ 0x17, 0x00 } },
            { new KBAction(new byte[]{ 0x1C }, true), new byte[]{ 0x1C, 0x00 } },
            { new KBAction(new byte[]{ 0x18 }, true), new byte[]{ 0x18, 0x00 } },
            { new KBAction(new byte[]{ 0xC }, true), new byte[]{ 0xC, 0x00 } },
            { new KBAction(new byte[]{ 0x12 }, true), new byte[]{ 0x12, 0x00 } },
            { new KBAction(new byte[]{ 0x13 }, true), new byte[]{ 0x8, 0x02 } },

            { new KBAction(new byte[]{ 0x2F }, true), new byte[]{ 0x2F, 0x00 } },
            { new KBAction(new byte[]{ 0x30 }, true), new byte[]{ 0x30, 0x00 } },
            { new KBAction(new byte[]{ 0x31 }, true), new byte[]{ 0x31, 0x00 } },

            { new KBAction(new byte[]{ 0x4C }, true), new byte[]{ 0x4C, 0x00 } },
            { new KBAction(new byte[]{ 0x4D }, true), new byte[]{ 0x4D, 0x00 } },
            { new KBAction(new byte[]{ 0x4E }, true), new byte[]{ 0x4E, 0x00 } },

            { new KBAction(new byte[]{ 0x5F }, true), new byte[]{ 0x5F, 0x00 } },
            { new KBAction(new byte[]{ 0x60 }, true), new byte[]{ 0x60, 0x00 } },
            { new KBAction(new byte[]{ 0x61 }, true), new byte[]{ 0x61, 0x00 } },

            { new KBAction(new byte[]{ 0x57 }, true), new byte[]{ 0x57, 0x00 } },
            { new KBAction(new byte[]{ 0x39 }, true), new byte[]{ 0x39, 0x00 } },

            { new KBAction(new byte[]{ 0x04 }, true), new byte[]{ 0x04, 0x00 } },
            { new KBAction(new byte[]{ 0x16 }, true), new byte[]{ 0x03, 0x02 } },
            { new KBAction(new byte[]{ 0x07 }, true), new byte[]{ 0x07, 0x00 } },

            { new KBAction(new byte[]{ 0x09 }, true), new byte[]{ 0x09, 0x00 } },
            { new KBAction(new byte[]{ 0x0A }, true), new byte[]{ 0x0A, 0x00 } },
            { new KBAction(new byte[]{ 0x0B }, true), new byte[]{ 0x0B, 0x00 } },
            { new KBAction(new byte[]{ 0x0D }, true), new byte[]{ 0x0D, 0x00 } },
            { new KBAction(new byte[]{ 0x0E }, true), new byte[]{ 0x0A, 0x02 } },
            { new KBAction(new byte[]{ 0x0F }, true), new byte[]{ 0x0F, 0x00 } },

            { new KBAction(new byte[]{ 0x33 }, true), new byte[]{ 0x33, 0x00 } },
            { new KBAction(new byte[]{ 0x34 }, true), new byte[]{ 0x34, 0x00 } },
            { new KBAction(new byte[]{ 0x28 }, true), new byte[]{ 0x28, 0x00 } },

            { new KBAction(new byte[]{ 0x5C }, true), new byte[]{ 0x5C, 0x00 } },
            { new KBAction(new byte[]{ 0x5D }, true), new byte[]{ 0x5D, 0x00 } },
            { new KBAction(new byte[]{ 0x5E }, true), new byte[]{ 0x5E, 0x00 } },

            { new KBAction(new byte[]{ 0xE1 }, true), new byte[]{ 0x02, 0x08 } },
            { new KBAction(new byte[]{ 0x1D }, true), new byte[]{ 0x1D, 0x00 } },
            { new KBAction(new byte[]{ 0x1b }, true), new byte[]{ 0x1B, 0x00 } },
            { new KBAction(new byte[]{ 0x6 }, true), new byte[]{ 0x6, 0x00 } },
            { new KBAction(new byte[]{ 0x19 }, true), new byte[]{ 0x19, 0x00 } },
            { new KBAction(new byte[]{ 0x5 }, true), new byte[]{ 0x04, 0x02 } },
            { new KBAction(new byte[]{ 0x11 }, true), new byte[]{ 0x11, 0x00 } },
            { new KBAction(new byte[]{ 0x10 }, true), new byte[]{ 0x10, 0x00 } },

            { new KBAction(new byte[]{ 0x36 }, true), new byte[]{ 0x36, 0x00 } },
            { new KBAction(new byte[]{ 0x37 }, true), new byte[]{ 0x37, 0x00 } },
            { new KBAction(new byte[]{ 0x38 }, true), new byte[]{ 0x38, 0x00 } },
            { new KBAction(new byte[]{ 0xE5 }, true), new byte[]{ 0x20, 0x08 } },
            { new KBAction(new byte[]{ 0x52 }, true), new byte[]{ 0x52, 0x00 } },
            { new KBAction(new byte[]{ 0x59 }, true), new byte[]{ 0x59, 0x00 } },
            { new KBAction(new byte[]{ 0x5A }, true), new byte[]{ 0x5A, 0x00 } },
            { new KBAction(new byte[]{ 0x5B }, true), new byte[]{ 0x5B, 0x00 } },
            { new KBAction(new byte[]{ 0x58 }, true), new byte[]{ 0x58, 0x00 } },
            { new KBAction(new byte[]{ 0xE0 }, true), new byte[]{ 0x01, 0x08 } },
            { new KBAction(new byte[]{ 0xE3 }, true), new byte[]{ 0x08, 0x08 } },
            { new KBAction(new byte[]{ 0xE2 }, true), new byte[]{ 0x04, 0x08 } },
            { new KBAction(new byte[]{ 0x2C }, true), new byte[]{ 0x2C, 0x00 } },
            { new KBAction(new byte[]{ 0xE6 }, true), new byte[]{ 0x40, 0x08 } },
            { new KBAction(new byte[]{ 0xE7 }, true), new byte[]{ 0x00, 0x0C } },
            { new KBAction(new byte[]{ 0x65 }, true), new byte[]{ 0x65, 0x00 } },
            { new KBAction(new byte[]{ 0xE4 }, true), new byte[]{ 0x10, 0x08 } },
            { new KBAction(new byte[]{ 0x50 }, true), new byte[]{ 0x50, 0x00 } },
            { new KBAction(new byte[]{ 0x51 }, true), new byte[]{ 0x51, 0x00 } },
            { new KBAction(new byte[]{ 0x4F }, true), new byte[]{ 0x4F, 0x00 } },
            { new KBAction(new byte[]{ 0x62 }, true), new byte[]{ 0x62, 0x00 } },
            { new KBAction(new byte[]{ 0x63 }, true), new byte[]{ 0x63, 0x00 } },
            { new KBAction(new byte[]{ 0x64 }, true), new byte[]{ 0x64, 0x00 } },

            { new KBAction(new byte[]{ 0x91 }, true), new byte[]{ 0x91, 0x00 } },
            { new KBAction(new byte[]{ 0x90 }, true), new byte[]{ 0x90, 0x00 } },
            { new KBAction(new byte[]{ 0x85 }, true), new byte[]{ 0x85, 0x00 } },
            { new KBAction(new byte[]{ 0x87 }, true), new byte[]{ 0x87, 0x00 } },
            { new KBAction(new byte[]{ 0x88 }, true), new byte[]{ 0x88, 0x00 } },
            { new KBAction(new byte[]{ 0x89 }, true), new byte[]{ 0x89, 0x00 } },
            { new KBAction(new byte[]{ 0x8A }, true), new byte[]{ 0x8A, 0x00 } },
            { new KBAction(new byte[]{ 0x8B }, true), new byte[]{ 0x8B, 0x00 } },
            { new KBAction(new byte[]{ 0x32 }, true), new byte[]{ 0x32, 0x00 } },

            { GameMode, new byte[] { 0x01, 0x0C } },
            { PlayPause, new byte[] { 0x02, 0x06 } },
            { Backlight, new byte[] { 0x03, 0x0C } },
            { PrevTrack, new byte[] { 0x04, 0x06 } },
            { NextTrack, new byte[] { 0x03, 0x06 } },
            { VolUp, new byte[] { 0x07, 0x06 } },
            { VolDown, new byte[] { 0x08, 0x06 } },
            { VolMute, new byte[] { 0x06, 0x06 } },
        };

        /// <summary>
        /// Returns the array stored in the table itself, not a copy, so a caller that writes into
        /// the result alters the table for every later lookup.
        /// </summary>
        public static byte[] GetKeyMatrixRaw(IBareButtonAction bk)
        {
            // The scan is linear, so each call may walk the whole table before giving up.
            foreach (var km in KeyMatrixMap)
            {
                // Only a KBBaseAction, or a subtype, can match, and only against keys that are
                // also KBBaseAction. Any other action type, and null, falls through every
                // iteration and ends with null.
                if (bk is KBBaseAction baseAction)
                {
                    if (km.Key is KBBaseAction keyAction)
                    {
                        // Matching uses KBBaseAction.Equals instead of the dictionary's own key
                        // lookup, so entries are tried in enumeration order and the first equal
                        // key wins.
                        if (baseAction.Equals(keyAction))
                        {
                            return km.Value;
                        }
                    }
                }
            }

            // Reached when nothing matched, including when the map is empty, so callers must
            // handle a null result.
            return null;
        }

        /// <summary>
        /// Compares each stored value with raw element by element, so length and byte order both
        /// have to agree. {0x02, 0x06} finds PlayPause, while {0x06, 0x02} or a one-byte array
        /// matches nothing and yields null.
        /// </summary>
        public static IBareButtonAction GetKeyMatrixAction(byte[] raw)
        {
            foreach (var km in KeyMatrixMap)
            {
                // SequenceEqual throws ArgumentNullException when raw is null, so a null argument
                // fails here instead of returning null, unless the map is empty and the loop never
                // runs.
                if (km.Value.SequenceEqual(raw))
                {
                    // The key instance held in the table is returned. For media keys this is the
                    // same object as the static field, e.g. the PlayPause instance itself.
                    return km.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps mouse buttons to single macro bytes: Left 0xF0, Right 0xF1 and Middle 0xF2, then
        /// XButton2 0xF4 and XButton1 0xF5 in reversed order, and the scroll entries 0xF6 and 0xF7.
        /// No button is given 0xF3. ScrollUp and ScrollDown from MouseButtonAction are used as
        /// MouseButton keys, so they must differ from the standard button values, or the
        /// initializer throws on a duplicate key. Like KeyMatrixMap, this field is not readonly and
        /// can be replaced at runtime.
        /// </summary>
        public static IDictionary<MouseButton, byte> MacroMouseButtonMap = new Dictionary<MouseButton, byte>
        {
            { MouseButton.Left, 0xF0 },
            { MouseButton.Right, 0xF1 },
            { MouseButton.Middle, 0xF2 },
            { MouseButton.XButton1, 0xF5 },
            { MouseButton.XButton2, 0xF4 },
            { MouseButtonAction.ScrollUp, 0xF6 },
            { MouseButtonAction.ScrollDown, 0xF7 },
        };
    }
}
