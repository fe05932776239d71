/*
 * Modal dialog for entering a macro name. The confirm button checks the text against length rules
 * and against NameList, which the caller fills with names already taken, and closes the dialog
 * with true only when every check passes.
 */
using Legion.Pelvevo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;

namespace Galbetor.UI.Macro
{
    public partial class MacroRenameDialogView : Window, IDisposable
    {
        /// <summary>
        /// Starts empty and is replaced by the caller; the check compares it with the untrimmed
        /// text.
        /// </summary>
        public ISet<string> NameList { get; internal set; }

        public MacroRenameDialogView(CompositeDisposable disposable)
        {
            InitializeComponent();
            NameList = new HashSet<string>();
            TextMacroName.Focus();
            // Registered with the caller's disposables, so disposing them also runs Dispose here.
            this.DisposeWith(disposable);
        }

        public void MoveCaretEnd()
        {
            // Puts the caret after the last character with an empty selection.
            TextMacroName.Select(TextMacroName.Text.Length, 0);
        }       

        private void RecordButton_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in order: blank after trimming, then more than 32 trimmed characters,
            // then duplicate. For example, " ab " passes the length checks but is looked up
            // untrimmed.
            if(TextMacroName.Text.Trim().Length == 0 )
            {
                TextblockMessage.Text = Internationalization.FindString("Legion.TypeNameTip");
                TextblockMessage.Visibility = Visibility.Visible;
            }
            else if (TextMacroName.Text.Trim().Length > 32)
            {
                TextblockMessage.Text = "Name is too long.";
                TextblockMessage.Visibility = Visibility.Visible;
            }
            else if (!NameList.Contains(TextMacroName.Text))
            {
                // Setting DialogResult on the modal window closes it.
                DialogResult = true;
            }
            else
            {
                TextblockMessage.Text = Internationalization.FindString("Legion.SameNameTip");
                TextblockMessage.Visibility = Visibility.Visible;
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public void Dispose()
        {
            // A false result is forced only when none was set, so a dialog still open when the
            // shared disposables are disposed closes as cancelled.
            if (!this.DialogResult.HasValue)
            {
                this.DialogResult = false;
            }
        }
    }
}
