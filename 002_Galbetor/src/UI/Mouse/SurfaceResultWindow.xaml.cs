using System;
using System.Reactive.Disposables;
using System.Windows;

namespace Galbetor.UI.Mouse
{
    /// <summary>
    /// Tells that surface tuning succeeded.
    /// </summary>
    public partial class SurfaceResultWindow : Window, IDisposable
    {
        public SurfaceResultWindow(CompositeDisposable disposables)
        {
            InitializeComponent();
            if (disposables != null)
            {
                _ = this.DisposeWith(disposables);
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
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
