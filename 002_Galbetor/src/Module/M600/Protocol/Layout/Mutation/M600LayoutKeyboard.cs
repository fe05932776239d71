/*
 * Holds a fixed table of eleven mouse controls, each pairing two layout numbers with its default
 * MouseButtonAction. It also finds a control's entry from its default action. Profile uses this
 * table to link the device's numbered key-matrix slots to actions and back.
 */
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyAction.Mouse;
using Galbetor.UI.KeyLayout;
using Galbetor.Scancode.Table;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Legion.Pelvevo;

namespace Galbetor.Module.M600.Protocol.Layout.Mutation
{
    public class M600LayoutKeyboard
    {
        /// <summary>
        /// Lookups return the first match, whether by DeviceOffset (Profile asks for slots 0 to 10)
        /// or by KeyAction. A repeated offset or action would therefore hide the later entry.
        /// </summary>
        public static ISet<KeyPosition> KeyMatrix = new HashSet<KeyPosition>()
        {
            new KeyPosition(0, 0, new MouseButtonAction(MouseButton.Left)),
            new KeyPosition(1, 1, new MouseButtonAction(MouseButton.Right)),
            new KeyPosition(2, 2, new MouseButtonAction(MouseButton.Middle)),
            new KeyPosition(-1, 3, new MouseButtonAction(MouseButtonAction.ScrollUp)),
            new KeyPosition(-1, 4, new MouseButtonAction(MouseButtonAction.ScrollDown)),
            new KeyPosition(4, 5, new MouseButtonAction(MouseButton.XButton2)),
            new KeyPosition(5, 6, new MouseButtonAction(MouseButton.XButton1)),
            new KeyPosition(6, 7, new MouseButtonAction(MouseButtonAction.Disable1)),
            new KeyPosition(7, 8, new MouseButtonAction(MouseButtonAction.Disable2)),
            new KeyPosition(3, 9, new MouseButtonAction(MouseButtonAction.DPISwitch)),
            new KeyPosition(-1, 10, new MouseButtonAction(MouseButtonAction.Stealth))
        };

        /// <summary>
        /// Returns the entry whose action equals the given mouse action. Any other kind of action,
        /// or a mouse action not in the table, gives null. For example, a keyboard action returns
        /// null.
        /// </summary>
        public static KeyPosition GetDefaultPosition(IBareButtonAction bare_action)
        {
            if (bare_action is MouseButtonAction m)
            {
                // mouse action
                var kp = KeyMatrix.FirstOrDefault(o => o.KeyAction is MouseButtonAction d && d.Equals(m));
                if (kp != null)
                    return kp;

            }
            return null;
        }
    }
}
