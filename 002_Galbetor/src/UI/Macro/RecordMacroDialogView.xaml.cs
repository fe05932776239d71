using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Input;

namespace Galbetor.UI.Macro
{
    /// <summary>
    /// Shows the steps while a macro is recorded. Stop confirms (true), Cancel discards (false).
    /// Clicks on the dialog's own buttons are kept out of the recording.
    /// </summary>
    public partial class RecordMacroDialogView : Window, IDisposable
    {
        public RecordMacroDialogView(CompositeDisposable disposable, int mode)
        {
            InitializeComponent();
            this.DisposeWith(disposable);
        }

        private void ButtonPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            MacroListView.ViewModel?.PauseMouseHook();
        }

        private void ButtonPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            MacroListView.ViewModel?.RunMouseHook();
        }

        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public void Dispose()
        {
            if (IsVisible && !DialogResult.HasValue)
            {
                DialogResult = false;
            }
        }
    }
}
