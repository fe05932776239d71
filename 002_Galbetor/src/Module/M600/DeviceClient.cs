/*
 * Connects one M600 mouse, wired or wireless, to the settings UI, a LiteDB store and a background
 * daemon. Message-bus requests from the UI become pipe messages to the daemon, and OnMessage
 * handles the daemon's replies and device events. A sync at connect time compares the stored flash
 * count with the device's and re-sends the active stored profile when they differ, then fills the
 * profile list. After DPI or stealth changes the device's flash count is re-read and saved, so
 * later syncs can detect drift. Two timers drive battery polling, and in wireless mode a reconnect
 * check that restarts it.
 */
using System;
using System.IO;
using LiteDB;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using NLog;
using Splat;
using Legion.Pelvevo;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;


using Galbetor.UI;
using Galbetor.UI.Menu;
using Galbetor.UI.KeyAction;
using Galbetor.UI.Navigation;
using Galbetor.UI.KeyAction.Mouse;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.Service;
using Galbetor.Utility;
using Galbetor.UI.Macro;
using Galbetor.Database.Macro;
using Galbetor.Database;
using Galbetor.Module.M600.Protocol.Layout.Mutation;
using Galbetor.Module.M600.Protocol;

namespace Galbetor.Module.M600 {
    public class DeviceClient : Galbetor.Module.Common.KeyboardMouse.BaseDeviceClient
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Profiles and the configuration both live in the LiteDatabase that InitDeviceClient
        /// registered; the constructor opens them both.
        /// </summary>
        private ILiteCollection<ProfileRaw> ProfilesCollection;
        private LiteDatabase CurrentDatabase;
        /// <summary>
        /// Holds the single stored configuration row, which keeps the active profile id and the
        /// last known flash count; RestoreToFactory sets it to null.
        /// </summary>
        private Configuration CurrentConfiguration;

        /// <summary>
        /// Stays 0 here, so the constructor announces "CanSetLeftButton" as false (0 &gt; 1 is
        /// false).
        /// </summary>
        protected int LeftButton = 0;

        protected DispatcherTimer batteryTimer = null;
        protected DispatcherTimer connectionTimer = null;
        /// <summary>
        /// Counts battery requests sent since start or since the last reconnect; GetBatteryDelayMS
        /// and ReadPowerTick use it to switch from fast to slow polling.
        /// </summary>
        protected int batteryReadCount = 0;
        /// <summary>
        /// Read once from the device's "deviceMode" extra; true also scales write timeouts down
        /// through ratio and skips the connection timer.
        /// </summary>
        private readonly bool IsWireMode;

        public static string SupportedDeviceModule() {
            return "M600";
        }

        /// <summary>
        /// Mirrors whether the main window is focused; battery polling after the first three reads
        /// and the reconnect reset both run only while it is true.
        /// </summary>
        private bool IsActive;

        /// <summary>
        /// This method only registers core, and is recommended to call at start up of program once.
        /// </summary>
        public static void InitDeviceClient() {
            // The database is registered under the contract "M600". The constructor resolves it by
            // Device.ModelName, so this must run first and the model name must match for the
            // lookup to find it.
            var Path = CommonPath.GetFilePath($"legion_user_{DeviceClient.SupportedDeviceModule()}.db");
            Logger.Trace("M600 database file at: {0}", Path);
            // Lazy registration means the database file opens only when a client first resolves
            // it, and every client with the same contract then shares that one instance.
            Locator.CurrentMutable.RegisterLazySingleton<LiteDatabase>(() => {
                return new LiteDatabase(Path);
            }, DeviceClient.SupportedDeviceModule());
        }

        public int Stealth { get; protected set; }
        public override int ProfileCountLimitation {
            get { return 0x0FFFFFFF; }
        }

