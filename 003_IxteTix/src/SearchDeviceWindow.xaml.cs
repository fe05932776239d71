using Communication.Model;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace IxteTix
{
    /// <summary>
    /// List of the phones known to the engine; the user selects one.
    /// </summary>
    public partial class SearchDeviceWindow : Window
    {
        private static SearchDeviceWindow instance;

        private readonly ObservableCollection<ShareEndUser> users = new ObservableCollection<ShareEndUser>();

        /// <summary>
        /// The single device list (created on first use, on the UI thread).
        /// </summary>
        public static SearchDeviceWindow GetInstance()
        {
            if (instance == null)
            {
                instance = new SearchDeviceWindow();
            }
            return instance;
        }

        private SearchDeviceWindow()
        {
            InitializeComponent();
            DeviceList.ItemsSource = users;
        }

        /// <summary>
        /// Closing the list only hides it, so that GarriTra can show it again.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }

        /// <summary>
        /// The phone selected in the list, or null.
        /// </summary>
        public ShareEndUser GetSelectedShareEndUser()
        {
            return DeviceList.SelectedItem as ShareEndUser;
        }

        /// <summary>
        /// Marks the phone of the task as connected, adding it to the list when new, and selects it.
        /// </summary>
        public void SetConnectedShareEndUser(ConnectionTask task)
        {
            ShareEndUser user = users.FirstOrDefault(u => u.Name == task.DeviceName);
            if (user == null)
            {
                user = new ShareEndUser { Name = task.DeviceName };
                users.Add(user);
            }
            user.UserState = EmUserUIState.Connected;
            DeviceList.SelectedItem = user;
        }
    }
}
