using System.Reactive;
using Galbetor.Module.Common.KeyboardMouse;
using Galbetor.Module.Interface;
using ReactiveUI;

namespace Galbetor.UI.Navigation
{
    /// <summary>
    /// One profile in a device's profile list, with the commands its entry offers (null when the profile has none).
    /// </summary>
    public class DeviceProfileItemViewModel : ReactiveObject, IRoutableDeviceProfile
    {
        private string _ProfileName;

        /// <summary>
        /// The client of the device that holds the profile.
        /// </summary>
        public IDeviceWithProfileClient DeviceClient { get; }

        /// <summary>
        /// The page shown when the profile is selected.
        /// </summary>
        public IProfileDetail Detail { get; }

        /// <summary>
        /// Name shown in the list.
        /// </summary>
        public string ProfileName
        {
            get { return _ProfileName; }
            set { this.RaiseAndSetIfChanged(ref _ProfileName, value); }
        }

        public ReactiveCommand<IRoutableDeviceProfile, Unit> SelectCommand { get; }
        public ReactiveCommand<IRoutableDeviceProfile, Unit> DeleteCommand { get; }
        public ReactiveCommand<IRoutableDeviceProfile, Unit> RenameCommand { get; }

        public DeviceProfileItemViewModel(IDeviceWithProfileClient client, IProfileDetail detail, string name,
            ReactiveCommand<IRoutableDeviceProfile, Unit> select,
            ReactiveCommand<IRoutableDeviceProfile, Unit> delete = null,
            ReactiveCommand<IRoutableDeviceProfile, Unit> rename = null)
        {
            DeviceClient = client;
            Detail = detail;
            ProfileName = name;
            SelectCommand = select;
            DeleteCommand = delete;
            RenameCommand = rename;
        }
    }
}
