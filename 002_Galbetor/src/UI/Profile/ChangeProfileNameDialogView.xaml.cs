/*
 * Rename dialog that checks the typed name before closing with true. It refuses a name that is
 * blank after trimming, one longer than 32 trimmed characters, or one found in NameList, which
 * starts empty. Each refusal shows a message and keeps the dialog open. Cancel, or disposing the
 * registered CompositeDisposable, closes with false when no result was set yet.
 */
using Legion;
using Galbetor.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;

namespace Galbetor.UI.Profile
{
    /// <summary>
    /// 重命名。
    /// </summary>
    public partial class ChangeProfileNameWindow : Window, IDisposable
    {
        public ChangeProfileNameWindow(CompositeDisposable disposables)
        {

            InitializeComponent();
            NameList = new HashSet<string>();

            this.DisposeWith(disposables);

            TextProfileName.Focus();
        }

        public void MoveCaretEnd()
        {
            // Selects zero characters starting at the text length, which puts the caret after the
            // last character.
            TextProfileName.Select(TextProfileName.Text.Length, 0);
        }

        private void RenameButton_Click(object sender, RoutedEventArgs e)
        {
            if (TextProfileName.Text.Trim().Length == 0)
            {
                TextblockMessage.Text = Legion.Pelvevo.Internationalization.FindString("Legion.TypeNameTip");
                TextblockMessage.Visibility = Visibility.Visible;
                return;
            }

            // Counted after trimming: 33 characters are refused and 32 pass.
            if (TextProfileName.Text.Trim().Length > 32)
            {
                TextblockMessage.Text = $"Name is too long.";
                TextblockMessage.Visibility = Visibility.Visible;
                return;
            }

            // The untrimmed text is checked here; with the default HashSet comparer, "Work"
            // matches "Work", but "work" and "Work " do not.
            if (NameList.Contains(TextProfileName.Text))
            {
                TextblockMessage.Text = Legion.Pelvevo.Internationalization.FindString("Legion.SameNameTip");
                TextblockMessage.Visibility = Visibility.Visible;
                return;
            }

            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if(DialogResult == null)
                this.DialogResult = false;
        }

        /// <summary>
        /// 配置名字的合集。
        /// </summary>
        public ISet<string> NameList { get; internal set; }

        public void Dispose()
        {
            if (DialogResult == null)
                DialogResult = false;

        }
    }
}
