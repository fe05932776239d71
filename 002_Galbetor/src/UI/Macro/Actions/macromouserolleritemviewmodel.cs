/*
 * View model for a mouse-wheel macro step. It records the wheel direction and a localized name
 * chosen from that direction.
 */
using ReactiveUI;

namespace Galbetor.UI.Macro.Actions
{
    public class MacroMouseRollerItemViewModel : MacroItemButtonBaseViewModel
    {
        private bool _IsUp;

        public MacroMouseRollerItemViewModel(bool Up, bool preview_mode = false)
        {
            _IsUp = Up;
            // KeyName is get-only and computed once here, so setting IsUp later changes the flag
            // but not the name shown.
            KeyName = Up ? Legion.Pelvevo.Internationalization.FindString("Legion.Mouse.WheelUp") : Legion.Pelvevo.Internationalization.FindString("Legion.Mouse.WheelDown");
            PreviewMode = preview_mode;
        }

        public string KeyName { get; }

        public bool IsUp
        {
            get => _IsUp;
            set => this.RaiseAndSetIfChanged(ref _IsUp, value);
        }
    }
}
