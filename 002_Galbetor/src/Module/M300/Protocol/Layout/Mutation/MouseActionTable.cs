/*
 * Translates M300 mouse-button and media-key actions to and from their 5-byte key-matrix codes,
 * and mouse buttons to and from one-byte macro codes. Lookups from an action scan KeyMatrixMap and
 * compare entries of the same concrete type with that type's Equals, rather than using the
 * dictionary's hashing. Lookups from raw bytes match mostly on the first byte alone. The media
 * actions are shared static instances used as map keys, so callers can pass these same objects in.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyAction.Mouse;
using Legion.Pelvevo;

namespace Galbetor.Module.M300.Protocol.Layout.Mutation
{
    /// <summary>
    /// Holds static lookup tables only; the public maps are writable fields shared by every caller.
    /// </summary>
    public class MouseActionTable
    {
        /// <summary>
        /// Each media action carries its own two-byte data and a localized label; the key-matrix
        /// code it is sent as is assigned separately in KeyMatrixMap.
        /// </summary>
        public static readonly IBareButtonAction PlayPause = new KBBaseAction(new byte[] { 2, 6 },
            Internationalization.FindString("Legion.Keyboard.PlayPause"));

        public static readonly IBareButtonAction PrevTrack = new KBBaseAction(new byte[] { 4, 6 },
            Internationalization.FindString("Legion.Keyboard.PreviouseTrack"));

        public static readonly IBareButtonAction NextTrack = new KBBaseAction(new byte[] { 3, 6 },
            Internationalization.FindString("Legion.Keyboard.NextTrack"));

        public static readonly IBareButtonAction VolUp = new KBBaseAction(new byte[] { 7, 6 },
            Internationalization.FindString("Legion.Keyboard.VolumeUp"));

        public static readonly IBareButtonAction VolDown = new KBBaseAction(new byte[] { 8, 6 },
            Internationalization.FindString("Legion.Keyboard.VolumeDown"));

        public static readonly IBareButtonAction VolMute = new KBBaseAction(new byte[] { 6, 6 },
            Internationalization.FindString("Legion.Keyboard.Mute"));

        public static readonly IBareButtonAction Disable1 = new KBBaseAction(new byte[2],
            Internationalization.FindString("Legion.Action.Disable"));

        public static readonly IBareButtonAction Disable2 = new KBBaseAction(new byte[2],
            Internationalization.FindString("Legion.Action.Disable"));

        /// <summary>
        ///     M300的Mouse键位映射表需要和Macro键位表拆开，因为键位kind一样，但是data值不一样
        /// </summary>
        public static IDictionary<IBareButtonAction, byte[]> KeyMatrixMap = new Dictionary<IBareButtonAction, byte[]>
        {
            { new MouseButtonAction(MouseButton.Left), new byte[] { 0xb0, 0x00, 0x00, 0x00, 0x00 } },
            { new MouseButtonAction(MouseButton.Right), new byte[] { 0xb1, 0x00, 0x00, 0x00, 0x00 } },
            { new MouseButtonAction(MouseButton.Middle), new byte[] { 0xb2, 0x00, 0x00, 0x00, 0x00 } },
            { new MouseButtonAction(MouseButton.XButton2), new byte[] { 0xb3, 0x00, 0x00, 0x00, 0x00 } },
            { new MouseButtonAction(MouseButton.XButton1), new byte[] { 0xb4, 0x00, 0x00, 0x00, 0x00 } },
            { new MouseButtonAction(MouseButtonAction.ScrollUp), new byte[] { 0xb5, 0x00, 0x00, 0x00, 0x00 } },
            { new MouseButtonAction(MouseButtonAction.ScrollDown), new byte[] { 0xb6, 0x00, 0x00, 0x00, 0x00 } },
            {
                new MouseButtonAction(MouseButtonAction.DPISwitch),
                new byte[] { 0xc1, 0x00, 0x00, 0x00, 0x00 }
            },
            { new MouseButtonAction(MouseButtonAction.Disable1), new byte[5] },
            { new MouseButtonAction(MouseButtonAction.Disable2), new byte[] { 0x1, 0x00, 0x00, 0x00, 0x00 } },
            { PlayPause, new byte[] { 0x93, 0x00, 0x00, 0x00, 0x00 } },
            { PrevTrack, new byte[] { 0x95, 0x00, 0x00, 0x00, 0x00 } },
            { NextTrack, new byte[] { 0x96, 0x00, 0x00, 0x00, 0x00 } },
            { VolUp, new byte[] { 0x90, 0x00, 0x00, 0x00, 0x00 } },
            { VolDown, new byte[] { 0x91, 0x00, 0x00, 0x00, 0x00 } },
            { VolMute, new byte[] { 0x92, 0x00, 0x00, 0x00, 0x00 } }
        };

        /// <summary>
        /// Macro codes for mouse buttons differ from the matrix codes for the same buttons: Left is
        /// 0x01 here but 0xb0 in KeyMatrixMap.
        /// </summary>
        public static IDictionary<MouseButton, byte> MacroMouseButtonMap = new Dictionary<MouseButton, byte>
        {
            { MouseButton.Left, 0x01 }, { MouseButton.Right, 0x02 }, { MouseButton.Middle, 0x03 },
            { MouseButton.XButton1, 0x04 }, { MouseButton.XButton2, 0x05 }
        };

        /// <summary>
        /// Walks every entry linearly, so the match does not depend on GetHashCode. Any other
        /// action type, or a null bk, falls through the loop and yields null.
        /// </summary>
        public static byte[] GetKeyMatrixRaw(IBareButtonAction bk)
        {
            foreach (var keyAction in KeyMatrixMap)
            {
                // Only entries of the same concrete type as bk are compared, so a mouse action
                // never matches a media entry.
                if (bk is MouseButtonAction mouseAction)
                {
                    if (keyAction.Key is MouseButtonAction a && mouseAction.Equals(a))
                    {
                        return keyAction.Value;
                    }
                }

                if (bk is KBBaseAction kbAction)
                {
                    if (keyAction.Key is KBBaseAction a && kbAction.Equals(a))
                    {
                        return keyAction.Value;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first entry, in dictionary enumeration order, whose code matches raw, or
        /// null if none does. A null raw throws once the first-byte branch is reached.
        /// </summary>
        public static IBareButtonAction GetKeyMatrixAction(byte[] raw)
        {
            foreach (var keyAction in KeyMatrixMap)
            {
                // 第一个字节为0xf2的键需要全字节比较，其余键用第一个字节区分
                if (keyAction.Value[0] == 0xf2)
                {
                    // SequenceEqual also requires raw to be the same length as the stored code.
                    if (keyAction.Value.SequenceEqual(raw))
                    {
                        return keyAction.Key;
                    }
                }
                else
                {
                    // The first byte alone decides the match, so raw must hold at least one byte.
                    // For example, {0xb1, 0x07, 0, 0, 0} still yields the Right button, a raw
                    // starting with 0x00 yields the Disable1 entry, and one starting with 0x50
                    // gives null.
                    if (keyAction.Value[0] == raw[0])
                    {
                        return keyAction.Key;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// For an unknown code, FirstOrDefault yields a default KeyValuePair whose Key is
        /// MouseButton's zero value, Left. So 0x09 and 0x01 both return Left.
        /// </summary>
        public static MouseButton ConvertMacroMouseButton(byte d)
        {
            return MacroMouseButtonMap.Where(o =>
            {
                var a = o;
                return a.Value == d;
            }).FirstOrDefault().Key;
        }

        public static byte ConvertMacroMouseButton(MouseButton d)
        {
            // The indexer throws KeyNotFoundException for a value without a macro code. For
            // example, XButton2 gives 0x05.
            return MacroMouseButtonMap[d];
        }
        
    }
}
