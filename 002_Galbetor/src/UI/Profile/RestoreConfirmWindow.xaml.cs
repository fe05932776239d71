using System;
using System.Reactive.Disposables;
using System.Windows;

namespace Galbetor.UI.Profile
{
    /// <summary>
    /// Asks before a device is restored to its factory settings.
    /// </summary>
    public partial class RestoreConfirmWindow : Window, IDisposable
    {
        public RestoreConfirmWindow(CompositeDisposable disposables)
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

        /// <summary>
        /// An unanswered dialog ends as cancelled.
        /// </summary>
        public void Dispose()
        {
            if (!DialogResult.HasValue) DialogResult = false;
        }
    }
}
