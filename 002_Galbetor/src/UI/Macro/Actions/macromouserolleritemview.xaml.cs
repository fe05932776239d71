/*
 * View for a mouse-wheel macro step. While it is active, it binds the wheel direction name, ties
 * the control panel's visibility to ShowNonePreviewUIElement, and binds the move up, move down,
 * delete and insert buttons to the view model's commands. It has no status text binding, unlike
 * the mouse-button item view.
 */
using System.Reactive.Disposables;
using Legion;
using ReactiveUI;

namespace Galbetor.UI.Macro.Actions
{
    public partial class MacroMouseRollerItemView
    {
        public MacroMouseRollerItemView()
        {
            InitializeComponent();

            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel,
                                    vm => vm.KeyName,
                                    v => v.TextKeyName.Text)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                                    vm => vm.ShowNonePreviewUIElement,
                                    v => v.ControlPanel.Visibility)
                    .DisposeWith(disposables);

                // ItemId is passed as the parameter to every command, which identifies this step
                // to the shared list commands.
                this.BindCommand(ViewModel,
                                    vm => vm.CommandMoveUp,
                                    v => v.ButtonUp,
                                    vm => vm.ItemId)
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel,
                                    vm => vm.CommandMoveDown,
                                    v => v.ButtonDown,
                                    vm => vm.ItemId)
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel,
                                    vm => vm.CommandDelete,
                                    v => v.ButtonDelete,
                                    vm => vm.ItemId)
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel,
                                    vm => vm.CommandInsertMacro,
                                    v => v.ButtonInsert,
                                    vm => vm.ItemId)
                    .DisposeWith(disposables);
            });
        }
    }
}
