using ReactiveUI;
using System.Reactive.Disposables;

namespace Galbetor.UI.Macro.Actions
{
    /// <summary>
    /// Shows the steps of a macro; each step is drawn by its registered item view.
    /// </summary>
    public partial class MacroListBoxView : ReactiveUserControl<MacroListBoxViewModel>
    {
        public MacroListBoxView()
        {
            InitializeComponent();
            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel, vm => vm.MacroItems, v => v.MacroList.ItemsSource)
                    .DisposeWith(disposables);
            });
        }
    }
}
