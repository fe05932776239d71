/*
 * Connects an M300 device to the application by turning UI bus messages into "pipe-1.0" messages
 * sent to the daemon client, and daemon replies back into view-model updates. InitDeviceClient
 * must run first: it registers a lazily opened LiteDB file under the contract "M300", which the
 * constructor later resolves by the device's model name. The constructor loads the stored
 * configuration and profiles, then wires the bus listeners. OnDeviceConnected asks the device for
 * a sync. The reply arrives in OnMessage, and ProcessProfile reconciles the device's profile with
 * the stored active one before filling the profile list on the UI thread.
 */
using Galbetor.Database;
using Galbetor.Database.Macro;
using Galbetor.Module.Common.KeyboardMouse;
using Galbetor.Module.M300.Protocol;
using Galbetor.Module.M300.Protocol.Layout.Mutation;
using Galbetor.Service;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyAction.Mouse;
using Galbetor.UI.Macro;
using Galbetor.UI.Menu;
using Galbetor.UI.Navigation;
using Galbetor.Utility;
using Legion.Pelvevo;
using LiteDB;
using Newtonsoft.Json.Linq;
using NLog;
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
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Galbetor.Module.M300
{
    public class DeviceClient : BaseDeviceClient
    {
        public static string SupportedDeviceModule()
        {
            return "M300";
        }

        /// <summary>
        /// One logger shared by every M300 client instance.
        /// </summary>
        private static NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Registered lazily, so the database file at the resolved path is opened on first
        /// resolution rather than here. The contract key is the module name, and the constructor
        /// resolves it by Device.ModelName, so the lookup only succeeds when that model name is
        /// "M300".
        /// </summary>
        public static void InitDeviceClient()
        {
            string Path = CommonPath.GetFilePath("legion_user_M300.db");
            Logger.Trace("M300 database file at: {0}", Path);
            Locator.CurrentMutable.RegisterLazySingleton(() => new LiteDatabase(Path), SupportedDeviceModule());
        }

        /// <summary>
        /// Persisted profiles; each record holds the raw profile packet plus its macro data and is
        /// the source of truth that ProcessProfile pushes to the device.
        /// </summary>
        ILiteCollection<ProfileRaw> ProfilesCollection;
        LiteDatabase CurrentDatabase;
        /// <summary>
        /// The first document of the Configuration collection; it holds the Id of the active
        /// profile used by sync, write and delete.
        /// </summary>
        Configuration CurrentConfiguration;

        /// <summary>
        /// 0x0FFFFFFF is 268,435,455 profiles.
        /// </summary>
        public override int ProfileCountLimitation => 0x0FFFFFFF;

        /// <summary>
        /// Builds the six media entries in a fixed order (play/pause, previous, next, volume up,
        /// volume down, mute); each entry runs Command with the target button and the chosen
        /// action.
        /// </summary>
        protected ObservableCollection<Control> LoadMedia(IDeviceButtonAction deviceButtonAction, ReactiveCommand<(IDeviceButtonAction deviceButtonAction, IBareButtonAction bareButtonAction), Unit> Command)
        {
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
        /// Builds the mouse submenu: left, right, middle, DPI switch, then XButton2 before
        /// XButton1, all routed through the same Command.
        /// </summary>
        protected ObservableCollection<Control> LoadMouse(IDeviceButtonAction deviceButtonAction, ReactiveCommand<(IDeviceButtonAction deviceButtonAction, IBareButtonAction bareButtonAction), Unit> Command)
        {
            return new ObservableCollection<Control>
            {
	            MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.Left), Command),
	            MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.Right), Command),
	            MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.Middle), Command),
	            MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButtonAction.DPISwitch), Command),
	            MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.XButton2), Command),
	            MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.XButton1), Command),
            };
        }

        /// <summary>
        /// Read only by the "CanSetLeftButton" message in the constructor; no assignment appears in
        /// this class.
        /// </summary>
        protected int LeftButton;

        public DeviceClient(PrimitiveDevice device) : base(device)
        {
            CurrentDatabase = Locator.Current.GetService<LiteDatabase>(Device.ModelName);
            ILiteCollection<Configuration> ConfigurationCollection = CurrentDatabase.GetCollection<Configuration>();
            // Uses the first stored configuration, or a fresh one when the collection is empty, so
            // there is one configuration per database.
            CurrentConfiguration = ConfigurationCollection.FindAll().FirstOrDefault();
            if (CurrentConfiguration == null) CurrentConfiguration = new Configuration();
            // Binds the configuration to its collection so that the Upsert, Updata and Delete
            // calls used below persist it.
            BaseModel.EnableOpeartion<Configuration>(ConfigurationCollection, CurrentConfiguration);
            // Upsert saves a new configuration immediately, so later Updata calls operate on an
            // existing record.
            CurrentConfiguration.Upsert();
            ProfilesCollection = CurrentDatabase.GetCollection<ProfileRaw>();
            CurrentMacroManager = new MacroManager(this, CurrentDatabase.GetCollection<MacroModel>());
            NotifyKeyActionContextMenuChange();
            Bus.SendMessage(LeftButton > 1, "CanSetLeftButton");
            // Keyed by the device path, so each connected device gets its own active-button state;
            // Dispose unregisters it with the same key.
            Locator.CurrentMutable.RegisterLazySingleton(() => new ActiveDeviceButtonAction(), Device.DevicePath);
            // The daemon client is resolved once and captured by every listener below. Each
            // subscription is added to Disposables so Dispose stops all bus handling for this
            // device.
            IDeamonClient Client = Locator.Current.GetService<IDeamonClient>();
            Bus.Listen<string>("WriteLightingPacket").Subscribe((lighting) =>
            {
                JObject data = new JObject(new JProperty("lighting_data", lighting));
	            Client.SendMessage(new PrimitiveMessage
	            {
		            Schema = "pipe-1.0",
		            Path = "/m300/lighting",
		            Method = Method.Write,
		            Session = Device.Session,
		            Content = data,
	            });
            }).DisposeWith(Disposables);
            // Menu commands post "ChangeKeyAction" without knowing the profile; this listener
            // attaches the currently selected profile and forwards the result as
            // "ProfileChangeKeyAction".
            Bus.Listen<(IDeviceButtonAction deviceButtonAction, IBareButtonAction bareButtonAction)>("ChangeKeyAction").Subscribe((param) =>
            {
	            Bus.SendMessage((DeviceViewModel.GetSelectedProfile(), param.deviceButtonAction, param.bareButtonAction), "ProfileChangeKeyAction");
            }).DisposeWith(Disposables);
            Bus.Listen<int>("WriteDPIMaxLevelPacket").Subscribe((max_level) =>
            {
	            JObject data = new JObject(new JProperty("max_level", max_level));
	            Client.SendMessage(new PrimitiveMessage
	            {
		            Schema = "pipe-1.0",
		            Path = "/m300/set_dpi_max_level",
		            Method = Method.Write,
		            Session = Device.Session,
		            Content = data,
	            });
            }).DisposeWith(Disposables);
            Bus.Listen<int>("WriteDPIActiveIndexPacket").Subscribe((active) =>
            {
	            JObject data = new JObject(new JProperty("active_level", active));
	            Client.SendMessage(new PrimitiveMessage
	            {
		            Schema = "pipe-1.0",
		            Path = "/m300/set_dpi_active_index",
		            Method = Method.Write,
		            Session = Device.Session,
		            Content = data,
	            });
            }).DisposeWith(Disposables);
            // Tuple layout is (DPI level index, x value, y value), sent as "index", "x" and "y".
            Bus.Listen<(int, int, int)>("WritePerformanceValuePacket").Subscribe((DPI) =>
            {
	            JObject data = new JObject(new JProperty("index", DPI.Item1), new JProperty("x", DPI.Item2), new JProperty("y", DPI.Item3));
	            Client.SendMessage(new PrimitiveMessage
	            {
		            Schema = "pipe-1.0",
		            Path = "/m300/set_dpi_value",
		            Method = Method.Write,
		            Session = Device.Session,
		            Content = data,
	            });
            }).DisposeWith(Disposables);
            Bus.Listen<int>("WriteReportRatePacket").Subscribe((report_rate) =>
            {
	            JObject data = new JObject(new JProperty("report_rate", report_rate));
	            Client.SendMessage(new PrimitiveMessage
	            {
		            Schema = "pipe-1.0",
		            Path = "/m300/set_report_rate",
		            Method = Method.Write,
		            Session = Device.Session,
		            Content = data,
	            });
            }).DisposeWith(Disposables);
            // Tuple layout is (key_data string, key index). The timeout doubles for long payloads:
            // a 64-character key_data keeps 1000, while 65 characters gives 2000.
            Bus.Listen<(string, int)>("WriteActionPacket").Subscribe((act) =>
            {
	            JObject data = new JObject(new JProperty("key_index", act.Item2), new JProperty("key_data", act.Item1));
	            int timeout = 1000;
	            if (act.Item1.Length > 64) timeout = 2000;
	            Client.SendMessage(new PrimitiveMessage
	            {
		            Schema = "pipe-1.0",
		            Path = "/m300/set_keyaction",
		            Method = Method.Write,
		            Session = Device.Session,
		            Content = data,
	            }, timeout);
            }).DisposeWith(Disposables);
            // Tells the UI that profiles may be deleted on this device.
            Bus.SendMessage(true, "CanDeleteProfile");
        }

        /// <summary>
        /// Handles the "/m300/sync" reply: "profiles" is a base64 string, and "macros" is an
        /// optional list of base64 strings. A missing "macros" key yields an empty list rather than
        /// an error.
        /// </summary>
        protected void ProcessProfile(PrimitiveMessage response)
        {
            JObject obj = response.Content as JObject;
            byte[] profile = Convert.FromBase64String(obj["profiles"].ToString());
            JToken macrosToken = obj["macros"];
            List<byte[]> macrosBytes = new List<byte[]>();
            if (macrosToken != null)
            {
                List<string> macros = obj["macros"].ToObject<List<string>>();
                foreach (string macro in macros)
                {
                    macrosBytes.Add(Convert.FromBase64String(macro));
                }
            }
            SyncPacket packet = new SyncPacket(Device, profile, macrosBytes);

            // If the stored active Id is null or no longer matches a record, the fallback below
            // creates a default profile and makes it active.
            ProfileRaw currentRaw = null;
            if (CurrentConfiguration.ActivedProfile != null)
                currentRaw = ProfilesCollection.FindById(CurrentConfiguration.ActivedProfile);
            if (currentRaw == null)
            {
                Logger.Error("M300 database is broken");
                currentRaw = new ProfileRaw
                {
                    ProfileName = string.Format("{0} 1", Internationalization.FindString("Legion.Profile")),
                    ProfileRawPacket = DefaultProfile.Raw,
                };
                // Insert runs before reading currentRaw.Id so the new record's Id is available to
                // store as the active profile.
                ProfilesCollection.Insert(currentRaw);
                CurrentConfiguration.ActivedProfile = currentRaw.Id;
                CurrentConfiguration.Updata();
            }
            // The device's first profile is compared with the stored active one; on a mismatch the
            // stored copy wins and is sent to the device, so the database overrides device state
            // at connect time.
            if (!currentRaw.CompareWith(packet.Profiles[0].ProfileRawPacket, packet.Profiles[0].ProfileMacroData))
            {
                IDeamonClient Client = Locator.Current.GetService<IDeamonClient>();
                string current = Convert.ToBase64String(currentRaw.ProfileRawPacket);
                JObject data = new JObject(new JProperty("profile_packet", current), new JProperty("profile_macro", currentRaw.ProfileMacroData));

	            Client.SendMessage(new PrimitiveMessage
	            {
		            Schema = "pipe-1.0",
		            Path = "/m300/send_profile",
		            Session = Device.Session,
		            Content = data,
	            });
            }
            // Stays null if no stored record matches the active Id, and SetCurrentProfile then
            // receives null.
            IRoutableDeviceProfile CurrentProfile = null;
            foreach (ProfileRaw raw in ProfilesCollection.FindAll())
            {
                BaseModel.EnableOpeartion<ProfileRaw>(ProfilesCollection, raw);
                DeviceProfileItemViewModel item = new DeviceProfileItemViewModel(this,
                    new ProfileViewModel(raw, this, Device),
                    raw.ProfileName, DeviceViewModel.SelectProfileCommand,
                    DeviceViewModel.DeleteProfileCommand, DeviceViewModel.RenameProfileCommand);
                if (raw.Id == CurrentConfiguration.ActivedProfile)
                {
                    CurrentProfile = item;
                }
                // Profiles is a UI-bound collection, so each add is marshalled to the main thread;
                // the view models themselves are built on the calling thread.
                Scheduler.Schedule(RxApp.MainThreadScheduler, () =>
                {
                    DeviceViewModel.Profiles.Add(item);
                });
            }
            // Scheduled after all the adds so the current profile is set and loading is signalled
            // once the list has been queued.
            Scheduler.Schedule(RxApp.MainThreadScheduler, () =>
            {
                DeviceViewModel.SetCurrentProfile(CurrentProfile);
                DeviceViewModel.ProfileLoadded();
            });
        }

        /// <summary>
        /// Dispatches daemon replies by path. Any exception in a handler is caught and discarded,
        /// so a malformed payload leaves the UI unchanged.
        /// </summary>
        protected override void OnMessage(PrimitiveMessage response)
        {
            switch (response.Path)
            {
	            case "/m300/sync":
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
	            // Matched only so that this path is accepted without any action.
	            case "/m300/current_profile":
		            break;
	            case "/m300/DPIchanged":
	            {
		            try
		            {
			            JContainer data = response.Content;
			            // Reads "profile_id", "index", "x" and "y" from the payload. The message
			            // sent carries the currently selected profile with index, x and y.
			            int index = data["profile_id"].ToObject<int>();
			            int selected_index = data["index"].ToObject<int>();
			            int x = data["x"].ToObject<int>();
			            int y = data["y"].ToObject<int>();
			            Bus.SendMessage((DeviceViewModel.GetSelectedProfile(), selected_index, x, y), "OnCurrentProfileIndexChanged");
		            }
		            catch (Exception)
		            {
		            }

		            break;
	            }
            }
        }

        /// <summary>
        /// Starts the connect sequence; the reply comes back through OnMessage as "/m300/sync" and
        /// triggers ProcessProfile.
        /// </summary>
        public override void OnDeviceConnected()
        {
            IDeamonClient Client = Locator.Current.GetService<IDeamonClient>();
            Client.SendMessageWithoutStatus(new PrimitiveMessage
            {
	            Schema = "pipe-1.0",
	            Path = "/m300/sync",
	            Method = Method.Read,
	            Session = Device.Session
            });
        }

        /// <summary>
        /// Runs the base disposal, then ends the bus subscriptions, then removes the per-device
        /// ActiveDeviceButtonAction registered in the constructor.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Disposables.Dispose();
            Locator.CurrentMutable.UnregisterAll<ActiveDeviceButtonAction>(Device.DevicePath);
        }

        /// <summary>
        /// Clears the local state (all profiles, the configuration and macros), deletes the
        /// separate color database file, then asks the device to restore its own defaults with an
        /// empty payload. CurrentConfiguration is null after this call.
        /// </summary>
        public override void RestoreToFactory()
        {
            ProfilesCollection.DeleteMany(_ => true);
            CurrentConfiguration.Delete();
            CurrentConfiguration = null;
            CurrentMacroManager.Restory();
            File.Delete(CommonPath.GetFilePath("legion_user_M300_color.db"));
            IDeamonClient Client = Locator.Current.GetService<IDeamonClient>();
            JObject data = new JObject();
	        Client.SendMessage(new PrimitiveMessage
	        {
		        Schema = "pipe-1.0",
		        Path = "/m300/restore_factory",
		        Method = Method.Write,
		        Session = Device.Session,
		        Content = data,
	        });
        }

        public override ImageSource GetDeviceIcon()
        {
            return new BitmapImage(new Uri("/Module/M300/Media/DeviceIcon.png", UriKind.Relative));
        }

        /// <summary>
        /// Every menu path ends in a "ChangeKeyAction" bus message, which the constructor's
        /// listener turns into a change on the selected profile. The menu order is Macro, Mouse,
        /// Media, Disable, then Restore to default.
        /// </summary>
        public override ObservableCollection<Control> GenerateKeyActionContextMenu(IDeviceButtonAction deviceButtonAction)
        {
            ReactiveCommand<(IDeviceButtonAction deviceButtonAction, IBareButtonAction bareButtonAction), Unit> Command = ReactiveCommand.Create<(IDeviceButtonAction deviceButtonAction, IBareButtonAction bareButtonAction), Unit>((param) =>
            {
	            Bus.SendMessage(param, "ChangeKeyAction");
	            return Unit.Default;
            });
            // Restore to default sends the button's own DefaultAction back as the new action.
            ReactiveCommand<IDeviceButtonAction, Unit> DefaultCommand = ReactiveCommand.Create<IDeviceButtonAction, Unit>((param) =>
            {
	            Bus.SendMessage((param, param.DefaultAction), "ChangeKeyAction");
	            return Unit.Default;
            });
            ReactiveCommand<IDeviceButtonAction, Unit> DisableCommand = ReactiveCommand.Create<IDeviceButtonAction, Unit>((param) =>
            {
	            Bus.SendMessage((param, (IBareButtonAction) new MouseButtonAction(MouseButtonAction.Disable1)), "ChangeKeyAction");
	            return Unit.Default;
            });
            Control DisableItem = MenuUtility.Create(Internationalization.FindString("Legion.Action.Disable"), deviceButtonAction, DisableCommand);
            // A button whose default is already a disable code (Disable1 or Disable2) gets a
            // Disable item that reuses that exact code. Other buttons are always disabled with
            // Disable1.
            if (deviceButtonAction.DefaultAction is MouseButtonAction MBAction)
                if (MBAction.Scancode == MouseButtonAction.Disable1 || MBAction.Scancode == MouseButtonAction.Disable2)
                {
	                ReactiveCommand<IDeviceButtonAction, Unit> DefaultDisableCommand = ReactiveCommand.Create<IDeviceButtonAction, Unit>((param) =>
	                {
		                Bus.SendMessage((param, (IBareButtonAction) new MouseButtonAction(MBAction.Scancode)), "ChangeKeyAction");
		                return Unit.Default;
	                });
	                DisableItem = MenuUtility.Create(Internationalization.FindString("Legion.Action.Disable"), deviceButtonAction, DefaultDisableCommand);
                }

            return new ObservableCollection<Control>
            {
	            MenuUtility.CreateSubmenu(Internationalization.FindString("Legion.Macro"), CurrentMacroManager.GenerateContextMenuItems(deviceButtonAction, Command)),
	            MenuUtility.CreateSubmenu(Internationalization.FindString("Legion.Mouse"), LoadMouse(deviceButtonAction, Command)),
	            MenuUtility.CreateSubmenu(Internationalization.FindString("Legion.Media"), LoadMedia(deviceButtonAction, Command)),
	            DisableItem,
	            MenuUtility.Create(Internationalization.FindString("Legion.RestoreToDefault"), deviceButtonAction, DefaultCommand),
            };
        }

        /// <summary>
        /// Only profiles backed by a ProfileViewModel are renamed; others are silently ignored. The
        /// new name is persisted through Updata.
        /// </summary>
        public override void RenameProfile(IRoutableDeviceProfile current, string name)
        {
            if (current.Detail is ProfileViewModel profile)
            {
                profile.ProfileRaw.ProfileName = name;
                profile.ProfileRaw.Updata();
            }
        }

        /// <summary>
        /// A new profile starts from DefaultProfile.Raw with an empty macro list and is upserted at
        /// once, so it survives restarts even before it is written to the device.
        /// </summary>
        public override IRoutableDeviceProfile CreateProfile(string name)
        {
            ProfileRaw raw = new ProfileRaw
            {
	            ProfileName = name,
	            ProfileRawPacket = DefaultProfile.Raw,
	            ProfileMacroData = new List<byte[]>()
            };
            BaseModel.EnableOpeartion<ProfileRaw>(ProfilesCollection, raw);
            raw.Upsert();
            return new DeviceProfileItemViewModel(this, new ProfileViewModel(raw, this, Device), name, DeviceViewModel.SelectProfileCommand,
	            DeviceViewModel.DeleteProfileCommand, DeviceViewModel.RenameProfileCommand);
        }

        /// <summary>
        /// The active Id is persisted before sending, so the next sync compares the device against
        /// this profile.
        /// </summary>
        public override void WriteCurrentProfileToDevice(IRoutableDeviceProfile profile)
        {
            if (profile.Detail is ProfileViewModel profileRaw)
            {
                IDeamonClient Client = Locator.Current.GetService<IDeamonClient>();
                CurrentConfiguration.ActivedProfile = profileRaw.ProfileRaw.Id;
                CurrentConfiguration.Upsert();

                // Write current profile
                string current = Convert.ToBase64String(profileRaw.ProfileRaw.ProfileRawPacket);
                JObject data = new JObject(new JProperty("profile_packet", current), new JProperty("profile_macro", profileRaw.ProfileRaw.ProfileMacroData));
                // The timeout grows with the macro count: 1500 base plus 1500 per macro. For
                // example, 3 macros give 1500 + 3 × 1500 = 6000.
                int timeout = 1500;
                if (profileRaw.ProfileRaw.ProfileMacroData != null)
                {
                    timeout += profileRaw.ProfileRaw.ProfileMacroData.Count * 1500;
                }
                Client.SendMessage(new PrimitiveMessage
                {
	                Schema = "pipe-1.0",
	                Path = "/m300/send_profile",
	                Session = Device.Session,
	                Content = data,
                }, timeout);
            }
        }

        /// <summary>
        /// The stored record is deleted first. If the profile was selected, the first other profile
        /// in the list becomes current and is written to the device, so the device never keeps a
        /// deleted profile active.
        /// </summary>
        public override void DeleteProfile(IRoutableDeviceProfile profile)
        {
            if (profile.Detail is ProfileViewModel viewModel) viewModel.ProfileRaw.Delete();
            if (profile == DeviceViewModel.GetSelectedProfile())
            {
                IRoutableDeviceProfile newSelect = DeviceViewModel.Profiles.FirstOrDefault(x => x != profile);
                DeviceViewModel.SetCurrentProfile(newSelect);
                WriteCurrentProfileToDevice(newSelect);
            }
        }
    }
}
