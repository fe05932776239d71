/*
 * Modal dialog that asks for a new profile name and returns true only when the name is non-blank,
 * at most 32 characters after trimming, and not already in NameList. Otherwise it shows a message
 * and stays open. It adds itself to the CompositeDisposable it is given, and its Dispose falls
 * back to a false result.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Windows;

namespace Galbetor.UI.Profile
{
    /// <summary>
    ///  Interaction logic for NewProfileWindow.xaml
    /// </summary>

    public partial class NewProfileWindow : Window, IDisposable
    {

        public ISet<string> NameList
        { get; internal set; }

        public NewProfileWindow(CompositeDisposable disposables)
        {
            InitializeComponent();
            // Starts as an empty set so the duplicate check works even when the caller supplies no
            // names.
            NameList = new HashSet<string>();
            TextProfileName.Focus();
            this.DisposeWith(disposables);
        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            if (TextProfileName.Text.Trim().Length == 0)
            {
                TextblockMessage.Text = Legion.Pelvevo.Internationalization.FindString("Legion.Profile.TypeProfileNameTip");
                TextblockMessage.Visibility = Visibility.Visible;
                return;
            }

            if (TextProfileName.Text.Trim().Length > 32)
            {
                TextblockMessage.Text = "Name is too long.";
                TextblockMessage.Visibility = Visibility.Visible;
                return;
            }

            // Checks the text as typed, without trimming, using the comparer of the set the caller
            // supplied.
            if (!NameList.Contains(TextProfileName.Text))
            {
                DialogResult = true;
            }
            else
            {
                TextblockMessage.Text = Legion.Pelvevo.Internationalization.FindString("Legion.SameNameTip");
                TextblockMessage.Visibility = Visibility.Visible;
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public void Dispose()
        {
            if (!DialogResult.HasValue) DialogResult = false;
        }

    }

}
