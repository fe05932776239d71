using Galbetor.Scancode;
using Galbetor.UI.KeyAction.Interface;
using Legion.Pelvevo;
using System.Windows.Input;

namespace Galbetor.UI.KeyAction.Mouse
{
    /// <summary>
    /// A mouse action: a standard button or one of the extra values below, which lie past the
    /// standard MouseButton values (0..4) so they can share dictionaries with them.
    /// </summary>
    public class MouseButtonAction : IBareButtonAction
    {
        public const MouseButton ScrollUp = (MouseButton)5;
        public const MouseButton ScrollDown = (MouseButton)6;
        public const MouseButton DPISwitch = (MouseButton)7;
        public const MouseButton DPIUp = (MouseButton)8;
        public const MouseButton DPIDown = (MouseButton)9;
        public const MouseButton Disable1 = (MouseButton)10;
        public const MouseButton Disable2 = (MouseButton)11;
        public const MouseButton ProfileButton = (MouseButton)12;
        public const MouseButton Stealth = (MouseButton)13;

        private string name;

        /// <summary>
        /// Creates the action of a button.
        /// </summary>
        public MouseButtonAction(MouseButton button)
        {
            Scancode = button;
        }

        /// <summary>
        /// The button.
        /// </summary>
        public MouseButton Scancode { get; }

        /// <summary>
        /// The display name, read on first use unless it was set.
        /// </summary>
        public string Name
        {
            get => name ??= GetName(Scancode);
            set => name = value;
        }

        private static string GetName(MouseButton button)
        {
            switch (button)
            {
                case ScrollUp:
                    return Internationalization.FindString("Legion.Mouse.WheelUp");
                case ScrollDown:
                    return Internationalization.FindString("Legion.Mouse.WheelDown");
                case DPISwitch:
                    return Internationalization.FindString("Legion.Mouse.DPIText");
                case DPIUp:
                    return Internationalization.FindString("Legion.Mouse.DPIText") + " +";
                case DPIDown:
                    return Internationalization.FindString("Legion.Mouse.DPIText") + " -";
                case Disable1:
                case Disable2:
                    return Internationalization.FindString("Legion.Action.Disable");
                case ProfileButton:
                    return Internationalization.FindString("Legion.Profile");
                case Stealth:
                    return "Stealth";
                default:
                    return KeyNameUtil.GetButtonName(button);
            }
        }

        /// <summary>
        /// Equal when the other is a mouse action of the same button.
        /// </summary>
        public bool Equals(IBareButtonAction other)
        {
            return other is MouseButtonAction action && action.Scancode == Scancode;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
