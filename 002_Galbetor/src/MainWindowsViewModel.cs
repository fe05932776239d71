using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using Galbetor.Module.Common.KeyboardMouse;
using Galbetor.Service;
using Galbetor.UI;
using Galbetor.UI.Navigation;
using NLog;
using ReactiveUI;
using Splat;

namespace Galbetor
{
    /// <summary>
    /// View model of the main window: the device list on the left and the router of the page on the right.
    /// </summary>
    public class MainWindowsViewModel : ReactiveObject, IScreen, IDisposable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Keeps the main window's background worker running; cleared when the app exits.
        /// </summary>
        public static bool SwitchEnable = true;

        /// <summary>
        /// Number of devices in the service's last device list.
        /// </summary>
        public static int DeviceList { get; set; }

        /// <summary>
        /// Devices that have arrived and have a navigation entry.
        /// </summary>
        public static List<PrimitiveDevice> MsgDeviceList { get; } = new List<PrimitiveDevice>();

        /// <summary>
        /// Device client factory by the model name each module supports.
        /// </summary>
        private static readonly Dictionary<string, Func<PrimitiveDevice, BaseDeviceClient>> DeviceClientFactory =
            new Dictionary<string, Func<PrimitiveDevice, BaseDeviceClient>>
            {
                { Module.K300.DeviceClient.SupportedDeviceModule(), d => new Module.K300.DeviceClient(d) },
                { Module.K500.DeviceClient.SupportedDeviceModule(), d => new Module.K500.DeviceClient(d) },
                { Module.M300.DeviceClient.SupportedDeviceModule(), d => new Module.M300.DeviceClient(d) },
                { Module.M500.DeviceClient.SupportedDeviceModule(), d => new Module.M500.DeviceClient(d) },
                { Module.M600.DeviceClient.SupportedDeviceModule(), d => new Module.M600.DeviceClient(d) },
            };

        private ReactiveObject _SelectedDevice;

        /// <summary>
        /// Router of the page area.
        /// </summary>
        public RoutingState Router { get; } = new RoutingState();

        /// <summary>
        /// Navigation entries, one per connected device.
        /// </summary>
        public ObservableCollection<ReactiveObject> Devices { get; } = new ObservableCollection<ReactiveObject>();

        /// <summary>
        /// The device selected in the navigation list; selecting another device shows its selected profile.
        /// </summary>
        public ReactiveObject SelectedDevice
        {
            get { return _SelectedDevice; }
            set
            {
                if (!ReferenceEquals(_SelectedDevice, value))
                {
                    this.RaiseAndSetIfChanged(ref _SelectedDevice, value);
                    (value as IRoutableDeviceWithProfile)?.RouteTo();
                }
            }
        }

        private readonly IDisposable Subscriptions;

        public MainWindowsViewModel()
        {
            Locator.CurrentMutable.RegisterConstant<IScreen>(this);
            Router.NavigateAndReset.Execute(new LoadingViewModel()).Subscribe();

            Subscriptions = new System.Reactive.Disposables.CompositeDisposable(
                MessageBus.Current.Listen<PrimitiveDevice>("OnDeviceArrival")
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(OnDeviceArrival),
                MessageBus.Current.Listen<string>("OnDeviceRemove")
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(OnDeviceRemove),
                MessageBus.Current.Listen<DeviceItemViewModel>("OnSelectedDeviceByProfileClicked")
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(vm => SelectedDevice = vm),
                // The device list has been handled (arrivals are queued first); with no device left, show the empty page.
                MessageBus.Current.Listen<PrimitiveMessage>("ReceivedDeamonMessage")
                    .Where(m => m.Path == "/devices")
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(_ => ShowEmptyWhenNoDevice()));
        }

        private static IRoutableDeviceWithProfile FindBySession(IEnumerable<ReactiveObject> items, string session)
        {
            return items.OfType<IRoutableDeviceWithProfile>().FirstOrDefault(d => d.Device.Session == session);
        }

        private void OnDeviceArrival(PrimitiveDevice device)
        {
            if (FindBySession(Devices, device.Session) != null)
            {
                Logger.Debug("Device {} already present", device.Session);
                return;
            }
            if (!DeviceClientFactory.TryGetValue(device.ModelName ?? "", out var create))
            {
                Logger.Warn("Unsupported device model {} at {}", device.ModelName, device.DevicePath);
                ShowEmptyWhenNoDevice();
                return;
            }
            try
            {
                var client = create(device);
                var vm = client.CreateDeviceNavigationItmeViewModel();
                Devices.Add(vm);
                MsgDeviceList.Add(device);
                if (SelectedDevice == null)
                {
                    SelectedDevice = vm;
                }
                client.OnDeviceConnected();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Can not create client for {} at {}", device.ModelName, device.DevicePath);
                ShowEmptyWhenNoDevice();
            }
        }

        private void OnDeviceRemove(string session)
        {
            var item = FindBySession(Devices, session);
            if (item == null)
            {
                return;
            }
            // The list's two-way binding clears SelectedDevice on removal, so read it first.
            bool wasSelected = ReferenceEquals(SelectedDevice, item);
            Devices.Remove((ReactiveObject)item);
            MsgDeviceList.RemoveAll(d => d.Session == session);
            (item as IDisposable)?.Dispose();
            if (wasSelected)
            {
                SelectedDevice = Devices.FirstOrDefault();
            }
            ShowEmptyWhenNoDevice();
        }

        private void ShowEmptyWhenNoDevice()
        {
            if (Devices.Count == 0)
            {
                Router.NavigateAndReset.Execute(new EmptyViewModel()).Subscribe();
            }
        }

        /// <summary>
        /// Stops listening and disposes every device entry (and with it its client).
        /// </summary>
        public void Dispose()
        {
            Subscriptions.Dispose();
            foreach (var item in Devices.OfType<IDisposable>().ToList())
            {
                item.Dispose();
            }
            Devices.Clear();
            MsgDeviceList.Clear();
        }
    }
}
