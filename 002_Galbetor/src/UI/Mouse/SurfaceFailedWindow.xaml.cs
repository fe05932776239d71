using System;
using System.Reactive.Disposables;
using System.Windows;

namespace Galbetor.UI.Mouse
{
    /// <summary>
    /// Tells that surface tuning failed. ShowDialog returns true when the user asks to retry.
    /// </summary>
    public partial class SurfaceFailedWindow : Window, IDisposable
    {
        public SurfaceFailedWindow(CompositeDisposable disposables)
        {
            InitializeComponent();
            if (disposables != null)
            {
                _ = this.DisposeWith(disposables);
            }
        }

        private void RetryButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// An existing result is kept. Otherwise the window closes as cancelled.
        /// </summary>
        public void Dispose()
        {
            if (IsVisible && !DialogResult.HasValue)
            {
                DialogResult = false;
            }
        }
    }
}
