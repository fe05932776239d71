using System;
using System.Reactive.Disposables;
using System.Windows;

namespace Galbetor.UI.Mouse
{
    /// <summary>
    /// Shown modally while the M500 tunes itself to the surface. It has no buttons: the device
    /// client closes it by setting DialogResult when /m500/surface_finished arrives.
    /// </summary>
    public partial class SurfaceTuningWindow : Window, IDisposable
    {
        /// <summary>
        /// The window joins the given disposables, so disposing the client closes it.
        /// </summary>
        public SurfaceTuningWindow(CompositeDisposable disposables)
        {
            InitializeComponent();
            if (disposables != null)
            {
                _ = this.DisposeWith(disposables);
            }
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
