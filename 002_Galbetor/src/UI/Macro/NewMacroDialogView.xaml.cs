using Legion.Pelvevo;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Windows;

namespace Galbetor.UI.Macro
{
    /// <summary>
    /// Asks for the name of a new macro (or shows the name of the one being edited) and whether
    /// mouse clicks and the wheel are recorded. ShowDialog is true when confirmed.
    /// </summary>
    public partial class NewMacroDialogView : Window, IDisposable
    {
        /// <summary>
        /// Names already taken. The caller fills it after construction.
        /// </summary>
        public ISet<string> NameList { get; set; }

        public NewMacroDialogView(CompositeDisposable disposable)
        {
            InitializeComponent();
            NameList = new HashSet<string>();
            TextMacroName.Focus();
            this.DisposeWith(disposable);
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // Same rules as renaming: 1..32 characters and a name not yet in the library. A
            // read-only name (editing) is taken as it is.
            if (TextMacroName.IsReadOnly)
            {
                DialogResult = true;
            }
            else if (TextMacroName.Text.Trim().Length == 0)
            {
                ShowMessage(Internationalization.FindString("Legion.TypeNameTip"));
            }
            else if (TextMacroName.Text.Trim().Length > 32)
            {
                ShowMessage("Name is too long.");
            }
            else if (NameList.Contains(TextMacroName.Text))
            {
                ShowMessage(Internationalization.FindString("Legion.SameNameTip"));
            }
            else
            {
                DialogResult = true;
            }
        }

        private void ShowMessage(string text)
        {
            TextblockMessage.Text = text;
            TextblockMessage.Visibility = Visibility.Visible;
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
