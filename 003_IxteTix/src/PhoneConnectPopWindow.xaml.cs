using Communication.Model;
using System.Windows;

namespace IxteTix
{
    /// <summary>
    /// Pop-up asking the user to accept or reject a phone's connection request.
    /// </summary>
    public partial class PhoneConnectPopWindow : Window
    {
        /// <summary>
        /// True when the user accepted, false when rejected or closed.
        /// </summary>
        public bool Accepted { get; private set; }

        public PhoneConnectPopWindow(ConnectionTask task)
        {
            InitializeComponent();
            MessageText.Text = $"Phone \"{task.DeviceName}\" wants to connect to this PC.";
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            Accepted = true;
            Close();
        }

        private void Reject_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
