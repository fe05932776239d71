/*
 * A message window that can join a caller's disposal group; disposing it while it is still open
 * with no result closes it as cancelled.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;

namespace Galbetor.UI
{
    public partial class LegionMessageWindow : Window, IDisposable
    {
        public LegionMessageWindow(CompositeDisposable disposables)
        {
            InitializeComponent();
            if (disposables != null)
            {
                _ = this.DisposeWith(disposables);
            }
        }

        public void Dispose()
        {
            if (!DialogResult.HasValue) {
                DialogResult = false;
            }
        }
    }
}
