/*
 * Holds a fixed table of ten layout entries, each pairing two position numbers with a default
 * mouse action, and maps a default action back to its entry. The profile code uses this table in
 * two places. While parsing, it finds the entry for each key slot. While writing a new action or
 * macro, it finds the slot of a button.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using Galbetor.UI.KeyLayout;
using Galbetor.UI.KeyAction.Mouse;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyAction.Interface;

namespace Galbetor.Module.M300.Protocol.Layout.Mutation
{
    public class M300LayoutKeyboard
    {
        /// <summary>
        /// Each default action appears only once, so a default action identifies a single entry.
        /// The profile parser looks entries up by DeviceOffset for slots 0 to 9 and uses the match
        /// without checking for null.
        /// </summary>
        public static ISet<KeyPosition> KeyMatrix = new HashSet<KeyPosition>
        {
            new KeyPosition(0, 0, new MouseButtonAction(MouseButton.Left)),
            new KeyPosition(1, 1, new MouseButtonAction(MouseButton.Right)),
            new KeyPosition(2, 2, new MouseButtonAction(MouseButton.Middle)),
            new KeyPosition(-1, 3, new MouseButtonAction(MouseButtonAction.ScrollUp)),
            new KeyPosition(-1, 4, new MouseButtonAction(MouseButtonAction.ScrollDown)),
            new KeyPosition(4, 5, new MouseButtonAction(MouseButton.XButton2)),
            new KeyPosition(5, 6, new MouseButtonAction(MouseButton.XButton1)),
            new KeyPosition(7, 8, new MouseButtonAction(MouseButtonAction.Disable1)),
            new KeyPosition(6, 7, new MouseButtonAction(MouseButtonAction.Disable2)),
            new KeyPosition(3, 9, new MouseButtonAction(MouseButtonAction.DPISwitch))
        };

        /// <summary>
        /// Returns null when the action is not a MouseButtonAction or no entry's action equals it.
        /// Callers should therefore pass a default action that was taken from this table.
        /// </summary>
        public static KeyPosition GetDefaultPosition(IBareButtonAction bare_action)
        {
            if (bare_action is MouseButtonAction b)
            {
                var p = KeyMatrix.FirstOrDefault(o => o.KeyAction is MouseButtonAction a && a.Equals(b));
                if (p != null)
                {
                    return p;
                }
            }
            return null;
        }
    }
}