        protected ObservableCollection<Control> LoadMedia(IDeviceButtonAction deviceButtonAction, ReactiveCommand<(IDeviceButtonAction, IBareButtonAction), Unit> Command) {
            var Media = new ObservableCollection<Control>
            {
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.PlayPause, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.PrevTrack, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.NextTrack, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.VolUp, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.VolDown, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.VolMute, Command)
            };
            return Media;
        }
        protected ObservableCollection<Control> LoadMouse(IDeviceButtonAction deviceButtonAction, ReactiveCommand<(IDeviceButtonAction, IBareButtonAction), Unit> Command)
        {
            var Mouse = new ObservableCollection<Control>
            {
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.Left), Command),
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.Right), Command),
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.Middle), Command),
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButtonAction.DPISwitch), Command),
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.XButton2), Command),
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.XButton1), Command)
            };
            return Mouse;
        }

        /// <summary>
        /// Three short intervals let the UI get a battery value soon after start, then polling
        /// slows down. For example, a wireless device is read at 15 s, 15 s and 15 s (count 0, 1,
        /// 2), then every 50 s once the count reaches 3. A wired device uses 3 s for its first
        /// three reads.
        /// </summary>
        protected long GetBatteryDelayMS() {
            if (batteryReadCount < 3) {
                if (IsWireMode)
                    return 3000;
                return 15000;
            } else
                return 50000;
        }

        /// <summary>
        /// Connected holds the latest wireless link status and LastConnected the one before it.
        /// CheckConnectionStatus looks for a change from false to true.
        /// </summary>
        protected bool Connected = true, LastConnected = true;
        /// <summary>
        /// Multiplies some write timeouts: a wired device gets 80% of the wireless value.
        /// </summary>
        protected double ratio = 1.0;

        public DeviceClient(PrimitiveDevice device)
            : base(device) {
            IsWireMode = device.Extra["deviceMode"].ToObject<bool>();
            if (IsWireMode) {
                ratio = 0.8;
            }
            Battery = 0;

            // When the window gets focus again, the last battery readings are sent out again so
            // the view refreshes without waiting for the next poll.
            MessageBus.Current.Listen<bool>("WindowActivated").Subscribe(is_activated => {
                IsActive = is_activated;
                if (is_activated) {
                    Bus.SendMessage((DeviceViewModel.GetSelectedProfile(), Battery, Voltage, Percent), "OnBatteryChanged");
                }
            }).DisposeWith(Disposables);
            // MainWindow may only be read on the UI thread, so the first focus state is read
            // through the dispatcher before any timer can check IsActive.
            System.Windows.Application.Current.Dispatcher.Invoke(() => {
                IsActive = System.Windows.Application.Current.MainWindow.IsActive;
            });
            CurrentDatabase = Locator.Current.GetService<LiteDatabase>(Device.ModelName);
            var Configurations = CurrentDatabase.GetCollection<Configuration>();
            // Only the first configuration row is used. A new empty one is created and saved when
            // the collection is empty, so CurrentConfiguration is never null after construction.
            CurrentConfiguration = Configurations.FindAll().FirstOrDefault();
            if (CurrentConfiguration == null) { CurrentConfiguration = new Configuration(); }
            BaseModel.EnableOpeartion(Configurations, CurrentConfiguration);
            CurrentConfiguration.Upsert();
            ProfilesCollection = CurrentDatabase.GetCollection<ProfileRaw>();
            CurrentMacroManager = new MacroManager(this, CurrentDatabase.GetCollection<MacroModel>(), true, true);
            NotifyKeyActionContextMenuChange();
            Bus.SendMessage(LeftButton > 1, "CanSetLeftButton");
            // Registered under this device's path so that each connected device gets its own
            // instance; Dispose unregisters it under the same key.
            Locator.CurrentMutable.RegisterLazySingleton(() => { return new ActiveDeviceButtonAction(); }, Device.DevicePath);
            var Client = Locator.Current.GetService<IDeamonClient>();
            // The first tick comes after 3 s (wired) or 15 s (wireless), because batteryReadCount
            // is still 0.
            batteryTimer = new DispatcherTimer() {
                Interval = TimeSpan.FromMilliseconds(
                    GetBatteryDelayMS())
            };
            batteryTimer.Tick += new EventHandler(this.ReadPowerTick);
            batteryTimer.Start();


            // Only the wireless link can drop and come back, so only that mode needs the 4 s check
            // that restarts battery polling after a reconnect.
            if (!IsWireMode) {
                connectionTimer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(4000) };
                connectionTimer.Tick += new EventHandler(CheckConnectionStatus);

                connectionTimer.Start();
            }
            // Each "Write…Packet" bus message below is turned into a write on its own daemon pipe
            // path for this device's session. Most use a fixed 1000 ms timeout, and every
            // subscription is disposed with the client.
            Bus.Listen<String>("WriteLightingPacket").Subscribe(lighting => {
                var param = new JObject(new JProperty("lighting_data", lighting));
                Client.SendMessage(new PrimitiveMessage() { Schema = "pipe-1.0", Path = "/m600/lighting", Method = Method.Write, Session = device.Session, Content = param }, 1000);
            }).DisposeWith(Disposables);
            // Context-menu choices reach this point through "ChangeKeyAction" and are sent on,
            // paired with the profile selected at that moment, so the change is applied to that
            // profile.
            Bus.Listen<(IDeviceButtonAction action, IBareButtonAction bareAction)>("ChangeKeyAction").Subscribe(param => {
                Bus.SendMessage((DeviceViewModel.GetSelectedProfile(), param.action, param.bareAction), "ProfileChangeKeyAction");
            }).DisposeWith(Disposables);
            Bus.Listen<int>("WriteDPIMaxLevelPacket").Subscribe(max_level => {
                var param = new JObject(new JProperty("max_level", max_level));
                Client.SendMessage(new PrimitiveMessage() { Schema = "pipe-1.0", Path = "/m600/set_dpi_max_level", Method = Method.Write, Session = device.Session, Content = param }, 1000);
            }).DisposeWith(Disposables);
            Bus.Listen<int>("WriteDPIActiveIndexPacket").Subscribe(active => {
                var param = new JObject(new JProperty("active_level", active));
                Client.SendMessage(new PrimitiveMessage() { Schema = "pipe-1.0", Path = "/m600/set_dpi_active_index", Method = Method.Write, Session = device.Session, Content = param }, 1000);
            }).DisposeWith(Disposables);
            Bus.Listen<(int, int, int)>("WritePerformanceValuePacket").Subscribe(DPI => {
                var param = new JObject(new JProperty("index", DPI.Item1), new JProperty("x", DPI.Item2), new JProperty("y", DPI.Item3));
                Client.SendMessage(new PrimitiveMessage() { Schema = "pipe-1.0", Path = "/m600/set_dpi_value", Method = Method.Write, Session = device.Session, Content = param }, 1000);
            }).DisposeWith(Disposables);
            Bus.Listen<int>("WriteReportRatePacket").Subscribe(report_rate => {
                var param = new JObject(new JProperty("report_rate", report_rate));
                Client.SendMessage(new PrimitiveMessage() { Schema = "pipe-1.0", Path = "/m600/set_report_rate", Method = Method.Write, Session = device.Session, Content = param }, 1000);
            }).DisposeWith(Disposables);
            // Item1 is the encoded key data and Item2 the key index. Longer payloads get more
            // time: 100 characters gives 2000 ms, or 1600 ms on a wired device because of ratio.
            Bus.Listen<(string, int)>("WriteActionPacket").Subscribe(act => {
                var param = new JObject(new JProperty("key_index", act.Item2), new JProperty("key_data", act.Item1));
                var timeout = 1000;
                if (act.Item1.Length > 64) {
                    timeout = 2000;
                }
                Client.SendMessage(new PrimitiveMessage() { Schema = "pipe-1.0", Path = "/m600/set_keyaction", Method = Method.Write, Session = device.Session, Content = param }, (int)(timeout * ratio));
            }).DisposeWith(Disposables);
            Bus.SendMessage(true, "CanDeleteProfile");
        }

        /// <summary>
        /// Acts only on a change from disconnected to connected that happens while the window is
        /// focused. It then resets the read count and restarts the battery timer, so the fast
        /// polling schedule runs again. Copying Connected into LastConnected keeps the same
        /// reconnect from triggering a second time.
        /// </summary>
        private void CheckConnectionStatus(object sender, EventArgs e) {
            if (IsActive && Connected && (!LastConnected)) {
                LastConnected = Connected;
                batteryTimer.Stop();
                batteryReadCount = 0;
                batteryTimer.Interval = TimeSpan.FromMilliseconds(GetBatteryDelayMS());
                batteryTimer.Start();
            }
        }

        /// <summary>
        /// A DispatcherTimer keeps ticking until stopped, so when the window is unfocused after
        /// three reads the ticks simply do nothing. The reply arrives later as "/m600/battery" in
        /// OnMessage, not as a return value.
        /// </summary>
        private void ReadPowerTick(object sender, EventArgs e) {
            Logger.Trace("## Read battery timeout");
            var Client = Locator.Current.GetService<IDeamonClient>();
            if (IsActive || batteryReadCount < 3)
            {
                Logger.Trace("## Read battery command");
                Client.SendMessageWithoutStatus(new PrimitiveMessage() { Schema = "pipe-1.0", Path = "/m600/get_battery", Session = Device.Session, Content = new JObject() });
                batteryReadCount++;
                // Sets the interval again after each read so the timer moves from short to long
                // delays once the count reaches 3.
                batteryTimer.Interval = TimeSpan.FromMilliseconds(GetBatteryDelayMS());
                batteryTimer.Start();
            }
        }

        /// <summary>
        /// Process profile flash event from daemon
        /// </summary>
        /// <param name="response"></param>
        protected void ProcessProfileFlash(PrimitiveMessage response) {

            JObject packet = response.Content as JObject;
            // A missing or unreadable count leaves -1. That never equals a real stored count, so
            // the stored profile is then re-sent.
            var flash = -1;
            try {
                flash = packet["profile_flash_count"].ToObject<int>();
            }
            catch (Exception) {
            }
            ProfileRaw CurrentProfile = null;
            // Missing id or missing row both lead to a new default profile below. That profile
            // becomes active, so the later view-model loop always finds a selected profile.
            if (CurrentConfiguration.ActivedProfile != null)
                CurrentProfile = ProfilesCollection.FindById(CurrentConfiguration.ActivedProfile);
            // Device may be worngly factory reset... Assume flash counter is fine.
            if (CurrentProfile == null) {
                Logger.Error("M600 database is broken");
                CurrentProfile = new ProfileRaw {
                    ProfileName = $"{Internationalization.FindString("Legion.Profile")} 1",
                    ProfileRawPacket = DefaultProfile.Raw,
                };
                ProfilesCollection.Insert(CurrentProfile);

                CurrentConfiguration.ActivedProfile = CurrentProfile.Id;
                CurrentConfiguration.Updata();
            }
            // A difference means the device's flash memory changed since the count was last saved.
            // The stored active profile and its macros are then sent again so the device matches
            // the database.
            if (CurrentConfiguration.ActiveFlashCount != flash) {
                var Daemon = Locator.Current.GetService<IDeamonClient>();
                var data = Convert.ToBase64String(CurrentProfile.ProfileRawPacket);
                var param = new JObject(new JProperty("profile_packet", data),
                                        new JProperty("profile_macro", CurrentProfile.ProfileMacroData));
                Daemon.SendMessage(
                    new PrimitiveMessage() { Schema = "pipe-1.0", Path = "/m600/send_profile", Session = Device.Session, Content = param }, 1000);
            }

            IRoutableDeviceProfile selectedProfileVM = null;

            // Each stored profile gets database operations enabled and is wrapped in a list item
            // view model. The items are added on the UI thread because this can run on the
            // daemon's message thread.
            foreach (var item in ProfilesCollection.FindAll()) {
                BaseModel.EnableOpeartion(ProfilesCollection, item);
                var vm = new DeviceProfileItemViewModel(this, new ProfileViewModel(item, this, Device), item.ProfileName,
                DeviceViewModel.SelectProfileCommand, DeviceViewModel.DeleteProfileCommand, DeviceViewModel.RenameProfileCommand);
                if (item.Id == CurrentConfiguration.ActivedProfile)
                {
                    selectedProfileVM = vm;
                }

                RxApp.MainThreadScheduler.Schedule(() => {
                    DeviceViewModel.Profiles.Add(vm);
                });
            }

            // Scheduled after all the adds, so the selected item is already in
            // DeviceViewModel.Profiles when it is set as current and loading is marked as
            // finished.
            RxApp.MainThreadScheduler.Schedule(() => {
                DeviceViewModel.SetCurrentProfile(selectedProfileVM);
                DeviceViewModel.ProfileLoadded();
            });
        }

        /// <summary>
        /// Battery, Voltage and Percent are only set by "/m600/battery" replies, and all three are
        /// sent together on "OnBatteryChanged".
        /// </summary>
        public int Battery { get; protected set; }
        public int Voltage { get; protected set; }
        public int Percent { get; protected set; }

        /// <summary>
        /// Each case catches its own exceptions, so a malformed or incomplete reply from the daemon
        /// is dropped and does not stop later messages.
        /// </summary>
        protected override void OnMessage(PrimitiveMessage response) {
            switch (response.Path) {
                case "/m600/sync":
                    try {
                        this.ProcessProfileFlash(response);
                    }
                    catch (Exception) { }
                    break;
                case "/m600/current_profile":
                    break;
                case "/m600/DPIchanged":
                    try {
                        var content = response.Content;
                        // profile_id is read but not used. A missing field still throws and drops
                        // the whole message.
                        var profile_id = content["profile_id"].ToObject<int>();
                        var performance_id = content["index"].ToObject<int>();
                        var x = content["x"].ToObject<int>();
                        var y = content["y"].ToObject<int>();
                        Bus.SendMessage((DeviceViewModel.GetSelectedProfile(), performance_id, x, y), "OnCurrentProfileIndexChanged");
                        // Two seconds after the change, the device's flash count is requested. The
                        // "/m600/flash_count" reply then stores it, so the next sync does not
                        // re-send a profile the device already has.
                        Task.Run(async () => {
                            await Task.Delay(2000);
                            Locator.Current.GetService<IDeamonClient>().SendMessageWithoutStatus(new PrimitiveMessage() { Schema = "pipe-1.0", Path = "/m600/get_flash_count", Session = Device.Session, Content = new JObject() });
                        });
                    }
                    catch (Exception) { }
                    break;
                case "/m600/StealthChange":
                    try {
                        var content = response.Content;
                        var profile_id = content["profile_id"].ToObject<int>();
                        // Set to 1 on every stealth event, whatever the content holds.
                        Stealth = 1;
                        Bus.SendMessage((DeviceViewModel.GetSelectedProfile(), Stealth), "OnCurrentProfileStealthChanged");
                        Task.Run(async () => {
                            await Task.Delay(2000);
                            Locator.Current.GetService<IDeamonClient>().SendMessageWithoutStatus(new PrimitiveMessage() { Schema = "pipe-1.0", Path = "/m600/get_flash_count", Session = Device.Session, Content = new JObject() });
                        });
                    }
                    catch (Exception) { }
                    break;
                case "/m600/battery":
                    try {
                        var content = response.Content;
                        Battery = content["battery"].ToObject<int>();
                        Voltage = content["battery_voltage"].ToObject<int>();
                        Percent = content["battery_raw_percent"].ToObject<int>();
                        Bus.SendMessage((DeviceViewModel.GetSelectedProfile(), Battery, Voltage, Percent), "OnBatteryChanged");
                    }
                    catch (Exception) { }
                    break;
                case "/m600/flash_count":
                    try {
                        // This stored value is what ProcessProfileFlash compares against at the
                        // next sync.
                        var profilecount = response.Content["flash_count"].ToObject<int>();
                        CurrentConfiguration.ActiveFlashCount = profilecount;
                        CurrentConfiguration.Updata();
                    }
                    catch (Exception) { }
                    break;
                case "/m600/surface_finished":
                    break;
                case "/m600/wireless_2_4g_connected":
                    try {
                        var status = response.Content["status"].ToObject<bool>();
                        // Keeps the old status before overwriting it, so CheckConnectionStatus can
                        // see a change from false to true on its next tick.
                        LastConnected = Connected;
                        Connected = status;

                        // A lost link shows a red status-bar message for 8000 ms. Reconnection is
                        // handled by the timer and shows no message.
                        if(!status) {
                            var message = $"(M600){Internationalization.FindString("Legion.Mouse.Offline")} ";
                            MessageBus.Current.SendMessage<(string, Color, int)>(
                                (message, Color.FromRgb(255, 0, 0), 8000),
                                "NotifyOnlyStatusBarWithColor"
                            );
                        }
                    }
                    catch (Exception) { }
                    break;
            }
        }
        /// <summary>
        /// Asks for a sync read. The daemon's "/m600/sync" reply goes through OnMessage into
        /// ProcessProfileFlash, which loads the profile list.
        /// </summary>
        public override void OnDeviceConnected() {
            Locator.Current.GetService<IDeamonClient>().SendMessageWithoutStatus(new PrimitiveMessage() { Schema = "pipe-1.0", Path = "/m600/sync", Method = Method.Read, Session = Device.Session });
            Bus.SendMessage((true, 0), "OnFwCheck");
        }

        /// <summary>
        /// Only tells the device which profile slot to use; the stored configuration is not
        /// changed.
        /// </summary>
        public void SetAndWriteProfileSelectedPacket(byte selected) {
            var Daemon = Locator.Current.GetService<IDeamonClient>();
            var param2 = new JObject(new JProperty("selected_profile_id", selected));
            Daemon.SendMessage(new PrimitiveMessage() {
                Schema = "pipe-1.0",
                Path = "/m600/set_current_profile_id",
                Method = Method.Write,
                Session = Device.Session,
                Content = param2
            }, 1000);
        }

        /// <summary>
        /// Stops battery polling and removes the per-device registration made in the constructor.
        /// The connection timer is not stopped here.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            if (batteryTimer != null)
            {
                batteryTimer.Stop();
            }

            Locator.CurrentMutable.UnregisterAll<ActiveDeviceButtonAction>(Device.DevicePath);
        }

        /// <summary>
        /// Clears local state first (profiles, configuration, macros and the colour database file),
        /// then asks the device to reset. Any profiles it held are therefore gone locally even if
        /// the daemon call fails.
        /// </summary>
        public override void RestoreToFactory() {
            // Purge all profiles and configurations.
            ProfilesCollection.DeleteMany(_ => true);
            CurrentConfiguration.Delete();
            CurrentConfiguration = null;
            CurrentMacroManager.Restory();
            File.Delete(CommonPath.GetFilePath("legion_user_M600_color.db"));
            // Call daemon to purge profile in device
            var Client = Splat.Locator.Current.GetService<IDeamonClient>();
            var param = new JObject();
            Client.SendMessage(new PrimitiveMessage() { Schema = "pipe-1.0", Path = "/m600/restore_factory", Method = Method.Write, Session = Device.Session, Content = param }, 1000);
        }

        public override System.Windows.Media.ImageSource GetDeviceIcon() {
            System.Windows.Media.ImageSource ic = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Module/M600/Media/DeviceIcon.png", UriKind.Relative));
            return ic;
        }

        /// <summary>
        /// Every command built here ends in the "ChangeKeyAction" bus message. The constructor
        /// forwards that message with the selected profile, so menu items never write to the device
        /// directly.
        /// </summary>
        public override ObservableCollection<Control> GenerateKeyActionContextMenu(IDeviceButtonAction deviceButtonAction) {
            var KeyActionCommand = ReactiveCommand.Create<(IDeviceButtonAction, IBareButtonAction), Unit>(
                param => {
                    Bus.SendMessage(param, "ChangeKeyAction");
                    return Unit.Default;
                }
             );

            var DefaultCommand = ReactiveCommand.Create<IDeviceButtonAction, Unit>(
                param => {
                    Bus.SendMessage((param, param.DefaultAction), "ChangeKeyAction");
                    return Unit.Default;
                }
             );

            var DisableCommand = ReactiveCommand.Create<IDeviceButtonAction, Unit>(
                param => {
                    Bus.SendMessage((param, (IBareButtonAction)new MouseButtonAction(MouseButtonAction.Disable1)), "ChangeKeyAction");
                    return Unit.Default;
                }
             );
            var DisableItem = MenuUtility.Create(Internationalization.FindString("Legion.Action.Disable"), deviceButtonAction, DisableCommand);
            // When the button's default is already one of the two disable codes, "Disable" reuses
            // that exact code, so disabling matches the default instead of using Disable1.
            if (deviceButtonAction.DefaultAction is MouseButtonAction Action && (Action.Scancode == MouseButtonAction.Disable1 || Action.Scancode == MouseButtonAction.Disable2)) {
                var DefaultDisableCommand = ReactiveCommand.Create<IDeviceButtonAction, Unit>(
                    param => {
                        Bus.SendMessage((param, (IBareButtonAction)new MouseButtonAction(Action.Scancode)), "ChangeKeyAction");
                        return Unit.Default;
                    }
                 );
                DisableItem = MenuUtility.Create(Internationalization.FindString("Legion.Action.Disable"), deviceButtonAction, DefaultDisableCommand);
            }

            var ContextMenu = new ObservableCollection<Control> {
                    MenuUtility.CreateSubmenu(Internationalization.FindString("Legion.Macro"), CurrentMacroManager.GenerateContextMenuItems(deviceButtonAction, KeyActionCommand)),
                    MenuUtility.CreateSubmenu(Internationalization.FindString("Legion.Mouse"), this.LoadMouse(deviceButtonAction, KeyActionCommand)),
                    MenuUtility.CreateSubmenu(Internationalization.FindString("Legion.Media"), this.LoadMedia(deviceButtonAction, KeyActionCommand)),
                    DisableItem,
                    MenuUtility.Create(Internationalization.FindString("Legion.RestoreToDefault"), deviceButtonAction, DefaultCommand),
            };
            return ContextMenu;
        }

        public override void RenameProfile(IRoutableDeviceProfile current, string name) {
            if (current.Detail is ProfileViewModel profile) {
                profile.ProfileRaw.ProfileName = name;
                profile.ProfileRaw.Updata();
            }
        }

        /// <summary>
        /// A new profile starts from DefaultProfile.Raw with an empty macro list. It is saved at
        /// once but not sent to the device.
        /// </summary>
        public override IRoutableDeviceProfile CreateProfile(string name) {
            var prof = new ProfileRaw {
                ProfileName = name,
                ProfileRawPacket = DefaultProfile.Raw,
                ProfileMacroData = new System.Collections.Generic.List<byte[]>(),
            };
            BaseModel.EnableOpeartion(ProfilesCollection, prof);
            prof.Upsert();
            return new DeviceProfileItemViewModel(this, new ProfileViewModel(prof, this, Device), name,
                DeviceViewModel.SelectProfileCommand,
                DeviceViewModel.DeleteProfileCommand,
                DeviceViewModel.RenameProfileCommand);
        }

        /// <summary>
        /// Counts whole 64-unit blocks, rounded down: 130 gives 2 and 63 gives 0.
        /// </summary>
        protected int PackageCount(int count) {
            return (int)Math.Floor(count / 64.0);
        }

        /// <summary>
        /// Makes the profile active in the configuration before sending it, so a later sync
        /// re-sends this one. The timeout grows by 2000 ms per macro: 3 macros give 8000 ms, or
        /// 6400 ms on a wired device.
        /// </summary>
        public override void WriteCurrentProfileToDevice(IRoutableDeviceProfile profile) {
            if (profile.Detail is ProfileViewModel detail) {
                var Daemon = Locator.Current.GetService<IDeamonClient>();
                CurrentConfiguration.ActivedProfile = detail.ProfileRaw.Id;
                CurrentConfiguration.Upsert();
                var profileData = Convert.ToBase64String(detail.ProfileRaw.ProfileRawPacket);
                var param = new JObject(new JProperty("profile_packet", profileData),
                                        new JProperty("profile_macro", detail.ProfileRaw.ProfileMacroData));
                var timeout = 2000;
                if (detail.ProfileRaw.ProfileMacroData != null) {
                    timeout += detail.ProfileRaw.ProfileMacroData.Count * 2000;
                }
                Daemon.SendMessage(
                    new PrimitiveMessage() { Schema = "pipe-1.0", Path = "/m600/send_profile", Session = Device.Session, Content = param }, (int)(timeout * ratio));
            }
        }

        /// <summary>
        /// Removes the stored row first. If the deleted profile was selected, the first other
        /// profile in the list becomes current and is written to the device, so the device never
        /// keeps a deleted profile active.
        /// </summary>
        public override void DeleteProfile(IRoutableDeviceProfile profile) {
            if (profile.Detail is ProfileViewModel detail) {
                detail.ProfileRaw.Delete();
            }
            if (profile == DeviceViewModel.GetSelectedProfile()) {
                IRoutableDeviceProfile CurrentProfile = DeviceViewModel.Profiles.FirstOrDefault(x => x != profile);
                DeviceViewModel.SetCurrentProfile(CurrentProfile);
                this.WriteCurrentProfileToDevice(CurrentProfile);
            }
        }
    }
}
