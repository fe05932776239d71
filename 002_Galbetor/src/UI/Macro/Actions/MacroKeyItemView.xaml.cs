using System.Reactive.Disposables;
using System.Windows;
using ReactiveUI;

namespace Galbetor.UI.Macro.Actions
{
    /// <summary>
    /// MacroKeyItemView.xaml 的互動邏輯
    /// </summary>
    public partial class MacroKeyItemView : ReactiveUserControl<MacroKeyItemViewModel>
    {
        public MacroKeyItemView()
        {
            InitializeComponent();
            // All bindings are disposed on deactivation, so a recycled view does not keep
            // following its previous view model.
            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel, m => m.KeyName, v => v.TextKeyName.Text)
                    .DisposeWith(disposables);
                this.OneWayBind(ViewModel, m => m.KeyStatus, 
                    v => v.TextStatus.Text,
                    ConvertToStatusString)
                    .DisposeWith(disposables);
                // In preview mode the status text and the button panel collapse, leaving only the
                // key name.
                this.OneWayBind(ViewModel, m => m.ShowNonePreviewUIElement,
                    v => v.TextStatus.Visibility)
                    .DisposeWith(disposables);
                this.OneWayBind(ViewModel, m => m.ShowNonePreviewUIElement,
                    v => v.ControlPanel.Visibility)
                    .DisposeWith(disposables);
                // Each button sends the item's ItemId as the command parameter, so the shared
                // handler knows which item was clicked.
                this.BindCommand(ViewModel, vm => vm.CommandMoveUp, 
                    v => v.ButtonUp, 
                    m => m.ItemId)
                    .DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.CommandMoveDown,
                    v => v.ButtonDown,
                    m => m.ItemId)
                    .DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.CommandDelete,
                    v => v.ButtonDelete,
                    m => m.ItemId)
                    .DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.CommandInsertMacro,
                    v => v.ButtonInsert,
                    m => m.ItemId)
                    .DisposeWith(disposables);
            });
        }


        /// <summary>
        /// Only the two defined statuses get localized text; any other enum value shows the
        /// fallback string.
        /// </summary>
        private string ConvertToStatusString(MacroKeyItemViewModel.KeyStatusEnum arg)
        {
            switch (arg)
            {
                case MacroKeyItemViewModel.KeyStatusEnum.Status_Release:
                    return Legion.Pelvevo.Internationalization.FindString("Legion.Macro.Release");
                case MacroKeyItemViewModel.KeyStatusEnum.Status_Press:
                    return Legion.Pelvevo.Internationalization.FindString("Legion.Macro.Press");
            }
            return "UNKNOWN KEY STAUTS(BUG)";
        }
    }

}
