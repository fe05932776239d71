/*
 * View model for a mouse-button macro step. It holds the button, its display name and whether the
 * step is a press or a release, and it raises change notifications for the name and status.
 */
using System.Windows.Input;
using Legion;
using Galbetor.Scancode;
using ReactiveUI;

namespace Galbetor.UI.Macro.Actions
{
    public class MacroMouseItemViewModel : MacroItemButtonBaseViewModel
    {
        public enum MouseStatusEnum
        {
            /// <summary>
            /// These explicit numbers are part of the enum. MacroMouseItemView compares against the
            /// members, not the numbers.
            /// </summary>
            Status_Release = 10,
            Status_Press = 11
        }

        private MouseStatusEnum _KeyStatus;
        private string _KeyName;

        public MouseStatusEnum KeyStatus
        {
            get => _KeyStatus;
            set => this.RaiseAndSetIfChanged(ref _KeyStatus, value);
        }

        public string KeyName
        {
            get => _KeyName;
            set => this.RaiseAndSetIfChanged(ref _KeyName, value);
        }

        public MouseButton Scancode { get; }

        public MacroMouseItemViewModel(MouseStatusEnum status, MouseButton button, bool preview_mode = false)
        {
            // The display name is derived from the button once, at construction. Scancode itself
            // is get-only, so this step always stays tied to the same button.
            KeyName = KeyNameUtil.GetButtonName(button);
            KeyStatus = status;
            Scancode = button;
            PreviewMode = preview_mode;
        }
    }
}
