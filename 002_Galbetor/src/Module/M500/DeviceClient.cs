/*
 * Connects one M500 mouse to the settings UI. It keeps configuration, saved profiles and macros in
 * a per-model LiteDB database and turns UI requests into "pipe-1.0" messages to the daemon client.
 * InitDeviceClient must run first so the constructor can resolve the database. The constructor
 * then wires message-bus listeners, and each one forwards one kind of setting to a fixed
 * "/m500/..." path. OnDeviceConnected asks for a sync, whose reply reaches ProcessProfile through
 * OnMessage and builds the profile list: the three onboard slots come first and the saved profiles
 * follow. All saved profiles share hardware slot 3, whose last known content is cached in Profile3
 * so it is resent only when it differs.
 */
using Legion.Pelvevo;
using LiteDB;
using Galbetor.Database;
using Galbetor.Database.Macro;
using Galbetor.Module.Common.KeyboardMouse;
using Galbetor.Module.M500.Protocol;
using Galbetor.Module.M500.Protocol.Layout.Mutation;
using Galbetor.Service;
using Galbetor.UI;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyAction.Mouse;
using Galbetor.UI.Macro;
using Galbetor.UI.Menu;
using Galbetor.UI.Mouse;
using Galbetor.UI.Navigation;
using Galbetor.UI.Profile;
using Galbetor.Utility;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Galbetor.Module.M500
{
    /// <summary>
    /// Bus subscriptions made in the constructor are added to Disposables and end when Dispose
    /// runs.
    /// </summary>
    public class DeviceClient : BaseDeviceClient
    {
        private readonly static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Profiles saved on the PC rather than on the mouse; each is shown with hardware slot 3
        /// and, unlike the onboard slots, can be renamed and deleted.
        /// </summary>
        private ILiteCollection<ProfileRaw> ProfilesCollection;

        private LiteDatabase CurrentDatabase;

        /// <summary>
        /// The single stored configuration record; ActivedProfile holds the Id of the saved profile
        /// last written to slot 3, or null while an onboard slot is in use.
        /// </summary>
        private Configuration CurrentConfiguration;

        /// <summary>
        /// Content last known to be in hardware slot 3: first taken from the sync reply, then
        /// replaced on each write of a saved profile, so an unchanged profile is not sent again.
        /// </summary>
        private ProfileRaw Profile3;

        private int LeftButton;

        /// <summary>
        /// Also serves as the contract name under which the database is registered in
        /// InitDeviceClient.
        /// </summary>
        public static string SupportedDeviceModule()
        {
            return "M500";
        }

        public static void InitDeviceClient()
        {
            string Path = CommonPath.GetFilePath("legion_user_m500.db");
            Logger.Trace("M500 database file at: {0}", Path);

            // Lazy registration: the LiteDatabase opens its file only when first resolved, which
            // the constructor does using the device's model name as the contract.
            Locator.CurrentMutable.RegisterLazySingleton(() => new LiteDatabase(Path), contract: SupportedDeviceModule());
        }

        public override int ProfileCountLimitation { get => 268435455; }

        /// <summary>
        /// LoadMedia
        ///
        /// 加载多媒体宏库
        /// </summary>
        protected ObservableCollection<Control> LoadMedia(IDeviceButtonAction deviceButtonAction, ReactiveCommand<(IDeviceButtonAction ButtonAction, IBareButtonAction MenuAction), Unit> Command)
        {
            // Each entry pairs the button being edited with one media action, and the shared
            // command receives both when the item is chosen.
            return new ObservableCollection<Control>
            {
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.PlayPause, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.PrevTrack, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.NextTrack, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.VolUp, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.VolDown, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.VolMute, Command),
            };
        }

        /// <summary>
        /// Builds the Mouse submenu; every entry shares the command passed in, so picking one
        /// publishes the (button, action) pair the same way the macro and media entries do.
        /// </summary>
        protected ObservableCollection<Control> LoadMouse(IDeviceButtonAction deviceButtonAction, ReactiveCommand<(IDeviceButtonAction ButtonAction, IBareButtonAction MenuAction), Unit> Command)
        {
            return new ObservableCollection<Control>
            {
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.Left), Command),
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.Right), Command),
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.Middle), Command),
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButtonAction.DPIUp), Command),
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButtonAction.DPIDown), Command),
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.XButton2), Command),
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.XButton1), Command),
            };
        }

        /// <summary>
        /// Runs once per connected device; the database must already be registered, and the
        /// subscriptions made here stay active until Dispose.
        /// </summary>
        public DeviceClient(PrimitiveDevice device) : base(device)
        {
            {
                CurrentDatabase = Locator.Current.GetService<LiteDatabase>(Device.ModelName);
                var ConfigurationCollection = CurrentDatabase.GetCollection<Configuration>();
                // Only the first stored Configuration is used; when the collection is empty a new
                // record is created and saved below.
                this.CurrentConfiguration = ConfigurationCollection.FindAll().FirstOrDefault();
                if (CurrentConfiguration == null)
                {
                    CurrentConfiguration = new Configuration();
                }
                // Called before Upsert so the record is bound to this collection when it is
                // written; stored profiles get the same treatment in ProcessProfile and
                // CreateProfile.
                ConfigurationCollection.EnableOpeartion(CurrentConfiguration);

                CurrentConfiguration.Upsert();

                ProfilesCollection = CurrentDatabase.GetCollection<ProfileRaw>();

                // Macros are stored in the same database file as profiles and configuration.
                CurrentMacroManager = new MacroManager(this, CurrentDatabase.GetCollection<MacroModel>(), true, true);

                NotifyKeyActionContextMenuChange();

                Bus.SendMessage(LeftButton > 1, "CanSetLeftButton");

                // Registered under the device path so several connected devices do not share one
                // instance; Dispose removes it again.
                Locator.CurrentMutable.RegisterLazySingleton(() => new ActiveDeviceButtonAction(), contract: Device.DevicePath);

                var Client = Locator.Current.GetService<IDeamonClient>();

                // Lighting data is passed on unchanged under lighting_data; the 1000 given with
                // this and the other writes is the timeout handed to SendMessage.
                Bus.Listen<string>("WriteLightingPacket").Subscribe(lighting =>
                {
                    var ___Data = new JObject(new JProperty("lighting_data", lighting));

                    Client.SendMessage(new PrimitiveMessage()
                    {
                        Schema = "pipe-1.0",
                        Path = "/m500/lighting",
                        Method = Method.Write,
                        Session = Device.Session,
                        Content = ___Data
                    }, 1000);
                }).DisposeWith(Disposables);

                // Menu choices from GenerateKeyActionContextMenu arrive here and are published
                // again with the profile currently selected in the UI, so the change applies to
                // whichever profile is shown at that moment.
                Bus.Listen<(IDeviceButtonAction param1, IBareButtonAction param2)>("ChangeKeyAction").Subscribe(param =>
                {
                    Bus.SendMessage((DeviceViewModel.GetSelectedProfile(), param.param1, param.param2), "ProfileChangeKeyAction");

                }).DisposeWith(Disposables);

                // Sends the number of DPI levels; the active level is sent separately through
                // WriteDPIActiveIndexPacket.
                Bus.Listen<int>("WriteDPIMaxLevelPacket").Subscribe(max_level =>
                {
                    var SentContent = new JObject(new JProperty("max_level", max_level));

                    Client.SendMessage(new PrimitiveMessage()
                    {
                        Schema = "pipe-1.0",
                        Path = "/m500/set_dpi_max_level",
                        Method = Method.Write,
                        Session = Device.Session,
                        Content = SentContent
                    }, 1000);
                }).DisposeWith(Disposables);

                Bus.Listen<int>("WriteDPIActiveIndexPacket").Subscribe(active =>
                {
                    var SentContent = new JObject(new JProperty("active_level", active));

                    Client.SendMessage(new PrimitiveMessage()
                    {
                        Schema = "pipe-1.0",
                        Path = "/m500/set_dpi_active_index",
                        Method = Method.Write,
                        Session = Device.Session,
                        Content = SentContent
                    }, 1000);
                }).DisposeWith(Disposables);

                // The tuple is (level index, x, y), so each DPI level carries separate horizontal
                // and vertical values.
                Bus.Listen<(int, int, int)>("WritePerformanceValuePacket").Subscribe(DPI =>
                {
                    var SentContent = new JObject(new JProperty("index", DPI.Item1), new JProperty("x", DPI.Item2), new JProperty("y", DPI.Item3));

                    Client.SendMessage(new PrimitiveMessage()
                    {
                        Schema = "pipe-1.0",
                        Path = "/m500/set_dpi_value",
                        Method = Method.Write,
                        Session = Device.Session,
                        Content = SentContent
                    }, 1000);
                }).DisposeWith(Disposables);

                // The report rate value is sent as received; no range check is done here.
                Bus.Listen<int>("WriteReportRatePacket").Subscribe(report_rate =>
                {
                    var SentContent = new JObject(new JProperty("report_rate", report_rate));

                    Client.SendMessage(new PrimitiveMessage()
                    {
                        Schema = "pipe-1.0",
                        Path = "/m500/set_report_rate",
                        Method = Method.Write,
                        Session = Device.Session,
                        Content = SentContent
                    }, 1000);
                }).DisposeWith(Disposables);

                // The tuple is (key data, key index). Key data longer than 64 characters gets a
                // 2000 timeout instead of 1000, e.g. a 100-character string waits twice as long as
                // a 40-character one.
                Bus.Listen<(string, int)>("WriteActionPacket").Subscribe(act =>
                {
                    var SentContent = new JObject(new JProperty("key_index", act.Item2),
                                                new JProperty("key_data", act.Item1));

                    int Tick = 1000;

                    if (act.Item1.Length > 64)
                    {
                        Tick = 2000;
                    }

                    Client.SendMessage(new PrimitiveMessage()
                    {
                        Schema = "pipe-1.0",
                        Path = "/m500/set_keyaction",
                        Method = Method.Write,
                        Session = Device.Session,
                        Content = SentContent
                    }, Tick);
                }).DisposeWith(Disposables);

                // Starts tuning on the device, then shows a modal window that stays open until the
                // /m500/surface_finished reply closes it in OnMessage.
                Bus.Listen<Unit>("WriteSurfaceTunningCommand").Subscribe(_ =>
                {
                    Client.SendMessage(new PrimitiveMessage()
                    {
                        Schema = "pipe-1.0",
                        Path = "/m500/start_surface_tuning",
                        Method = Method.Write,
                        Session = Device.Session,
                    }, 1000);

                    var TuningWindow = new SurfaceTuningWindow(this.Disposables)
                    {
                        Owner = System.Windows.Application.Current.MainWindow
                    };

                    // Registered under the device path so OnMessage can look up this exact window
                    // when the result arrives.
                    Locator.CurrentMutable.Register(() => TuningWindow, Device.DevicePath);

                    // ShowDialog blocks this subscriber until the window is closed.
                    TuningWindow.ShowDialog();
                }).DisposeWith(Disposables);
            }

            // Lets the UI offer profile deletion for this model.
            Bus.SendMessage(true, "CanDeleteProfile");
        }

        /// <summary>
        /// Handles the /m500/sync reply: decodes the base64 profile block and the optional list of
        /// base64 macros, fills DeviceViewModel.Profiles and picks the active entry. Missing or
        /// malformed fields throw, and OnMessage discards the exception.
        /// </summary>
        protected void ProcessProfile(PrimitiveMessage response)
        {
            JObject SyncRes = response.Content as JObject;

            byte[] ProfileData = Convert.FromBase64String(SyncRes["profiles"].ToString());

            List<byte[]> Macros = new List<byte[]>();

            if (SyncRes["macros"] != null)
            {
                foreach (var macro in SyncRes["macros"].ToObject<List<string>>())
                {
                    Macros.Add(Convert.FromBase64String(macro));
                }
            }

            SyncPacket NewPacket = new SyncPacket(Device, ProfileData, Macros);

            // Any count other than exactly four returns early and leaves the profile list
            // unchanged.
            if (NewPacket.Profiles.Count != 4)
            {
                return;
            }

            // Each view model gets its hardware slot 0 to 3; the one for slot 3 is built but not
            // listed, because saved profiles take that slot.
            var profile_models = new ProfileViewModel[] {
                    new ProfileViewModel(NewPacket.Profiles[0], this, Device, 0),
                    new ProfileViewModel(NewPacket.Profiles[1], this, Device, 1),
                    new ProfileViewModel(NewPacket.Profiles[2], this, Device, 2),
                    new ProfileViewModel(NewPacket.Profiles[3], this, Device, 3)
            };

            // Only the three onboard slots are listed, at positions 0 to 2, so a hardware index
            // from 0 to 2 can later be used directly as a list position.
            RxApp.MainThreadScheduler.Schedule(() =>
            {
                DeviceViewModel.Profiles.Add(new DeviceProfileItemViewModel(this, profile_models[0], string.Format("{0} {1}", Internationalization.FindString("Legion.OnboardProfile"), 1),
                                                                            DeviceViewModel.SelectProfileCommand));

                DeviceViewModel.Profiles.Add(new DeviceProfileItemViewModel(this, profile_models[1], string.Format("{0} {1}", Internationalization.FindString("Legion.OnboardProfile"), 2),
                                                                            DeviceViewModel.SelectProfileCommand));

                DeviceViewModel.Profiles.Add(new DeviceProfileItemViewModel(this, profile_models[2], string.Format("{0} {1}", Internationalization.FindString("Legion.OnboardProfile"), 3),
                                                                            DeviceViewModel.SelectProfileCommand));
            });

            // Remembers what slot 3 holds on the device so WriteCurrentProfileToDevice can skip
            // resending an identical saved profile.
            Profile3 = NewPacket.Profiles[3];

            // Scheduled after the onboard entries, so saved profiles follow them from position 3
            // on; each is bound to its collection so rename and delete can persist changes.
            RxApp.MainThreadScheduler.Schedule(() =>
            {
                foreach (var profile in ProfilesCollection.FindAll())
                {
                    ProfilesCollection.EnableOpeartion(profile);

                    DeviceViewModel.Profiles.Add(new DeviceProfileItemViewModel(this, new ProfileViewModel(profile, this, Device, 3), profile.ProfileName,
                                                                            DeviceViewModel.SelectProfileCommand,
                                                                            DeviceViewModel.DeleteProfileCommand,
                                                                            DeviceViewModel.RenameProfileCommand));
                }
            });

            // A remembered saved profile takes precedence over the slot the device reports as
            // current.
            if (CurrentConfiguration.ActivedProfile != null)
            {
                RxApp.MainThreadScheduler.Schedule(() =>
                {
                    IRoutableDeviceProfile Selector = null;
                    foreach (var Profile in DeviceViewModel.Profiles)
                    {
                        // Matched by database Id; the onboard entries have their own ProfileRaw
                        // objects from the sync packet.
                        if (Profile.Detail is ProfileViewModel view && view.ProfileRaw.Id == CurrentConfiguration.ActivedProfile)
                        {
                            Selector = Profile;
                            break;
                        }
                    }

                    if (Selector != null)
                    {
                        DeviceViewModel.SetCurrentProfile(Selector);
                        // Writing resends the profile only if it differs from the slot-3 content
                        // the sync reported, and then selects slot 3 on the device.
                        WriteCurrentProfileToDevice(DeviceViewModel.GetSelectedProfile());

                        DeviceViewModel.ProfileLoadded();
                    }
                    else
                    {
                        // The remembered profile no longer exists; if the device still runs slot
                        // 3, no listed entry matches its content, so the device is switched to
                        // slot 0 and the first entry is selected.
                        if (NewPacket.CurrentProfileIndex == 3)
                        {
                            SetAndWriteProfileSelectedPacket(0);
                            NewPacket.CurrentProfileIndex = 0;

                            DeviceViewModel.SetCurrentProfile(DeviceViewModel.Profiles[0]);
                            DeviceViewModel.ProfileLoadded();
                        }

                        // Clears the stale Id so the next sync does not look for the deleted
                        // profile again.
                        CurrentConfiguration.ActivedProfile = null;
                        CurrentConfiguration.Updata();
                    }
                });
            }
            else
            {
                RxApp.MainThreadScheduler.Schedule(() =>
                {
                    // Slot 3 without a remembered saved profile cannot be shown, so this falls
                    // back to slot 0: a reported index of 3 selects Profiles[0] and sends
                    // selected_profile_id 0.
                    if (NewPacket.CurrentProfileIndex == 3)
                    {
                        SetAndWriteProfileSelectedPacket(0);
                        NewPacket.CurrentProfileIndex = 0;

                        DeviceViewModel.SetCurrentProfile(DeviceViewModel.Profiles[0]);
                        DeviceViewModel.ProfileLoadded();
                    }
                    else
                    {
                        // An index from 0 to 2 maps straight to the onboard entry at the same list
                        // position.
                        DeviceViewModel.SetCurrentProfile(DeviceViewModel.Profiles[NewPacket.CurrentProfileIndex]);
                        DeviceViewModel.ProfileLoadded();
                    }
                });
            }
        }

        /// <summary>
        /// Called every time a packet for this device is received
        /// </summary>
        protected override void OnMessage(PrimitiveMessage response)
        {
            // Every case runs inside its own try and discards any exception, so a malformed reply
            // is dropped rather than passed back to the caller.
            switch (response.Path)
            {
                case "/m500/sync":
                    {
                        try
                        {
                            ProcessProfile(response);
                        }
                        catch (Exception)
                        {

                        }

                        break;
                    }
                case "/m500/current_profile":
                    {
                        try
                        {
                            var Data = response.Content;
                            // Read before scheduling, so a missing field is caught here and
                            // nothing is queued on the UI thread.
                            int CurrentProfileIndex = Data["currentProfile"].ToObject<int>();

                            RxApp.MainThreadScheduler.Schedule(() =>
                            {
                                // The index from the device is used directly as a list position.
                                // Any change made on the device also drops the saved-profile
                                // selection. Slot 3 holds the saved profile already selected, so
                                // it leaves the selection as it is.
                                if (CurrentProfileIndex == 3)
                                {
                                    return;
                                }
                                DeviceViewModel.SetCurrentProfile(DeviceViewModel.Profiles[CurrentProfileIndex]);
                                CurrentConfiguration.ActivedProfile = null;
                                CurrentConfiguration.Updata();
                            });
                        }
                        catch (Exception)
                        {

                        }

                        break;
                    }
                case "/m500/DPIchanged":
                    {
                        try
                        {
                            var Data = response.Content;
                            int profile_id = Data["profile_id"].ToObject<int>();
                            int index = Data["index"].ToObject<int>();
                            int x = Data["x"].ToObject<int>();
                            int y = Data["y"].ToObject<int>();

                            // Forwards the new level index and X/Y values together with the
                            // profile currently selected in the UI.
                            Bus.SendMessage((DeviceViewModel.GetSelectedProfile(), index, x, y), "OnCurrentProfileIndexChanged");
                        }
                        catch (Exception)
                        {

                        }

                        break;
                    }
                case "/m500/surface_finished":
                    {
                        try
                        {
                            // A thresh of -1 tells OnSurfaceTuningResult listeners that tuning
                            // failed; on success the device's thresh value is passed on.
                            int thresh = 0;

                            var Data = response.Content;
                            var status = Data["status"].ToObject<bool>();
                            // Taken and then unregistered, so the next tuning run registers its
                            // own new window under the same device path.
                            var tuning_dialog = Locator.Current.GetService<SurfaceTuningWindow>(Device.DevicePath);
                            Locator.CurrentMutable.UnregisterCurrent<SurfaceTuningWindow>(Device.DevicePath);

                            if (status)
                            {
                                thresh = Data["thresh"].ToObject<int>();
                            }
                            else
                            {
                                thresh = -1;
                            }

                            RxApp.MainThreadScheduler.Schedule(() =>
                            {
                                // Setting DialogResult closes the modal tuning window and lets its
                                // ShowDialog call in the constructor listener return.
                                tuning_dialog.DialogResult = true;

                                if (status)
                                {

                                    var result = new SurfaceResultWindow(Disposables)
                                    {
                                        Owner = System.Windows.Application.Current.MainWindow
                                    };

                                    result.ShowDialog();
                                }
                                else
                                {
                                    var win = new SurfaceFailedWindow(Disposables)
                                    {
                                        Owner = System.Windows.Application.Current.MainWindow
                                    };

                                    // Retry: publishing the command again repeats the
                                    // start-and-show sequence in the constructor listener.
                                    if (win.ShowDialog() == true)
                                    {
                                        Bus.SendMessage(Unit.Default, "WriteSurfaceTunningCommand");
                                    }
                                }
                            });

                            // Published immediately rather than on the main thread, so listeners
                            // can receive it before the result windows open.
                            Bus.SendMessage((DeviceViewModel.GetSelectedProfile(), thresh), "OnSurfaceTuningResult");
                        }
                        catch (Exception)
                        {

                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// The reply comes back through OnMessage as /m500/sync and is turned into the profile list
        /// by ProcessProfile.
        /// </summary>
        public override void OnDeviceConnected()
        {
            var Client = Locator.Current.GetService<IDeamonClient>();
            Client.SendMessageWithoutStatus(new PrimitiveMessage()
            {
                Schema = "pipe-1.0",
                Path = "/m500/sync",
                Method = Method.Read,
                Session = Device.Session
            });
        }

        /// <summary>
        /// Tells the device which hardware slot to run; 3 is the slot that holds the saved profile
        /// last sent.
        /// </summary>
        public void SetAndWriteProfileSelectedPacket(byte selected)
        {
            var Client = Locator.Current.GetService<IDeamonClient>();
            var data = new JObject(new JProperty("selected_profile_id", selected));

            Client.SendMessage(new PrimitiveMessage()
            {
                Schema = "pipe-1.0",
                Path = "/m500/set_current_profile_id",
                Method = Method.Write,
                Session = Device.Session,
                Content = data
            }, 1000);
        }

        /// <summary>
        /// Ends every bus subscription made in the constructor and removes this device's
        /// button-action registration.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Disposables.Dispose();
            Locator.CurrentMutable.UnregisterAll<ActiveDeviceButtonAction>(Device.DevicePath);
        }

        /// <summary>
        /// Clears the saved profiles, the stored configuration and the macros, deletes the colour
        /// database file, then asks the device itself to reset.
        /// </summary>
        public override void RestoreToFactory()
        {
            ProfilesCollection.DeleteMany(_ => true);

            CurrentConfiguration.Delete();
            CurrentConfiguration = null;

            CurrentMacroManager.Restory();

            // Colour settings are kept in a separate file from the database opened in
            // InitDeviceClient.
            File.Delete(CommonPath.GetFilePath("legion_user_M500_color.db"));

            var Client = Locator.Current.GetService<IDeamonClient>();
            var data = new JObject();

            Client.SendMessage(new PrimitiveMessage()
            {
                Schema = "pipe-1.0",
                Path = "/m500/restore_factory",
                Method = Method.Write,
                Session = Device.Session,
                Content = data
            }, 1000);
        }

        public override ImageSource GetDeviceIcon()
        {
            return new BitmapImage(new Uri("/Module/M500/Media/DeviceIcon.png", UriKind.Relative));
        }

        /// <summary>
        /// Both commands publish on ChangeKeyAction, which the constructor listener turns into
        /// ProfileChangeKeyAction for the selected profile.
        /// </summary>
        public override ObservableCollection<Control> GenerateKeyActionContextMenu(IDeviceButtonAction deviceButtonAction)
        {
            var KeyActionCommand = ReactiveCommand.Create<(IDeviceButtonAction ButtonAction, IBareButtonAction MenuAction), Unit>(param =>
            {
                Bus.SendMessage(param, "ChangeKeyAction");

                return Unit.Default;
            });

            var DefaultCommand = ReactiveCommand.Create<IDeviceButtonAction, Unit>(param =>
            {
                // The restore entry pairs the button with its own DefaultAction, so no separate
                // default table is needed here.
                Bus.SendMessage((param, param.DefaultAction), "ChangeKeyAction");

                return Unit.Default;
            });

            return new ObservableCollection<Control>
            {
                MenuUtility.CreateSubmenu(Internationalization.FindString("Legion.Macro"), CurrentMacroManager.GenerateContextMenuItems(deviceButtonAction, KeyActionCommand)),
                MenuUtility.CreateSubmenu(Internationalization.FindString("Legion.Mouse"), LoadMouse(deviceButtonAction,KeyActionCommand)),
                MenuUtility.CreateSubmenu(Internationalization.FindString("Legion.Media"), LoadMedia(deviceButtonAction,KeyActionCommand)),
                MenuUtility.Create(Internationalization.FindString("Legion.RestoreToDefault"), deviceButtonAction, DefaultCommand),
            };
        }

        /// <summary>
        /// Only entries backed by a ProfileViewModel are renamed, and Updata saves the new name to
        /// the database; nothing is sent to the device.
        /// </summary>
        public override void RenameProfile(IRoutableDeviceProfile current, string name)
        {
            if (current.Detail is ProfileViewModel view)
            {
                view.ProfileRaw.ProfileName = name;
                view.ProfileRaw.Updata();
            }
        }

        /// <summary>
        /// New profiles start from DefaultProfile.Raw with an empty macro list, are saved right
        /// away and use hardware slot 3 like every saved profile. Only the stored copy changes
        /// until the profile is selected and written.
        /// </summary>
        public override IRoutableDeviceProfile CreateProfile(string name)
        {
            var ProfileData = new ProfileRaw()
            {
                ProfileName = name,
                ProfileRawPacket = DefaultProfile.Raw,
                ProfileMacroData = new List<byte[]>()
            };

            ProfilesCollection.EnableOpeartion(ProfileData);

            ProfileData.Upsert();

            return new DeviceProfileItemViewModel(this, new ProfileViewModel(ProfileData, this, Device, 3), name,
                 DeviceViewModel.SelectProfileCommand,
                 DeviceViewModel.DeleteProfileCommand,
                 DeviceViewModel.RenameProfileCommand);
        }

        /// <summary>
        /// Onboard slots only need a slot change. A saved profile is remembered in the
        /// configuration, and its content is written to slot 3 when it differs from the cached
        /// Profile3, before the slot is selected.
        /// </summary>
        public override void WriteCurrentProfileToDevice(IRoutableDeviceProfile profile)
        {
            if (profile.Detail is ProfileViewModel view)
            {
                if (view.Profile.ProfileHardwareIndex != 3)
                {
                    CurrentConfiguration.ActivedProfile = null;
                    CurrentConfiguration.Upsert();
                }
                else
                {
                    var Client = Locator.Current.GetService<IDeamonClient>();

                    CurrentConfiguration.ActivedProfile = view.ProfileRaw.Id;
                    CurrentConfiguration.Upsert();

                    // Compares packet and macro data with the cached slot-3 content; equal content
                    // means the device already holds this profile.
                    if (!view.ProfileRaw.CompareWith(Profile3.ProfileRawPacket, Profile3.ProfileMacroData))
                    {
                        string ProfileDataStr = Convert.ToBase64String(view.ProfileRaw.ProfileRawPacket);

                        Profile3 = view.ProfileRaw;

                        var data = new JObject(new JProperty("profile_packet", ProfileDataStr), new JProperty("profile_macro", view.ProfileRaw.ProfileMacroData));

                        // The timeout grows with the macro count: 1500 plus 1500 per macro, e.g.
                        // three macros give 1500 + 3 × 1500 = 6000.
                        int timeout = 1500;

                        if (view.ProfileRaw.ProfileMacroData != null)
                        {
                            timeout += view.ProfileRaw.ProfileMacroData.Count * 1500;
                        }

                        Client.SendMessage(new PrimitiveMessage()
                        {
                            Schema = "pipe-1.0",
                            Path = "/m500/send_profile",
                            Session = Device.Session,
                            Content = data
                        }, timeout);
                    }
                    // Updated even when nothing was sent, so the cache follows the saved profile
                    // now meant for slot 3.
                    Profile3 = view.ProfileRaw;
                }

                // Selection is sent in every case, so the device always switches to the slot of
                // the chosen entry.
                SetAndWriteProfileSelectedPacket(view.Profile.ProfileHardwareIndex);
            }
        }

        /// <summary>
        /// Removes the stored profile; when it was the selected one, the first other entry is
        /// selected and written to the device.
        /// </summary>
        public override void DeleteProfile(IRoutableDeviceProfile profile)
        {
            if (profile.Detail is ProfileViewModel tag)
            {
                tag.ProfileRaw.Delete();
            }

            if (profile == DeviceViewModel.GetSelectedProfile())
            {
                // Skips only the deleted entry, so with the onboard slots listed first this is the
                // entry at position 0.
                var NextProfile = DeviceViewModel.Profiles.FirstOrDefault(x => x != profile);
                DeviceViewModel.SetCurrentProfile(NextProfile);
                WriteCurrentProfileToDevice(NextProfile);
            }
        }
    }
}
