using ReactiveUI;
using System.Reactive;

namespace Galbetor.UI.Macro.Actions
{
    /// <summary>
    /// Commands are assigned from outside and receive the item's ItemId, so one command instance
    /// can serve every item in a list.
    /// </summary>
    public class MacroItemButtonBaseViewModel : MacroItemBaseViewModel
    {

        public ReactiveCommand<int, Unit> CommandInsertMacro { get; set; }

        public ReactiveCommand<int, Unit> CommandMoveUp { get; set; }
        public ReactiveCommand<int, Unit> CommandMoveDown { get; set; }
        public ReactiveCommand<int, Unit> CommandDelete { get; set; }

        private string _InsertMacroTip;
        public string InsertMacroTip
        {
            get => _InsertMacroTip;
            set => this.RaiseAndSetIfChanged(ref _InsertMacroTip, value);
        }

    }
}
