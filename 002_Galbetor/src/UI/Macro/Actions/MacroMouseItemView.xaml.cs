/*
 * View for one mouse-button step in a macro list. While it is active, it binds the key name and a
 * localized press or release label. It ties the visibility of the status text and the control
 * panel to the view model's ShowNonePreviewUIElement. It also binds the move up, move down, delete
 * and insert buttons to the view model's commands. All bindings are disposed when the view
 * deactivates.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;

namespace Galbetor.UI.Macro.Actions
{
    /// <summary>
    /// MacroMouseItemView.xaml 的交互逻辑
    /// </summary>
    public partial class MacroMouseItemView : ReactiveUserControl<MacroMouseItemViewModel>
    {
        public MacroMouseItemView()
        {
            this.InitializeComponent();

            this.WhenActivated(disposables =>
            {
                this.OneWayBind(this.ViewModel,
                                vm => vm.KeyName,
                                v => v.TextKeyName.Text)
                    .DisposeWith(disposables);

                // The enum status is turned into display text by ConvertToStatusString instead of
                // being shown raw.
                this.OneWayBind(this.ViewModel,
                                vm => vm.KeyStatus,
                                v => v.TextStatus.Text,
                                ConvertToStatusString)
                    .DisposeWith(disposables);

                // The same view model value drives two elements, so the status text and the
                // control panel appear or hide together.
                this.OneWayBind(this.ViewModel,
                                vm => vm.ShowNonePreviewUIElement,
                                v => v.TextStatus.Visibility)
                    .DisposeWith(disposables);

                this.OneWayBind(this.ViewModel,
                                vm => vm.ShowNonePreviewUIElement,
                                v => v.ControlPanel.Visibility)
                    .DisposeWith(disposables);

                // Every command binding passes the item's ItemId as the command parameter, so the
                // shared command knows which macro step to act on.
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

        /// <summary>
        /// Press and Release are looked up as localized strings by resource key.
        /// </summary>
        private string ConvertToStatusString(MacroMouseItemViewModel.MouseStatusEnum arg)
        {
            switch (arg)
            {
                case MacroMouseItemViewModel.MouseStatusEnum.Status_Press:
                    return Legion.Pelvevo.Internationalization.FindString("Legion.Macro.Press");
                case MacroMouseItemViewModel.MouseStatusEnum.Status_Release:
                    return Legion.Pelvevo.Internationalization.FindString("Legion.Macro.Release");
                // Any other enum value falls through to a fixed marker string, not a localized
                // one.
                default:
                    return "UNKNOWN KEY STAUTS(BUG)";
            }
        }
    }
}
