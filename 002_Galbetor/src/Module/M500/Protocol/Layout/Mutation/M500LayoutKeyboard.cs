/*
 * Maps mouse and media-key actions to button slots and byte codes for the M500 protocol. KeyMatrix
 * places each default mouse action at a KeyPosition, and GetDefaultPosition finds that position
 * for a given action. MouseActionTable turns actions into five-byte codes and back through
 * KeyMatrixMap. It also converts mouse buttons to small macro byte codes and back through
 * MacroMouseButtonMap. All tables are static fields filled when the type is initialized, so
 * lookups need no setup call.
 */
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyAction.Mouse;
using Galbetor.UI.KeyLayout;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Galbetor.Module.M500.Protocol.Layout.Mutation
{
    public class M500LayoutKeyboard
    {
        /// <summary>
        /// Default layout of ten entries, each a KeyPosition holding two integers and the mouse
        /// action placed there; the scroll and profile actions use -1 as their first integer.
        /// </summary>
        public static ISet<KeyPosition> KeyMatrix = new HashSet<KeyPosition>
        {
            new KeyPosition(0, 0,new MouseButtonAction(MouseButton.Left)),
            new KeyPosition(1, 1,new MouseButtonAction(MouseButton.Right)),
            new KeyPosition(2, 2,new MouseButtonAction(MouseButton.Middle)),
            new KeyPosition(3, 7,new MouseButtonAction(MouseButtonAction.DPIUp)),
            new KeyPosition(4, 8,new MouseButtonAction(MouseButtonAction.DPIDown)),
            new KeyPosition(5, 5,new MouseButtonAction(MouseButton.XButton2)),
            new KeyPosition(6, 6,new MouseButtonAction(MouseButton.XButton1)),
            new KeyPosition(-1, 3,new MouseButtonAction(MouseButtonAction.ScrollUp)),
            new KeyPosition(-1, 4,new MouseButtonAction(MouseButtonAction.ScrollDown)),
            new KeyPosition(-1, 9, new MouseButtonAction(MouseButtonAction.ProfileButton)),
        };
        /// <summary>
        /// Returns the KeyMatrix entry whose action equals bare_action. It returns null when
        /// bare_action is not a MouseButtonAction or no entry matches, so media actions such as
        /// PlayPause get null.
        /// </summary>
        public static KeyPosition GetDefaultPosition(IBareButtonAction bare_action)
        {
            if (bare_action is MouseButtonAction && KeyMatrix.FirstOrDefault(o => o.KeyAction is MouseButtonAction p && p.Equals(bare_action)) is KeyPosition position)
            {
                return position;
            }
            return null;
        }
    }
    public class MouseActionTable
    {
        /// <summary>
        /// Media-key actions, each built from a two-byte code and a label looked up by resource
        /// key; these same instances are used as keys in KeyMatrixMap.
        /// </summary>
        public static readonly IBareButtonAction PlayPause = new KBBaseAction(new byte[] { 0x02, 0x06 }, Legion.Pelvevo.Internationalization.FindString("Legion.Keyboard.PlayPause"));
        public static readonly IBareButtonAction PrevTrack = new KBBaseAction(new byte[] { 0x04, 0x06 }, Legion.Pelvevo.Internationalization.FindString("Legion.Keyboard.PreviouseTrack"));
        public static readonly IBareButtonAction NextTrack = new KBBaseAction(new byte[] { 0x03, 0x06 }, Legion.Pelvevo.Internationalization.FindString("Legion.Keyboard.NextTrack"));
        public static readonly IBareButtonAction VolUp = new KBBaseAction(new byte[] { 0x07, 0x06 }, Legion.Pelvevo.Internationalization.FindString("Legion.Keyboard.VolumeUp"));
        public static readonly IBareButtonAction VolDown = new KBBaseAction(new byte[] { 0x08, 0x06 }, Legion.Pelvevo.Internationalization.FindString("Legion.Keyboard.VolumeDown"));
        public static readonly IBareButtonAction VolMute = new KBBaseAction(new byte[] { 0x06, 0x06 }, Legion.Pelvevo.Internationalization.FindString("Legion.Keyboard.Mute"));

        /// <summary>
        /// Action-to-code table where each value is five bytes with only the first one nonzero;
        /// GetKeyMatrixAction reverses it by comparing that first byte.
        /// </summary>
        public static IDictionary<IBareButtonAction, byte[]> KeyMatrixMap = new Dictionary<IBareButtonAction, byte[]>
        {
            {new MouseButtonAction(MouseButton.Left), new byte[]{ 176, 00,00,00,00 } },
            {new MouseButtonAction(MouseButton.Right), new byte[]{ 177, 00,00,00,00 } },
            {new MouseButtonAction(MouseButton.Middle), new byte[]{ 178, 00,00,00,00 } },
            {new MouseButtonAction(MouseButton.XButton2), new byte[]{ 179, 00,00,00,00 } },
            {new MouseButtonAction(MouseButton.XButton1), new byte[]{ 180, 00,00,00,00 } },
            {new MouseButtonAction(MouseButtonAction.DPIDown), new byte[]{ 197, 00,00,00,00 } },
            {new MouseButtonAction(MouseButtonAction.DPIUp), new byte[]{ 196, 00,00,00,00 } },
            {new MouseButtonAction(MouseButtonAction.ScrollUp), new byte[]{ 181, 00,00,00,00 } },
            {new MouseButtonAction(MouseButtonAction.ScrollDown), new byte[]{ 182, 00,00,00,00 } },
            {new MouseButtonAction(MouseButtonAction.ProfileButton), new byte[]{ 202, 00,00,00,00 } },
            {PlayPause, new byte[]{ 147, 00,00,00,00 } },
            {PrevTrack, new byte[]{ 149, 00,00,00,00 } },
            {NextTrack, new byte[]{ 150, 00,00,00,00 } },
            {VolUp, new byte[]{ 144, 00,00,00,00 } },
            {VolDown, new byte[]{ 145, 00,00,00,00 } },
            {VolMute, new byte[]{ 146, 00,00,00,00 } },
        };

        /// <summary>
        /// Macro codes 1 to 5 for the five mouse buttons, read in both directions by the
        /// ConvertMacroMouseButton overloads.
        /// </summary>
        public static IDictionary<MouseButton, byte> MacroMouseButtonMap = new Dictionary<MouseButton, byte>()
        {
          { MouseButton.Left, 1 },
          { MouseButton.Right, 2 },
          { MouseButton.Middle, 3 },
          { MouseButton.XButton1, 4 },
          { MouseButton.XButton2, 5 },
        };
        /// <summary>
        /// Scans the map instead of indexing it, and compares only like types: MouseButtonAction
        /// with MouseButtonAction, or KBBaseAction with KBBaseAction. It returns the array stored
        /// in the table itself, not a copy, or null for any other action.
        /// </summary>
        public static byte[] GetKeyMatrixRaw(IBareButtonAction bk)
        {
            foreach (var pair in KeyMatrixMap)
            {
                if (bk is MouseButtonAction bkm && pair.Key is MouseButtonAction m && bkm.Equals(m))
                {
                    return pair.Value;
                }
                else if (bk is KBBaseAction ck && pair.Key is KBBaseAction k && ck.Equals(k))
                {
                    return pair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Entries whose first byte is 0xF2 must match raw in full; any other entry matches when
        /// raw[0] equals its first byte, so raw {178, 9, 9} gives the middle button. An empty raw
        /// throws on raw[0], and no match returns null.
        /// </summary>
        public static IBareButtonAction GetKeyMatrixAction(byte[] raw)
        {
            foreach (var pair in KeyMatrixMap)
            {
                if (pair.Value[0] == 0xF2)
                {
                    if (pair.Value.SequenceEqual(raw))
                        return pair.Key;
                }
                else if (pair.Value[0] == raw[0])
                    return pair.Key;
            }
            return null;
        }

        /// <summary>
        /// Reverse lookup by value: an unknown byte yields the default pair, whose Key is
        /// MouseButton.Left, so 0 converts to Left.
        /// </summary>
        public static MouseButton ConvertMacroMouseButton(byte d)
        {
            return MacroMouseButtonMap.Where(o => o.Value == d).FirstOrDefault().Key;
        }

        /// <summary>
        /// Indexes the map directly, so a button missing from MacroMouseButtonMap throws
        /// KeyNotFoundException.
        /// </summary>
        public static byte ConvertMacroMouseButton(MouseButton d)
        {
            return MacroMouseButtonMap[d];
        }
    }
}
