/*
 * Window that ends itself after a delay: a pool task sleeps delay milliseconds, 500 by default,
 * and then, on the UI thread, sets a false result unless one was already set.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Galbetor.UI
{
    /// <summary>
    /// ProcessingView.xaml 的交互逻辑
    /// </summary>
    public partial class ProcessingView : Window
    {
        public ProcessingView(int delay = 500)
        {
            InitializeComponent();

            Task.Run(() =>
            {
                Thread.Sleep(delay);
                this.Dispatcher.Invoke(() =>
                {
                    if (DialogResult == null)
                        DialogResult = false;
                });
            });
        }
    }
}
