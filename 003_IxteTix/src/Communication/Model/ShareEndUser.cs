using System.ComponentModel;

namespace Communication.Model
{
    /// <summary>
    /// One phone in the device list.
    /// </summary>
    public class ShareEndUser : INotifyPropertyChanged
    {
        private EmUserUIState userState;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Name of the phone.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// State shown for the phone in the list.
        /// </summary>
        public EmUserUIState UserState
        {
            get { return userState; }
            set
            {
                userState = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UserState)));
            }
        }
    }
}
