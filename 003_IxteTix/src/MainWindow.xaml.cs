using System.Windows;

namespace IxteTix
{
    /// <summary>
    /// Hidden host window: IxteTix runs in the background and keeps the application alive through it.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
