/*
 * Asks the user to confirm a profile deletion and reports the answer through DialogResult, which
 * also closes the modal window. The window adds itself to the CompositeDisposable it is given, and
 * its Dispose sets a false result if no choice has been made.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;

namespace Galbetor.UI.Profile
{
    /// <summary>
    ///  Interaction logic for DeleteProfileConfirmWindow.xaml
    /// </summary>

    public partial class DeleteProfileConfirmWindow : Window, IDisposable
    {
        public DeleteProfileConfirmWindow(CompositeDisposable disposables)
        {
            InitializeComponent();
            this.DisposeWith(disposables);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        public void Dispose()
        {
            if (!DialogResult.HasValue) DialogResult = false;
        }

    }

}
