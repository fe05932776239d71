/*
 * Connects one K500 keyboard to the app. It opens a LiteDB database for the keyboard's layout,
 * keeps profiles and a configuration record there, and exchanges JSON messages with the daemon
 * client on "pipe-1.0" paths under "/k500". OnDeviceConnected asks for a sync. The reply reaches
 * OnMessage, where ProcessProfile reconciles the stored active profile with the device and fills
 * the profile list on the UI thread. Key reports are compared with the previous report to raise
 * press and release events on the message bus. Subscriptions made in the constructor turn bus
 * messages into daemon requests, and Dispose releases them.
 */
using LiteDB;
using Galbetor.Database;
using Galbetor.Module.Common.KeyboardMouse;
using Galbetor.Module.K500.Protocol.Layout.Mutation;
using Galbetor.Service;
using Galbetor.UI;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.Macro;
using Galbetor.UI.Menu;
using Galbetor.UI.Navigation;
using Galbetor.Utility;
using NLog;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using Splat;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Reactive;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Newtonsoft.Json;
using System.Reactive.Threading.Tasks;
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Galbetor.Module.K500
{
    public class DeviceClient : BaseDeviceClient
    {
        /// <summary>
        /// Profiles stored in the current database. LoadDatabase sets this, so every member that
        /// reads it depends on the constructor having run LoadDatabase first.
        /// </summary>
        private ILiteCollection<ProfileRaw> ProfilesCollection;

        /// <summary>
        /// The first 448 bytes of the profile at index 0 in the last sync reply. CreateProfile
        /// copies this reference into new profiles, so it stays null until a sync has been
        /// processed.
        /// </summary>
        private byte[] DefaultProfileData;

        /// <summary>
        /// The single configuration record for this keyboard layout. Its ActivedProfile holds the
        /// Id of the profile last written to or adopted from the device.
        /// </summary>
        private Configuration CurrentConfiguration;

        /// <summary>
        /// Resolved through Splat under a layout-aware name, so clients for keyboards with the same
        /// layout get the same database instance.
        /// </summary>
        protected LiteDatabase CurrentDatabase;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static string SupportedDeviceModule()
        {
            return "K500";
        }

        public static void InitDeviceClient()
        {
        }

        /// <summary>
        /// Resolves the database registered for this device's layout. Only when none is registered
        /// does it register a lazy singleton that opens the path built from "legion_user_k500.db"
        /// and the layout name, then resolves again so the lazily created instance is the one kept.
        /// The profile collection comes from whichever database results.
        /// </summary>
        protected void LoadDatabase()
        {
            CurrentDatabase = Locator.Current.GetService<LiteDatabase>(K500Extra.GetLayoutAwareableName(Device));

            if (CurrentDatabase == null)
            {
                var db_path = CommonPath.GetFilePath("legion_user_k500.db", K500Extra.GetK500KeyboardLayout(Device).ToString());
                Logger.Trace("K500 database file at: {0}", db_path);

                Locator.CurrentMutable.RegisterLazySingleton<LiteDatabase>(() => new LiteDatabase(db_path), K500Extra.GetLayoutAwareableName(Device));

                CurrentDatabase = Locator.Current.GetService<LiteDatabase>(K500Extra.GetLayoutAwareableName(Device));
            }

            ProfilesCollection = CurrentDatabase.GetCollection<ProfileRaw>();
        }

        /// <summary>
        /// Builds the entries of the Media submenu: one per media key, each running Command with
        /// the clicked button and that key's action.
        /// </summary>
        protected ObservableCollection<Control> LoadMedia(IDeviceButtonAction deviceButtonAction, ReactiveCommand<(IDeviceButtonAction, IBareButtonAction), Unit> Command)
        {
            return new ObservableCollection<Control>
            {
                MenuUtility.CreateFromAction(deviceButtonAction, KeyboardActionTable.PlayPause, Command),

                MenuUtility.CreateFromAction(deviceButtonAction, KeyboardActionTable.PrevTrack, Command),

                MenuUtility.CreateFromAction(deviceButtonAction, KeyboardActionTable.NextTrack, Command),

                MenuUtility.CreateFromAction(deviceButtonAction, KeyboardActionTable.VolUp, Command),

                MenuUtility.CreateFromAction(deviceButtonAction, KeyboardActionTable.VolDown, Command),

                MenuUtility.CreateFromAction(deviceButtonAction, KeyboardActionTable.VolMute, Command)
            };
        }

        public override int ProfileCountLimitation => 268435455;

        /// <summary>
        /// LoadDatabase must run first because the macro manager and the configuration lookup both
        /// read CurrentDatabase.
        /// </summary>
        public DeviceClient(PrimitiveDevice device) : base(device)
        {
            LoadDatabase();

            CurrentKeyQueue = new HashSet<ushort>();

            CurrentMacroManager = new MacroManager(this, CurrentDatabase.GetCollection<Database.Macro.MacroModel>(), true, true);

            NotifyKeyActionContextMenuChange();

            // The configuration collection is named after the keyboard layout, and its first
            // record is used. When the collection is empty, a new record is bound to it with
            // EnableOpeartion before Upsert, so the record has a collection to write to.
            var ConfigurationCollection = CurrentDatabase.GetCollection<Configuration>(K500Extra.GetK500KeyboardLayout(Device).ToString());
            CurrentConfiguration = ConfigurationCollection.FindAll().FirstOrDefault();
            if (CurrentConfiguration == null)
            {
                CurrentConfiguration = new Configuration();
                BaseModel.EnableOpeartion(ConfigurationCollection, CurrentConfiguration);
                CurrentConfiguration.Upsert();
            }
            else
            {
                BaseModel.EnableOpeartion(ConfigurationCollection, CurrentConfiguration);
            }

            // Makes the configuration resolvable by other code under the K500 layout-aware name.
            // The lambda reads the field, so it returns whatever record the field holds when first
            // resolved.
            Locator.CurrentMutable.RegisterLazySingleton(() =>
            {
                return CurrentConfiguration;
            }, K500Extra.GetK500LayoutAwareableName(Device));

            // Menu commands publish "ChangeKeyAction" without a profile. This handler adds the
            // currently selected profile and re-publishes the result as "ProfileChangeKeyAction".
            Bus.Listen<(IDeviceButtonAction, IBareButtonAction)>("ChangeKeyAction").Subscribe((param) =>
            {
                Bus.SendMessage((DeviceViewModel.GetSelectedProfile(), param.Item1, param.Item2), "ProfileChangeKeyAction");
            }).DisposeWith(Disposables);

            // The daemon client is resolved once here and captured by the three write handlers
            // below.
            var Client = Locator.Current.GetService<IDeamonClient>();

            // Each write handler wraps its payload in a JSON object and POSTs it to the device's
            // session with a timeout argument. Game mode and lighting both use 1000.
            Bus.Listen<string>("WriteGameModePacket").Subscribe((game_mode) =>
            {
                JObject content = new JObject(new JProperty("game_mode", game_mode));
                var request = new PrimitiveMessage()
                {
                    Schema = "pipe-1.0",
                    Path = "/k500/game_mode",

                    Method = PrimitiveMessageMethod.POST,
                    Session = Device.Session,

                    Content = content
                };

                Client.SendMessage(request, 1000);
            }).DisposeWith(Disposables);

            Bus.Listen<string>("WriteLightingPacket").Subscribe((lignting) =>
            {
                JObject content = new JObject(new JProperty("lighting", lignting));
                var request = new PrimitiveMessage()
                {
                    Schema = "pipe-1.0",
                    Path = "/k500/lighting",

                    Method = PrimitiveMessageMethod.POST,
                    Session = Device.Session,

                    Content = content
                };

                Client.SendMessage(request, 1000);
            }).DisposeWith(Disposables);

            Bus.Listen<(string, int)>("WriteKeyMatrixPacket").Subscribe((packet) =>
            {
                JObject content = new JObject(
                    new JProperty("matrix", packet.Item1),
                    new JProperty("macro_count", packet.Item2));

                // The timeout grows with the macro count: 120 plus 480 per macro, so 3 macros give
                // 120 + 1440 = 1560.
                var timeout = 120 + packet.Item2 * 4 * 120;

                var request = new PrimitiveMessage()
                {
                    Schema = "pipe-1.0",
                    Path = "/k500/key_matrix",

                    Method = PrimitiveMessageMethod.POST,
                    Session = Device.Session,

                    Content = content
                };

                Client.SendMessage(request, timeout);
            }).DisposeWith(Disposables);
        }

        /// <summary>
        /// Key codes reported as down in the previous key event. Each new report is compared with
        /// this set to find presses and releases.
        /// </summary>
        HashSet<ushort> CurrentKeyQueue;

        /// <summary>
        /// Reads two profiles from the sync reply: index 0 supplies DefaultProfileData, and index 1
        /// is the profile now on the device. The stored active profile takes precedence over the
        /// device's. If it exists and differs, it is sent back to the device; if it is missing, the
        /// device's profile is saved as a new active profile.
        /// </summary>
        protected void ProcessProfile(PrimitiveMessage response)
        {
            var profiles = (response.Content as JObject);

            var binaryData1 = profiles["profiles"][1]["profile"];

            var binaryData0 = Convert.FromBase64String(profiles["profiles"][0]["profile"].ToString());

            DefaultProfileData = binaryData0.Take(448).ToArray();

            var binaryData = Convert.FromBase64String(binaryData1.ToString());

            ProfileRaw ActiveProfile = null;

            // ActivedProfile is null on a fresh configuration and can point to a deleted record,
            // so both cases fall through to creating a profile.
            if (CurrentConfiguration.ActivedProfile != null)
            {
                ActiveProfile = ProfilesCollection.FindById(CurrentConfiguration.ActivedProfile);
            }

            if (ActiveProfile == null)
            {
                // No profile 
                // or profile is not exists

                Logger.Error("K500 database is broken");
                ActiveProfile = new ProfileRaw()
                {
                    ProfileName = $"{Legion.Pelvevo.Internationalization.FindString("Legion.Profile")} 1",
                    ProfileRawPacket = binaryData
                };

                // The Id saved as the active profile is read after this insert, so the loop below
                // can match the new record.
                ProfilesCollection.Insert(ActiveProfile);

                CurrentConfiguration.ActivedProfile = ActiveProfile.Id;
                CurrentConfiguration.Updata();
            }
            else if (!ActiveProfile.CompareWith(binaryData))
            {
                var Client = Locator.Current.GetService<IDeamonClient>();
                var state = Convert.ToBase64String(ActiveProfile.ProfileRawPacket);
                JObject content = new JObject(new JProperty("profile_packet", state));
                var request = new PrimitiveMessage()
                {
                    Schema = "pipe-1.0",
                    Path = "/k500/send_profile",
                    Session = Device.Session,
                    Content = content
                };

                Client.SendMessage(request, 1000);
            }

            IRoutableDeviceProfile CurrentProfile = null;

            // Each stored profile is bound to the collection so its later Updata and Delete calls
            // have a store. Its item is then added to DeviceViewModel.Profiles through the
            // main-thread scheduler.
            foreach (var profile in ProfilesCollection.FindAll())
            {
                BaseModel.EnableOpeartion(ProfilesCollection, profile);

                // for profile viewmodel only
                var viewmodel = new DeviceProfileItemViewModel(this, new ProfileViewModel(profile, this), profile.ProfileName,
                    DeviceViewModel.SelectProfileCommand, DeviceViewModel.DeleteProfileCommand, DeviceViewModel.RenameProfileCommand);
                if (profile.Id == CurrentConfiguration.ActivedProfile)
                {
                    CurrentProfile = viewmodel;
                }

                RxApp.MainThreadScheduler.Schedule(() => {
                    DeviceViewModel.Profiles.Add(viewmodel);
                });
            }

            // Queued after every add, so the current profile is set only once the list holds it.
            RxApp.MainThreadScheduler.Schedule(() => {
                DeviceViewModel.SetCurrentProfile(CurrentProfile);
                DeviceViewModel.ProfileLoadded();
            });
        }

        /// <summary>
        /// Only sync replies and key events are handled; messages on other paths are ignored.
        /// </summary>
        protected override void OnMessage(PrimitiveMessage response)
        {
            switch (response.Path)
            {
                case "/k500/sync":
                    // A sync reply that fails to process is logged instead of propagating, which
                    // leaves the profile list unfilled.
                    try
                    {
                        ProcessProfile(response);
                    }
                    catch (Exception e)
                    {
                        Logger.Error("K500 read profile failed: {0}", e.ToString());
                    }
                    break;

                case "/k500/event/key":
                    {
                        var content = response.Content as JObject;
                        // The packet is read as 64 bytes: a leading 16-bit word that is skipped,
                        // then 31 little-endian key codes, where 0 marks an empty slot.
                        var reader = new BinaryReader(new MemoryStream(Convert.FromBase64String(content["key_packet"].ToString())));

                        reader.ReadUInt16();

                        HashSet<ushort> RecentKeys = new HashSet<ushort> { };
                        for (int i = 0; i < 31; i++)
                        {
                            var code = reader.ReadUInt16();
                            if (code != 0)
                            {
                                RecentKeys.Add(code);
                            }
                        }

                        {
                            // Pressed keys are those in this report but not in the previous one;
                            // released keys are the reverse. For example, previous {4, 5} and now
                            // {5, 6} give pressed {6} and released {4}. Both events fire on every
                            // report, possibly with empty sets.
                            HashSet<ushort> PendingQueue = new HashSet<ushort> { };
                            PendingQueue.UnionWith(RecentKeys);
                            PendingQueue.ExceptWith(CurrentKeyQueue);

                            KeyPressed(PendingQueue);
                        }

                        {
                            HashSet<ushort> PendingQueue = new HashSet<ushort> { };
                            PendingQueue.UnionWith(CurrentKeyQueue);
                            PendingQueue.ExceptWith(RecentKeys);

                            KeyReleased(PendingQueue);
                        }

                        // The new report becomes the baseline for the next one.
                        CurrentKeyQueue = RecentKeys;
                    }
                    break;
            }
        }

        /// <summary>
        /// Each key event is sent on the bus as a pair of the selected profile and the key set.
        /// </summary>
        private void KeyReleased(HashSet<ushort> released)
        {
            var profile = DeviceViewModel.GetSelectedProfile();
            Bus.SendMessage((profile, released), "OnKeyReleaseEvent");
        }

        private void KeyPressed(HashSet<ushort> pressed)
        {
            var profile = DeviceViewModel.GetSelectedProfile();
            Bus.SendMessage((profile, pressed), "OnKeyPressedEvent");
        }

        /// <summary>
        /// Requests a sync with profileId -1 without waiting for a status. OnMessage handles the
        /// "/k500/sync" path by calling ProcessProfile.
        /// </summary>
        public override void OnDeviceConnected()
        {
            var Client = Locator.Current.GetService<IDeamonClient>();

            JObject content = new JObject(new JProperty("profileId", -1));
            var request = new PrimitiveMessage()
            {
                Schema = "pipe-1.0",
                Path = "/k500/sync",

                Method = PrimitiveMessageMethod.GET,
                Session = Device.Session,
                Content = content
            };

            Client.SendMessageWithoutStatus(request);
        }

        /// <summary>
        /// Ends the bus subscriptions made in the constructor and removes the button actions
        /// registered under this device's path.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            Disposables.Dispose();

            Locator.CurrentMutable.UnregisterAll<ActiveDeviceButtonAction>(Device.DevicePath);
        }

        /// <summary>
        /// Clears local state before asking the device to reset. All stored profiles, the
        /// configuration record, the macros and the color database file are removed, then
        /// "/k500/restore_factory" is POSTed.
        /// </summary>
        public override void RestoreToFactory()
        {
            ProfilesCollection.DeleteMany(_ => true);
            CurrentConfiguration.Delete();

            CurrentMacroManager.Restory();

            // Delete those colors
            File.Delete(CommonPath.GetFilePath("legion_user_K500_color.db"));

            var Client = Locator.Current.GetService<IDeamonClient>();

            JObject content = new JObject();
            var request = new PrimitiveMessage()
            {
                Schema = "pipe-1.0",
                Path = "/k500/restore_factory",

                Method = PrimitiveMessageMethod.POST,
                Session = Device.Session,
                Content = content
            };

            Client.SendMessage(request, 1000);
        }

        public override ImageSource GetDeviceIcon()
        {
            return new BitmapImage(new Uri("/Module/K500/Media/DeviceIcon.png", UriKind.Relative));
        }

        /// <summary>
        /// Command re-publishes "ChangeKeyAction", which the constructor's subscription turns into
        /// "ProfileChangeKeyAction" for the selected profile. KeyCommand does the same with the
        /// button's DefaultAction to restore it.
        /// </summary>
        public override ObservableCollection<Control> GenerateKeyActionContextMenu(IDeviceButtonAction deviceButtonAction)
        {
            var Command = ReactiveCommand.Create<(IDeviceButtonAction, IBareButtonAction), Unit>(
            param =>
            {
                Bus.SendMessage(param, "ChangeKeyAction");
                return Unit.Default;
            });

            var KeyCommand = ReactiveCommand.Create<IDeviceButtonAction, Unit>(
            param =>
            {
                Bus.SendMessage((param, param.DefaultAction), "ChangeKeyAction");
                return Unit.Default;
            });

            return new ObservableCollection<Control>
            {
                MenuUtility.CreateSubmenu(Legion.Pelvevo.Internationalization.FindString("Legion.Macro"), CurrentMacroManager.GenerateContextMenuItems(deviceButtonAction, Command)),

                MenuUtility.CreateSubmenu(Legion.Pelvevo.Internationalization.FindString("Legion.Media"), LoadMedia(deviceButtonAction, Command)),

                MenuUtility.Create(Legion.Pelvevo.Internationalization.FindString("Legion.RestoreToDefault"), deviceButtonAction, KeyCommand)
            };
        }

        /// <summary>
        /// Only profiles whose Detail is a ProfileViewModel are renamed; others are left unchanged.
        /// </summary>
        public override void RenameProfile(IRoutableDeviceProfile current, string name)
        {
            var profile = current.Detail as ProfileViewModel;
            if (profile != null)
            {
                profile.ProfileRaw.ProfileName = name;
                profile.ProfileRaw.Updata();
            }

        }

        /// <summary>
        /// The new profile starts from DefaultProfileData and is saved at once. The returned item
        /// is not added to DeviceViewModel.Profiles here.
        /// </summary>
        public override IRoutableDeviceProfile CreateProfile(string name)
        {
            var profile = new ProfileRaw() { ProfileName = name, ProfileRawPacket = DefaultProfileData };
            BaseModel.EnableOpeartion(ProfilesCollection, profile);
            profile.Upsert();

            return new DeviceProfileItemViewModel(this, new ProfileViewModel(profile, this), name,
                DeviceViewModel.SelectProfileCommand, DeviceViewModel.DeleteProfileCommand, DeviceViewModel.RenameProfileCommand);
        }

        /// <summary>
        /// Records the profile as active before sending it, so the next sync treats it as the
        /// profile to keep on the device. Profiles whose Detail is not a ProfileViewModel are
        /// ignored.
        /// </summary>
        public override void WriteCurrentProfileToDevice(IRoutableDeviceProfile profile)
        {
            if (profile.Detail is ProfileViewModel DeviceProfile)
            {
                var Client = Locator.Current.GetService<IDeamonClient>();

                CurrentConfiguration.ActivedProfile = DeviceProfile.ProfileRaw.Id;
                CurrentConfiguration.Upsert();

                var state = Convert.ToBase64String(DeviceProfile.ProfileRaw.ProfileRawPacket);

                JObject content = new JObject(new JProperty("profile_packet", state));

                // Integer division sets the timeout per whole 64-byte block: a 448-byte packet
                // gives 7 × 220 = 1540.
                int expected = DeviceProfile.ProfileRaw.ProfileRawPacket.Length / 64 * 220;

                var request = new PrimitiveMessage()
                {
                    Schema = "pipe-1.0",
                    Path = "/k500/send_profile",
                    Session = Device.Session,
                    Content = content
                };

                Client.SendMessage(request, expected);
            }
        }

        /// <summary>
        /// The stored record is deleted first. If the deleted profile was the selected one, the
        /// first other profile in the list becomes current and is written to the device.
        /// </summary>
        public override void DeleteProfile(IRoutableDeviceProfile profile)
        {
            if (profile.Detail is ProfileViewModel deviceProfile)
            {
                deviceProfile.ProfileRaw.Delete();
            }

            if (profile == DeviceViewModel.GetSelectedProfile())
            {
                var first = DeviceViewModel.Profiles.FirstOrDefault(x => x != profile);

                DeviceViewModel.SetCurrentProfile(first);
                WriteCurrentProfileToDevice(first);
            }
        }
    }
}
