/*
 * Translates between button actions and two-byte raw codes through one shared table, and keeps a
 * separate table of one-byte codes for mouse buttons and scroll steps. KeyMatrixMap pairs each
 * action with its code. GetKeyMatrixRaw walks that table forward from an action, and
 * GetKeyMatrixAction walks it backward from a code. Both lookups scan the dictionary entry by
 * entry instead of using its hashing, so they match by KBBaseAction.Equals or by byte content. The
 * eight named media and lighting actions are created first and then reused as table keys, so
 * callers can pass those same instances to the lookups.
 */
using Legion.Pelvevo;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyAction.Mouse;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Galbetor.Module.K500.Protocol.Layout.Mutation
{
    /// <summary>
    /// All members are static, so every caller shares the same tables and action instances.
    /// </summary>
    public class KeyboardActionTable
    {
        /// <summary>
        /// Static field initializers run in the order written, so these eight actions must stay
        /// above KeyMatrixMap. If they were moved below it, they would still be null when its
        /// initializer uses them as keys, and Add would throw on a null key. Each one is built with
        /// the same two bytes it is mapped to in KeyMatrixMap, so changing a code means changing
        /// both places.
        /// </summary>
        public static readonly IBareButtonAction GameMode = new KBBaseAction(new byte[] { 0x01, 0x0C }, "Game Mode");
        /// <summary>
        /// Six of the eight actions, from PlayPause through VolMute, take their label from
        /// FindString on a key string, used as written. GameMode and Backlight carry fixed text.
        /// </summary>
        public static readonly IBareButtonAction PlayPause = new KBBaseAction(new byte[] { 0x02, 0x06 }, @"Legion.Keyboard.PlayPause".FindString());
        public static readonly IBareButtonAction Backlight = new KBBaseAction(new byte[] { 0x03, 0x0C }, "Backlight");
        public static readonly IBareButtonAction PrevTrack = new KBBaseAction(new byte[] { 0x04, 0x06 }, @"Legion.Keyboard.PreviouseTrack".FindString());
        public static readonly IBareButtonAction NextTrack = new KBBaseAction(new byte[] { 0x03, 0x06 }, @"Legion.Keyboard.NextTrack".FindString());
        public static readonly IBareButtonAction VolUp = new KBBaseAction(new byte[] { 0x07, 0x06 }, @"Legion.Keyboard.VolumeUp".FindString());
        public static readonly IBareButtonAction VolDown = new KBBaseAction(new byte[] { 0x08, 0x06 }, @"Legion.Keyboard.VolumeDown".FindString());
        public static readonly IBareButtonAction VolMute = new KBBaseAction(new byte[] { 0x06, 0x06 }, @"Legion.Keyboard.Mute".FindString());

        /// <summary>
        /// Ordinary keys are KBAction instances built from one code byte and true, each mapped to
        /// two bytes and grouped here by the second byte. Most echo the code with 0x00, so 0x3A
        /// maps to {0x3A, 0x00}. The sixteen entries with 0x02 are numbered 0x1C to 0x2B: codes
        /// 0x1E to 0x27 drop by two, then 0x4D, 0x50, 0x4F, 0x52, 0x51 and 0xE3 take 0x26 to 0x2B
        /// in that order. Entries with 0x08 cover 0xE0 to 0xE7 except 0xE3, and their first byte is
        /// 1 shifted left by the code minus 0xE0, so 0xE6 gives 0x40.
        /// </summary>
        public static IDictionary<IBareButtonAction, byte[]> KeyMatrixMap = new Dictionary<IBareButtonAction, byte[]>()
        {
            { new KBAction(new byte[]{ 0x29 },true), new byte[]{ 0x29, 0x00 } },
            { new KBAction(new byte[]{ 0x3A },true), new byte[]{ 0x3A, 0x00 } },
            { new KBAction(new byte[]{ 0x3B },true), new byte[]{ 0x3B, 0x00 } },
            { new KBAction(new byte[]{ 0x3C },true), new byte[]{ 0x3C, 0x00 } },
            { new KBAction(new byte[]{ 0x3D },true), new byte[]{ 0x3D, 0x00 } },
            { new KBAction(new byte[]{ 0x3E },true), new byte[]{ 0x3E, 0x00 } },
            { new KBAction(new byte[]{ 0x3F },true), new byte[]{ 0x3F, 0x00 } },
            { new KBAction(new byte[]{ 0x40 },true), new byte[]{ 0x40, 0x00 } },
            { new KBAction(new byte[]{ 0x41 },true), new byte[]{ 0x41, 0x00 } },
            { new KBAction(new byte[]{ 0x42 },true), new byte[]{ 0x42, 0x00 } },
            { new KBAction(new byte[]{ 0x43 },true), new byte[]{ 0x43, 0x00 } },
            { new KBAction(new byte[]{ 0x44 },true), new byte[]{ 0x44, 0x00 } },
            { new KBAction(new byte[]{ 0x45 },true), new byte[]{ 0x45, 0x00 } },
            { new KBAction(new byte[]{ 0x46 },true), new byte[]{ 0x46, 0x00 } },
            { new KBAction(new byte[]{ 0x47 },true), new byte[]{ 0x47, 0x00 } },
            { new KBAction(new byte[]{ 0x48 },true), new byte[]{ 0x48, 0x00 } },
            { new KBAction(new byte[]{ 0x35 },true), new byte[]{ 0x35, 0x00 } },
            { new KBAction(new byte[]{ 0x1E },true), new byte[]{ 0x1C, 0x02 } },
            { new KBAction(new byte[]{ 0x1F },true), new byte[]{ 0x1D, 0x02 } },
            { new KBAction(new byte[]{ 0x20 },true), new byte[]{ 0x1E, 0x02 } },
            { new KBAction(new byte[]{ 0x21 },true), new byte[]{ 0x1F, 0x02 } },
            { new KBAction(new byte[]{ 0x22 },true), new byte[]{ 0x20, 0x02 } },
            { new KBAction(new byte[]{ 0x23 },true), new byte[]{ 0x21, 0x02 } },
            { new KBAction(new byte[]{ 0x24 },true), new byte[]{ 0x22, 0x02 } },
            { new KBAction(new byte[]{ 0x25 },true), new byte[]{ 0x23, 0x02 } },
            { new KBAction(new byte[]{ 0x26 },true), new byte[]{ 0x24, 0x02 } },
            { new KBAction(new byte[]{ 0x27 },true), new byte[]{ 0x25, 0x02 } },
            { new KBAction(new byte[]{ 0x2D },true), new byte[]{ 0x2D, 0x00 } },
            { new KBAction(new byte[]{ 0x2E },true), new byte[]{ 0x2E, 0x00 } },
            { new KBAction(new byte[]{ 0x2A },true), new byte[]{ 0x2A, 0x00 } },
            { new KBAction(new byte[]{ 0x49 },true), new byte[]{ 0x49, 0x00 } },
            { new KBAction(new byte[]{ 0x4A },true), new byte[]{ 0x4A, 0x00 } },
            { new KBAction(new byte[]{ 0x4B },true), new byte[]{ 0x4B, 0x00 } },
            { new KBAction(new byte[]{ 0x53 },true), new byte[]{ 0x53, 0x00 } },
            { new KBAction(new byte[]{ 0x54 },true), new byte[]{ 0x54, 0x00 } },
            { new KBAction(new byte[]{ 0x55 },true), new byte[]{ 0x55, 0x00 } },
            { new KBAction(new byte[]{ 0x56 },true), new byte[]{ 0x56, 0x00 } },
            { new KBAction(new byte[]{ 0x2B },true), new byte[]{ 0x2B, 0x00 } },
            { new KBAction(new byte[]{ 0x14 },true), new byte[]{ 0x14, 0x00 } },
            { new KBAction(new byte[]{ 0x1A },true), new byte[]{ 0x1A, 0x00 } },
            { new KBAction(new byte[]{ 0x08 },true), new byte[]{ 0x08, 0x00 } },
            { new KBAction(new byte[]{ 0x15 },true), new byte[]{ 0x15, 0x00 } },
            { new KBAction(new byte[]{ 0x17 },true), new byte[]{ 0x17, 0x00 } },
            { new KBAction(new byte[]{ 0x1C },true), new byte[]{ 0x1C, 0x00 } },
            { new KBAction(new byte[]{ 0x18 },true), new byte[]{ 0x18, 0x00 } },
            { new KBAction(new byte[]{ 0x0C },true), new byte[]{ 0x0C, 0x00 } },
            { new KBAction(new byte[]{ 0x12 },true), new byte[]{ 0x12, 0x00 } },
            { new KBAction(new byte[]{ 0x13 },true), new byte[]{ 0x13, 0x00 } },
            { new KBAction(new byte[]{ 0x2F },true), new byte[]{ 0x2F, 0x00 } },
            { new KBAction(new byte[]{ 0x30 },true), new byte[]{ 0x30, 0x00 } },
            { new KBAction(new byte[]{ 0x31 },true), new byte[]{ 0x31, 0x00 } },
            { new KBAction(new byte[]{ 0x4C },true), new byte[]{ 0x4C, 0x00 } },
            { new KBAction(new byte[]{ 0x4D },true), new byte[]{ 0x26, 0x02 } },
            { new KBAction(new byte[]{ 0x4E },true), new byte[]{ 0x4E, 0x00 } },
            { new KBAction(new byte[]{ 0x5F },true), new byte[]{ 0x5F, 0x00 } },
            { new KBAction(new byte[]{ 0x60 },true), new byte[]{ 0x60, 0x00 } },
            { new KBAction(new byte[]{ 0x61 },true), new byte[]{ 0x61, 0x00 } },
            { new KBAction(new byte[]{ 0x57 },true), new byte[]{ 0x57, 0x00 } },
            { new KBAction(new byte[]{ 0x39 },true), new byte[]{ 0x39, 0x00 } },
            { new KBAction(new byte[]{ 0x04 },true), new byte[]{ 0x04, 0x00 } },
            { new KBAction(new byte[]{ 0x16 },true), new byte[]{ 0x16, 0x00 } },
            { new KBAction(new byte[]{ 0x07 },true), new byte[]{ 0x07, 0x00 } },
            { new KBAction(new byte[]{ 0x09 },true), new byte[]{ 0x09, 0x00 } },
            { new KBAction(new byte[]{ 0x0A },true), new byte[]{ 0x0A, 0x00 } },
            { new KBAction(new byte[]{ 0x0B },true), new byte[]{ 0x0B, 0x00 } },
            { new KBAction(new byte[]{ 0x0D },true), new byte[]{ 0x0D, 0x00 } },
            { new KBAction(new byte[]{ 0x0E },true), new byte[]{ 0x0E, 0x00 } },
            { new KBAction(new byte[]{ 0x0F },true), new byte[]{ 0x0F, 0x00 } },
            { new KBAction(new byte[]{ 0x33 },true), new byte[]{ 0x33, 0x00 } },
            { new KBAction(new byte[]{ 0x34 },true), new byte[]{ 0x34, 0x00 } },
            { new KBAction(new byte[]{ 0x28 },true), new byte[]{ 0x28, 0x00 } },
            { new KBAction(new byte[]{ 0x5C },true), new byte[]{ 0x5C, 0x00 } },
            { new KBAction(new byte[]{ 0x5D },true), new byte[]{ 0x5D, 0x00 } },
            { new KBAction(new byte[]{ 0x5E },true), new byte[]{ 0x5E, 0x00 } },
            { new KBAction(new byte[]{ 0xE1 },true), new byte[]{ 0x02, 0x08 } },/*shifts*/
            { new KBAction(new byte[]{ 0x1D },true), new byte[]{ 0x1D, 0x00 } },
            { new KBAction(new byte[]{ 0x1B },true), new byte[]{ 0x1B, 0x00 } },
            { new KBAction(new byte[]{ 0x06 },true), new byte[]{ 0x06, 0x00 } },
            { new KBAction(new byte[]{ 0x19 },true), new byte[]{ 0x19, 0x00 } },
            { new KBAction(new byte[]{ 0x05 },true), new byte[]{ 0x05, 0x00 } },
            { new KBAction(new byte[]{ 0x11 },true), new byte[]{ 0x11, 0x00 } },
            { new KBAction(new byte[]{ 0x10 },true), new byte[]{ 0x10, 0x00 } },
            { new KBAction(new byte[]{ 0x36 },true), new byte[]{ 0x36, 0x00 } },
            { new KBAction(new byte[]{ 0x37 },true), new byte[]{ 0x37, 0x00 } },
            { new KBAction(new byte[]{ 0x38 },true), new byte[]{ 0x38, 0x00 } },
            { new KBAction(new byte[]{ 0xE5 },true), new byte[]{ 0x20, 0x08 } },
            { new KBAction(new byte[]{ 0x52 },true), new byte[]{ 0x29, 0x02 } },
            { new KBAction(new byte[]{ 0x59 },true), new byte[]{ 0x59, 0x00 } },
            { new KBAction(new byte[]{ 0x5A },true), new byte[]{ 0x5A, 0x00 } },
            { new KBAction(new byte[]{ 0x5B },true), new byte[]{ 0x5B, 0x00 } },
            { new KBAction(new byte[]{ 0x58 },true), new byte[]{ 0x58, 0x00 } },
            { new KBAction(new byte[]{ 0xE0 },true), new byte[]{ 0x01, 0x08 } },
            { new KBAction(new byte[]{ 0xE3 },true), new byte[]{ 0x2B, 0x02 } },
            { new KBAction(new byte[]{ 0xE2 },true), new byte[]{ 0x04, 0x08 } },
            { new KBAction(new byte[]{ 0x2C },true), new byte[]{ 0x2C, 0x00 } },
            { new KBAction(new byte[]{ 0xE6 },true), new byte[]{ 0x40, 0x08 } },
            { new KBAction(new byte[]{ 0xE7 },true), new byte[]{ 0x80, 0x08 } },
            { new KBAction(new byte[]{ 0x65 },true), new byte[]{ 0x65, 0x00 } },
            { new KBAction(new byte[]{ 0xE4 },true), new byte[]{ 0x10, 0x08 } },
            { new KBAction(new byte[]{ 0x50 },true), new byte[]{ 0x27, 0x02 } },
            { new KBAction(new byte[]{ 0x51 },true), new byte[]{ 0x2A, 0x02 } },
            { new KBAction(new byte[]{ 0x4F },true), new byte[]{ 0x28, 0x02 } },
            { new KBAction(new byte[]{ 0x62 },true), new byte[]{ 0x62, 0x00 } },
            { new KBAction(new byte[]{ 0x63 },true), new byte[]{ 0x63, 0x00 } },
            { new KBAction(new byte[]{ 0x64 },true), new byte[]{ 0x64, 0x00 } },
            { new KBAction(new byte[]{ 0x91 },true), new byte[]{ 0x91, 0x00 } },
            { new KBAction(new byte[]{ 0x90 },true), new byte[]{ 0x90, 0x00 } },
            { new KBAction(new byte[]{ 0x85 },true), new byte[]{ 0x85, 0x00 } },
            { new KBAction(new byte[]{ 0x87 },true), new byte[]{ 0x87, 0x00 } },
            { new KBAction(new byte[]{ 0x88 },true), new byte[]{ 0x88, 0x00 } },
            { new KBAction(new byte[]{ 0x89 },true), new byte[]{ 0x89, 0x00 } },
            { new KBAction(new byte[]{ 0x8A },true), new byte[]{ 0x8A, 0x00 } },
            { new KBAction(new byte[]{ 0x8B },true), new byte[]{ 0x8B, 0x00 } },
            { new KBAction(new byte[]{ 0x32 },true), new byte[]{ 0x32, 0x00 } },
            { GameMode, new byte[] { 0x01,0x0C } },
            { PlayPause, new byte[] { 0x02,0x06 } },
            { Backlight, new byte[] { 0x03,0x0C } },
            { PrevTrack, new byte[] { 0x04,0x06 } },
            { NextTrack, new byte[] { 0x03,0x06 } },
            { VolUp, new byte[] { 0x07,0x06 } },
            { VolDown, new byte[] { 0x08,0x06 } },
            { VolMute, new byte[] { 0x06,0x06 } }
        };

        /// <summary>
        /// Maps mouse buttons and the two scroll values to one byte each in the range 0xF0 to 0xF7.
        /// 0xF3 is not used, and XButton1 takes 0xF5 while XButton2 takes 0xF4, so the bytes do not
        /// follow the button order. The initializer calls Add, so a key equal to one already
        /// present makes static initialization of the type throw. Neither lookup method below reads
        /// this table.
        /// </summary>
        public static IDictionary<MouseButton, byte> MacroMouseButtonMap = new Dictionary<MouseButton, byte>()
        {
            { MouseButton.Left, 0xf0 },
            { MouseButton.Right, 0xf1 },
            { MouseButton.Middle, 0xf2 },
            { MouseButton.XButton1, 0xf5 },
            { MouseButton.XButton2, 0xf4 },
            { MouseButtonAction.ScrollUp, 0xf6 },
            { MouseButtonAction.ScrollDown, 0xf7 }
        };

        /// <summary>
        /// Forward lookup from an action to its raw code. A match is possible only when the
        /// argument and a table key are both KBBaseAction, and the comparison is
        /// KBBaseAction.Equals, so the result follows that type's equality rather than the
        /// dictionary's hashing. The first matching entry in enumeration order wins. When nothing
        /// matches, including when bk is null or not a KBBaseAction, the result is null, and
        /// callers must check for that.
        /// </summary>
        public static byte[] GetKeyMatrixRaw(IBareButtonAction bk)
        {
            foreach(var kp in KeyMatrixMap)
            {
                // Both type tests must pass before Equals runs, so a key of any other
                // IBareButtonAction type is skipped.
                if(bk is KBBaseAction ekc && kp.Key is KBBaseAction key && ekc.Equals(key))
                {
                    // Returns the array held in the table, not a copy, so writing into it changes
                    // the mapping for every later lookup.
                    return kp.Value;
                }
            }
            // Also reached at once when the table is empty.
            return null;
        }

        /// <summary>
        /// Reverse lookup from a raw code to its action. SequenceEqual compares contents, so the
        /// length and every byte must match. {0x03, 0x06} returns NextTrack, while {0x03} or {0x03,
        /// 0x06, 0x00} finds nothing and yields null.
        /// </summary>
        public static IBareButtonAction GetKeyMatrixAction(byte[] raw)
        {
            foreach (var kp in KeyMatrixMap)
            {
                // SequenceEqual throws ArgumentNullException when raw is null and the table has
                // entries. With an empty table the loop never runs and null is returned.
                if (kp.Value.SequenceEqual(raw))
                {
                    // Returns the stored key instance, so for the eight named actions the caller
                    // gets the same object as the static field; {0x07, 0x06} returns VolUp itself.
                    // If two entries ever share bytes, the one enumerated first is returned.
                    return kp.Key;
                }
            }
            return null;
        }
    }
}
