using System;
using System.Reactive.Disposables;
using System.Windows;

namespace Galbetor.UI.Macro
{
    /// <summary>
    /// Edits the recorded steps. Save gives true; Again gives false with Again set, so the caller
    /// records anew; Cancel gives false.
    /// </summary>
    public partial class EditMacroDialogView : Window, IDisposable
    {
        /// <summary>
        /// True when the user asked to record the macro again.
        /// </summary>
        public bool? Again { get; private set; }

        public EditMacroDialogView(CompositeDisposable disposable)
        {
            InitializeComponent();
            // A recording started with an item's insert button ends with the dialog.
            Closed += (s, e) => MacroListView.ViewModel?.StopRecord();
            this.DisposeWith(disposable);
        }

        /// <summary>
        /// Shows the note that the macro is at its maximum length.
        /// </summary>
        public void ShowMaxMacroTip()
        {
            MaxMacroTip.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the maximum-length note.
        /// </summary>
        public void HideMaxMacroTip()
        {
            MaxMacroTip.Visibility = Visibility.Collapsed;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void AgainButton_Click(object sender, RoutedEventArgs e)
        {
            Again = true;
            DialogResult = false;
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
