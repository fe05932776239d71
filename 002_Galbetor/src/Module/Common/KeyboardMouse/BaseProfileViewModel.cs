/*
 * Base view model for a device profile page. It keeps the device client, the host screen resolved
 * from Splat's locator, and a ProfileName that raises change notices.
 */
using Galbetor.UI.Navigation;
using ReactiveUI;
using Splat;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Galbetor.Module.Common.KeyboardMouse
{
    public class BaseProfileViewModel<DeviceClient> : ReactiveObject, IProfileDetail where DeviceClient : IDeviceProfileModelKeyboardMouseClient
    {
        protected CompositeDisposable Disposables;

        protected string _ProfileName;
        public string UrlPathSegment => "/";
        public IScreen HostScreen { get; }

        /// <summary>
        /// Profile name
        /// </summary>
        public string ProfileName
        {
            get => _ProfileName;
            set => this.RaiseAndSetIfChanged(ref _ProfileName, value);
        }
        protected DeviceClient CurrentDeviceClient { get; }

        public BaseProfileViewModel(DeviceClient deviceClient)
        {
            HostScreen = Locator.Current.GetService<IScreen>();
            CurrentDeviceClient = deviceClient;
            Disposables = new CompositeDisposable();
        }

        public void Dispose()
        {
            // Ends every subscription that derived classes added to Disposables, which is created
            // once in the constructor.
            Disposables.Dispose();
        }

    }
}
