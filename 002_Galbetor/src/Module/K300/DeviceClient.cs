/*
 * Connects one K300 keyboard to the app by turning messages from the daemon client into profile,
 * key and lighting events, and UI actions into daemon requests. The constructor opens a LiteDB
 * store shared per keyboard layout, loads or creates the configuration, and wires bus messages to
 * POST requests. OnDeviceConnected asks for a sync; its reply reaches OnMessage, which calls
 * ProcessProfile to reconcile the stored active profile with the device and fill the profile list
 * on the UI thread. Profile create, rename, delete and write methods keep the database, the view
 * model and the device in step. K300Extra maps the reported layout number to key and lighting
 * matrices, and ProfileRaw holds one raw profile packet.
 */
using LiteDB;
using Galbetor.Database;
using Galbetor.Module.Common.KeyboardMouse;
using Galbetor.UI;
using Galbetor.UI.Menu;
using Galbetor.UI.KeyAction;
using Galbetor.UI.Macro;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyLayout;
using Galbetor.UI.Navigation;
using Galbetor.Utility;
using Legion.Pelvevo;
using Galbetor.Module.K300.Protocol.Layout.Mutation;
using Galbetor.Service;
using NLog;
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
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Galbetor.Module.K300
{
    using Interface = Galbetor.UI.KeyAction.Interface;

    public class DeviceClient : BaseDeviceClient
    {
        /// <summary>
        /// Hides the base class logger, so log lines from this class carry this class's name.
        /// </summary>
        new static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns the module name that this client serves.
        /// </summary>
        public static string SupportedDeviceModule()
        {
            return "K300";
        }

        public static void InitDeviceClient()
        {

        }

        /// <summary>
        /// Raised from OnMessage with the value 1 when the key packet reports the keyboard's effect
        /// key.
        /// </summary>
        public delegate void Switch_Effect(int type_index);
        public event Switch_Effect Switch_effect;

        /// <summary>
        /// The profile page of the profile selected in the navigation, or null.
        /// </summary>
        public IProfileDetail SelectedProfileDetail => DeviceViewModel?.GetSelectedProfile()?.Detail;

        /// <summary>
        /// Stored profiles. LoadDatabase sets it, so it is null until the constructor has called
        /// LoadDatabase.
        /// </summary>
        private ILiteCollection<ProfileRaw> ProfilesCollection;

        /// <summary>
        /// The first 512 bytes of the device's default profile. Only ProcessProfile sets it, and
        /// CreateProfile copies it into each new profile.
        /// </summary>
        byte[] DefaultProfileData;

        /// <summary>
        /// The single configuration record for this layout. It holds the id of the active profile.
        /// </summary>
        private Configuration CurrentConfiguration;

        protected LiteDatabase CurrentDatabase;

        /// <summary>
        /// Looks up a LiteDatabase registered under the name "K300_&lt;layout&gt;". If none exists,
        /// it registers a lazy singleton for a file path built from the file name and the layout
        /// number, then resolves it. Clients that report the same layout therefore share one
        /// database, and the file is opened only on the first resolve.
        /// </summary>
        protected void LoadDatabase()
        {
            var database = Splat.Locator.Current.GetService<LiteDatabase>(K300Extra.GetLayoutAwareableName(Device));
            if (database == null)
            {
                var path = Galbetor.Utility.CommonPath.GetFilePath("legion_user_K300.db", K300Extra.GetK300KeyboardLayout(Device).ToString());
                Logger.Trace("K300 database file at: {0}", path);
                Splat.Locator.CurrentMutable.RegisterLazySingleton<LiteDatabase>(() => { return new LiteDatabase(path); }, K300Extra.GetLayoutAwareableName(Device));
                database = Splat.Locator.Current.GetService<LiteDatabase>(K300Extra.GetLayoutAwareableName(Device));
            }
            CurrentDatabase = database;
            ProfilesCollection = database.GetCollection<ProfileRaw>();
        }

        /// <summary>
        /// Key codes held down at the last key event. OnMessage diffs each new packet against this
        /// set to find presses and releases.
        /// </summary>
        private HashSet<ushort> CurrentKeyQueue;

        /// <summary>
        /// Builds the six media items for a key. Every item uses the same command, so choosing one
        /// sends the pair of key and chosen action through that command.
        /// </summary>
        protected ObservableCollection<Control> LoadMedia(IDeviceButtonAction deviceButtonAction,
            ReactiveCommand<(IDeviceButtonAction, Interface.IBareButtonAction), Unit> Command)
        {
            return new ObservableCollection<Control>
            {
                MenuUtility.CreateFromAction(deviceButtonAction, KeyboardActionTable.PlayPause, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, KeyboardActionTable.PrevTrack, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, KeyboardActionTable.NextTrack, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, KeyboardActionTable.VolUp, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, KeyboardActionTable.VolDown, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, KeyboardActionTable.VolMute, Command),
            };
        }

        public DeviceClient(PrimitiveDevice device) : base(device)
        {
            // Must run first: the macro manager and the configuration lookup below both read
            // CurrentDatabase.
            LoadDatabase();

            CurrentKeyQueue = new HashSet<ushort>();
            CurrentMacroManager = new MacroManager(this,
                CurrentDatabase.GetCollection<Galbetor.Database.Macro.MacroModel>(),
                true,
                true);

            NotifyKeyActionContextMenuChange();
            

            // The collection name is the layout number, so each layout keeps its own
            // configuration. Only the first record is used. When there is none, a new record is
            // created and saved straight away.
            var configurationCollection = CurrentDatabase.GetCollection<Configuration>(K300Extra.GetK300KeyboardLayout(Device).ToString());
            CurrentConfiguration = configurationCollection.FindAll().FirstOrDefault();
            if (CurrentConfiguration == null)
            {
                CurrentConfiguration = new Configuration();
                // Both branches call EnableOpeartion on the instance before this class calls
                // Upsert, Updata or Delete on it.
                configurationCollection.EnableOpeartion(CurrentConfiguration);
                CurrentConfiguration.Upsert();
            }
            else
            {
                configurationCollection.EnableOpeartion(CurrentConfiguration);
            }
            // Publishes this configuration under "K300_<layout>", the same name used for the
            // database but for a different service type.
            Splat.Locator.CurrentMutable.RegisterLazySingleton(() => { return CurrentConfiguration; }, K300Extra.GetK300LayoutAwareableName(Device));

            // Context-menu commands send "ChangeKeyAction". This handler adds the profile selected
            // at that moment and sends the result on as "ProfileChangeKeyAction".
            Bus.Listen<(IDeviceButtonAction, Interface.IBareButtonAction)>("ChangeKeyAction")
                .Subscribe(param =>
                {
                    Bus.SendMessage<(IRoutableDeviceProfile, IDeviceButtonAction, Interface.IBareButtonAction)>(
                        (DeviceViewModel.GetSelectedProfile(), param.Item1, param.Item2), "ProfileChangeKeyAction");
                })
                .DisposeWith(Disposables);

            // The daemon client is resolved once here, and every bus handler below uses that same
            // instance.
            var Client = Locator.Current.GetService<IDeamonClient>();
            // Each game-mode string is sent as {"game_mode": value} in a POST to /k300/game_mode
            // for this device's session, with 1000 as the SendMessage wait value.
            Bus.Listen<string>("WriteGameModePacket").Subscribe((string game_mode) =>
            {
                var packet = new JObject(new JProperty("game_mode", game_mode));
                Client.SendMessage(new PrimitiveMessage()
                {
                    Schema = "pipe-1.0",
                    Path = "/k300/game_mode",
                    Method = PrimitiveMessageMethod.POST,
                    Session = Device.Session,
                    Content = packet
                }, 1000);
            }).DisposeWith(Disposables);

            // Same pattern as game mode: the lighting string becomes {"lighting": value} in a POST
            // to /k300/lighting.
            Bus.Listen<string>("WriteLightingPacket").Subscribe((string lignting) =>
            {
                var packet = new JObject(new JProperty("lighting", lignting));
                Client.SendMessage(new PrimitiveMessage()
                {
                    Schema = "pipe-1.0",
                    Path = "/k300/lighting",
                    Method = PrimitiveMessageMethod.POST,
                    Session = Device.Session,
                    Content = packet
                }, 1000);
            }).DisposeWith(Disposables);

            // Sends the chosen lighting effect number as {"light_effect": n} to
            // /k300/set_lighting_effect.
            Bus.Listen<int>("WriteLightingIndexPacket").Subscribe((int light_effect) =>
            {
                var packet = new JObject(new JProperty("light_effect", light_effect));
                Client.SendMessage(new PrimitiveMessage()
                {
                    Schema = "pipe-1.0",
                    Path = "/k300/set_lighting_effect",
                    Method = PrimitiveMessageMethod.POST,
                    Session = Device.Session,
                    Content = packet
                }, 1000);
            }).DisposeWith(Disposables);

            Bus.Listen<(string matrix, int macro_count)>("WriteKeyMatrixPacket").Subscribe(((string matrix, int macro_count) packet) =>
            {
                var new_packet = new JObject(new JProperty("matrix", packet.matrix), new JProperty("macro_count", packet.macro_count));
                // The wait grows with the macro count: 120 plus 640 per macro. For example, 3
                // macros give 120 + 3*4*160 = 2040.
                var wait_time = 120 + packet.macro_count * 4 * 160;
                Client.SendMessage(new PrimitiveMessage()
                {
                    Schema = "pipe-1.0",
                    Path = "/k300/key_matrix",
                    Method = PrimitiveMessageMethod.POST,
                    Session = Device.Session,
                    Content = new_packet
                }, wait_time);
            }).DisposeWith(Disposables);

        }

        /// <summary>
        /// Handles the sync reply. Entry 0 of "profiles" is the device default profile and entry 1
        /// is the profile currently written to the device, both in Base64. Missing entries or bad
        /// Base64 throw, and OnMessage catches and logs that.
        /// </summary>
        protected void ProcessProfile(PrimitiveMessage response)
        {
            var profiles = (response.Content as JObject)["profiles"];
            JToken writenProfileB64 = profiles[1]["profile"];

            var defaultProfile = Convert.FromBase64String(profiles[0]["profile"].ToString());
            // Take keeps at most 512 bytes, so a shorter default profile is kept whole.
            DefaultProfileData = defaultProfile.Take(512).ToArray();

            byte[] writenProfile = Convert.FromBase64String(writenProfileB64.ToString());
            ProfileRaw profileRaw = null;
            // With no active id, or an id that has no stored record, profileRaw stays null and the
            // branch below rebuilds the active profile from the device.
            if (CurrentConfiguration.ActivedProfile != null)
            {
                profileRaw = ProfilesCollection.FindById(CurrentConfiguration.ActivedProfile);
            }

            if (profileRaw == null)
            {
                Logger.Error("K300 database is broken");
                // The new profile is named after the localized "Legion.Profile" string followed by
                // " 1". Its packet is the one read from the device, and it becomes the active
                // profile in the configuration.
                profileRaw = new ProfileRaw()
                {
                    ProfileName = string.Format("{0} 1",
                    Internationalization.FindString("Legion.Profile")),
                    ProfileRawPacket = writenProfile,
                };
                ProfilesCollection.Insert(profileRaw);

                CurrentConfiguration.ActivedProfile = profileRaw.Id;
                CurrentConfiguration.Updata();
            }
            else
            {
                // CompareWith first copies the device's brightness and game-mode bytes into the
                // stored packet. A mismatch in any other byte makes the stored profile win, and it
                // is sent back to the device.
                var ret = profileRaw.CompareWith(writenProfile);
                if (!ret)
                {
                    var client = Locator.Current.GetService<IDeamonClient>();
                    var json = Convert.ToBase64String(profileRaw.ProfileRawPacket);
                    var data = new JObject(new JProperty("profile_packet", json));
                    client.SendMessage(new PrimitiveMessage()
                    {
                        Schema = "pipe-1.0",
                        Path = "/k300/send_profile",
                        Session = Device.Session,
                        Content = data
                    }, 1000);
                }
            }

            IRoutableDeviceProfile CurrentProfile = null;

            // Builds one list item for every stored profile. CurrentProfile ends up as the item
            // whose id matches the active profile.
            foreach (var obj in ProfilesCollection.FindAll())
            {
                ProfilesCollection.EnableOpeartion(obj);
                var item = new DeviceProfileItemViewModel(this, new ProfileViewModel(obj, this),
                    obj.ProfileName,
                    DeviceViewModel.SelectProfileCommand, DeviceViewModel.DeleteProfileCommand, DeviceViewModel.RenameProfileCommand);

                if (obj.Id == CurrentConfiguration.ActivedProfile)
                {
                    CurrentProfile = item;
                }

                // Adding to Profiles happens on the UI thread. Each add is queued on the same
                // scheduler, so items appear in database order, before the current-profile call
                // queued below.
                RxApp.MainThreadScheduler.Schedule(() =>
                {
                    DeviceViewModel.Profiles.Add(item);
                });
            }

            RxApp.MainThreadScheduler.Schedule(() =>
            {
                DeviceViewModel.SetCurrentProfile(CurrentProfile);
                // Queued after all the adds, so the view model selects an item that is already in
                // its list and then marks loading as done.
                DeviceViewModel.ProfileLoadded();
            });
        }

        protected override void OnMessage(PrimitiveMessage response)
        {
            // Paths that are not listed here are ignored.
            switch (response.Path)
            {
                case "/k300/sync":
                    // Only the sync path catches exceptions. A malformed key or light packet
                    // throws out of OnMessage.
                    try
                    {
                        ProcessProfile(response);
                    }
                    catch (Exception exception)
                    {
                        Logger.Error("K300 read profile failed: {0}", exception.ToString());
                    }
                    break;
                case "/k300/event/key":
                    {
                        var packet = (response.Content as JObject)["key_packet"];
                        var binaryData = Convert.FromBase64String(packet.ToString());

                        var binaryReader = new BinaryReader(new MemoryStream(binaryData));

                        // for K300
                        // The effect key: the selected profile moves to its next effect.
                        if (binaryData[2] == 0x02 && binaryData[3] == 0x0c)
                        {
                            Switch_effect?.Invoke(1);
                        }

                        // Skips the two-byte header. The 31 key slots that follow fill bytes 2 to
                        // 63, so a packet shorter than 64 bytes throws EndOfStreamException.
                        binaryReader.ReadUInt16();

                        var keys = new HashSet<ushort>();
                        for (int i = 0; i < 31; ++i)
                        {
                            var key = binaryReader.ReadUInt16();
                            // Zero marks an empty slot. Because keys is a set, a code that appears
                            // twice counts once.
                            if (key != 0x0000)
                            {
                                keys.Add(key);
                            }
                        }

                        // Pressed means now held but not held before. Released means held before
                        // but not now. For example, if the previous set is {A, B} and the new set
                        // is {B, C}, then pressed is {C} and released is {A}.
                        var pressed = new HashSet<ushort>(keys);
                        pressed.ExceptWith(CurrentKeyQueue);
                        KeyPressed(pressed);

                        var released = new HashSet<ushort>(CurrentKeyQueue);
                        released.ExceptWith(keys);
                        KeyReleased(released);

                        // This packet becomes the base for the next diff.
                        CurrentKeyQueue = keys;
                    }
                    break;
                case "/k300/event/light":
                    {
                        var packet = (response.Content as JObject)["light_packet"];
                        var binaryData = Convert.FromBase64String(packet.ToString());
                        var binaryReader = new BinaryReader(new MemoryStream(binaryData));

                        // The payload carries the raw bytes for the profile page's colours.
                        Bus.SendMessage((DeviceViewModel.GetSelectedProfile(), 1, binaryData), "OnCurrentEffectIndexChanged");
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends the released key codes with the profile that is selected now. KeyPressed does the
        /// same with "OnKeyPressedEvent".
        /// </summary>
        private void KeyReleased(HashSet<ushort> released)
        {
            Bus.SendMessage<(IRoutableDeviceProfile, HashSet<ushort>)>((DeviceViewModel.GetSelectedProfile(), released), "OnKeyReleaseEvent");
        }

        private void KeyPressed(HashSet<ushort> pressed)
        {
            Bus.SendMessage<(IRoutableDeviceProfile, HashSet<ushort>)>((DeviceViewModel.GetSelectedProfile(), pressed), "OnKeyPressedEvent");
        }

        /// <summary>
        /// Asks for a sync with profileId -1. No status is awaited: the reply comes back through
        /// OnMessage on "/k300/sync", which runs ProcessProfile.
        /// </summary>
        public override void OnDeviceConnected()
        {
            var Client = Locator.Current.GetService<IDeamonClient>();
            var data = new JObject(new JProperty("profileId", -1));
            Client.SendMessageWithoutStatus(new PrimitiveMessage()
            {
                Schema = "pipe-1.0",
                Path = "/k300/sync",
                Method = PrimitiveMessageMethod.GET,
                Session = Device.Session,
                Content = data
            });
        }

        /// <summary>
        /// Disposing Disposables ends the bus subscriptions made in the constructor.
        /// ActiveDeviceButtonAction registrations kept under this device's path are then removed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            Disposables.Dispose();

            Splat.Locator.CurrentMutable.UnregisterAll<ActiveDeviceButtonAction>(Device.DevicePath);
        }

        /// <summary>
        /// Clears local state first: all profiles, the configuration record and macros. It then
        /// asks the device to restore its factory settings with an empty JSON body.
        /// </summary>
        public override void RestoreToFactory()
        {
            ProfilesCollection.DeleteMany(_ => true);
            CurrentConfiguration.Delete();
            CurrentMacroManager.Restory();
            Galbetor.Service.IDeamonClient Client = Locator.Current.GetService<IDeamonClient>();
            var data = new JObject();
            Client.SendMessage(new PrimitiveMessage()
            {
                Schema = "pipe-1.0",
                Path = "/k300/restore_factory",
                Method = PrimitiveMessageMethod.POST,
                Session = Device.Session,
                Content = data
            }, 1000);
        }

        public override ImageSource GetDeviceIcon()
        {
            return new BitmapImage(new Uri("/Module/K300/Media/DeviceIcon.png", UriKind.Relative));
        }

        /// <summary>
        /// The Fn key gets no menu (null). Every other key gets three entries: a macro submenu, a
        /// media submenu and a reset item.
        /// </summary>
        public override ObservableCollection<Control> GenerateKeyActionContextMenu(IDeviceButtonAction deviceButtonAction)
        {
            if (deviceButtonAction.CurrentAction.Name == "Fn")
            {
                return null;
            }

            // Choosing a macro or media item sends its pair on the bus. The constructor's handler
            // then turns it into "ProfileChangeKeyAction" for the selected profile.
            var command = ReactiveCommand.Create(delegate ((IDeviceButtonAction, Interface.IBareButtonAction) param)
            {
                Bus.SendMessage(param, "ChangeKeyAction");
                return Unit.Default;
            });

            // Reset sends the key's own DefaultAction through the same change path.
            var resetcommand = ReactiveCommand.Create((IDeviceButtonAction param) =>
            {
                Bus.SendMessage<(IDeviceButtonAction, Interface.IBareButtonAction)>((param, param.DefaultAction), "ChangeKeyAction");
                return Unit.Default;
            });

            return new ObservableCollection<Control>
                {
                    MenuUtility.CreateSubmenu(Internationalization.FindString("Legion.Macro"), CurrentMacroManager.GenerateContextMenuItems(deviceButtonAction, command)),
                    MenuUtility.CreateSubmenu(Internationalization.FindString("Legion.Media"), LoadMedia(deviceButtonAction, command)),
                    MenuUtility.Create(Internationalization.FindString("Legion.RestoreToDefault"), deviceButtonAction, resetcommand),
                };
        }

        /// <summary>
        /// int.MaxValue &gt;&gt; 3 is 268,435,455, which is in effect no limit on the number of
        /// profiles.
        /// </summary>
        public override int ProfileCountLimitation => int.MaxValue >> 3;

        // profile method: CreateProfile, RenameProfile, DeleteProfile, WriteCurrentProfileToDevice

        public override void RenameProfile(IRoutableDeviceProfile current, string name)
        {
            // Profiles whose detail is not a ProfileViewModel are left unchanged. Only the stored
            // name changes here.
            if (current.Detail is ProfileViewModel profileViewModel)
            {
                profileViewModel.ProfileRaw.ProfileName = name;
                profileViewModel.ProfileRaw.Updata();
            }
        }

        /// <summary>
        /// The new profile starts from DefaultProfileData, so it expects a finished sync. The
        /// profile is saved before the list item is returned.
        /// </summary>
        public override IRoutableDeviceProfile CreateProfile(string name)
        {
            var profileRaw = new ProfileRaw
            {
                ProfileName = name,
                ProfileRawPacket = DefaultProfileData
            };
            ProfilesCollection.EnableOpeartion(profileRaw);
            profileRaw.Upsert();

            return new DeviceProfileItemViewModel(this, new ProfileViewModel(profileRaw, this), name,
                DeviceViewModel.SelectProfileCommand, DeviceViewModel.DeleteProfileCommand, DeviceViewModel.RenameProfileCommand);
        }

        /// <summary>
        /// Marks the profile as active in the configuration before sending it. Details that are not
        /// a ProfileViewModel send nothing.
        /// </summary>
        public override void WriteCurrentProfileToDevice(IRoutableDeviceProfile profile)
        {
            if (profile.Detail is ProfileViewModel profileViewModel)
            {
                var client = Locator.Current.GetService<IDeamonClient>();

                CurrentConfiguration.ActivedProfile = profileViewModel.ProfileRaw.Id;
                CurrentConfiguration.Upsert();

                var json = Convert.ToBase64String(profileViewModel.ProfileRaw.ProfileRawPacket);
                var data = new JObject(new JProperty("profile_packet", json));
                // Integer division gives 220 per whole 64-byte block. For example, a 512-byte
                // packet gives 8 * 220 = 1760, and any remainder under 64 bytes adds nothing.
                int wait_time = (profileViewModel.ProfileRaw.ProfileRawPacket.Length / 64) * 220;
                client.SendMessage(new PrimitiveMessage()
                {
                    Schema = "pipe-1.0",
                    Path = "/k300/send_profile",
                    Session = Device.Session,
                    Content = data
                }, wait_time);
            }
        }

        /// <summary>
        /// Deletes the stored record. This method does not remove the list item from
        /// DeviceViewModel.Profiles.
        /// </summary>
        public override void DeleteProfile(IRoutableDeviceProfile profile)
        {
            if (profile.Detail is ProfileViewModel profileViewModel)
            {
                profileViewModel.ProfileRaw.Delete();
            }

            if (profile == DeviceViewModel.GetSelectedProfile())
            {
                // change to first profile
                var cur = DeviceViewModel.Profiles.FirstOrDefault(x => x != profile);
                DeviceViewModel.SetCurrentProfile(cur);
                WriteCurrentProfileToDevice(cur);
            }
        }
    }

    public static class K300Extra
    {
        public static int Layout_Type = KeyboardLayout.Standard104;

        /// <summary>
        /// Reads the layout number from the device's "deviceMode" extra. If the extra is missing or
        /// not an int, it shows a message box and then throws InvalidOperationException, and so
        /// does every helper below that calls it.
        /// </summary>
        public static int GetK300KeyboardLayout(PrimitiveDevice device)
        {
            try
            {
                return device.Extra["deviceMode"].ToObject<int>();
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Sorry! We cann't detect your K300 device, please updating this Application.");
            }
            throw new InvalidOperationException("K300 keyboard layout could not be detected.");
        }

        public static string GetLayoutAwareableName(PrimitiveDevice device)
        {
            return string.Format("K300_{0}", GetK300KeyboardLayout(device));
        }

        /// <summary>
        /// With no name this returns the same "K300_&lt;layout&gt;" string as
        /// GetLayoutAwareableName. With a name it returns "K300_&lt;layout&gt;_&lt;name&gt;"; for
        /// example, layout n and name "x" give "K300_n_x".
        /// </summary>
        public static string GetK300LayoutAwareableName(PrimitiveDevice device, string name = null)
        {
            if (name == null)
            {
                return string.Format("K300_{0}", GetK300KeyboardLayout(device));
            }
            return string.Format("K300_{0}_{1}", GetK300KeyboardLayout(device), name);
        }

        /// <summary>
        /// Maps the layout to its lighting matrix. A layout number outside the five standard ones
        /// returns null.
        /// </summary>
        public static ISet<KeyPosition> GetDeviceMatrixOfLighting(PrimitiveDevice device)
        {
            var type = GetK300KeyboardLayout(device);
            ISet<KeyPosition> layout = null;
            switch (type)
            {
                case KeyboardLayout.Standard104:
                    layout = US104LayoutLighting.KeyMatrix;
                    break;
                case KeyboardLayout.Standard105:
                    layout = US105LayoutLighting.KeyMatrix;
                    break;
                case KeyboardLayout.Standard106:
                    layout = US106LayoutLighting.KeyMatrix;
                    break;
                case KeyboardLayout.Standard107:
                    layout = US107LayoutLighting.KeyMatrix;
                    break;
                case KeyboardLayout.Standard108:
                    layout = US108LayoutLighting.KeyMatrix;
                    break;
            }
            return layout;
        }

        /// <summary>
        /// Same mapping as the lighting matrix, but returns the key-action matrix. An unknown
        /// layout returns null.
        /// </summary>
        public static ISet<KeyPosition> GetDeviceMatrixOfAction(PrimitiveDevice device)
        {
            var type = GetK300KeyboardLayout(device);
            ISet<KeyPosition> layout = null;
            switch (type)
            {
                case KeyboardLayout.Standard104:
                    layout = US104LayoutKeyboard.KeyMatrix;
                    break;
                case KeyboardLayout.Standard105:
                    layout = US105LayoutKeyboard.KeyMatrix;
                    break;
                case KeyboardLayout.Standard106:
                    layout = US106LayoutKeyboard.KeyMatrix;
                    break;
                case KeyboardLayout.Standard107:
                    layout = US107LayoutKeyboard.KeyMatrix;
                    break;
                case KeyboardLayout.Standard108:
                    layout = US108LayoutKeyboard.KeyMatrix;
                    break;
            }
            return layout;
        }

        /// <summary>
        /// Returns the on-screen key locations for the layout, or null for an unknown layout.
        /// </summary>
        public static IList<IKeyLayoutLocation> GetLogicLayout(PrimitiveDevice device)
        {
            var type = GetK300KeyboardLayout(device);
            IList<IKeyLayoutLocation> layout = null;
            switch (type)
            {
                case KeyboardLayout.Standard104:
                    layout = UI.KeyLayout.Mutation.Standard104.Locations;
                    break;
                case KeyboardLayout.Standard105:
                    layout = UI.KeyLayout.Mutation.Standard105.Locations;
                    break;
                case KeyboardLayout.Standard106:
                    layout = UI.KeyLayout.Mutation.Standard106.Locations;
                    break;
                case KeyboardLayout.Standard107:
                    layout = UI.KeyLayout.Mutation.Standard107.Locations;
                    break;
                case KeyboardLayout.Standard108:
                    layout = UI.KeyLayout.Mutation.Standard108.Locations;
                    break;
            }
            return layout;
        }

        /// <summary>
        /// Collects the scancode of each lighting-matrix position whose action is a KBAction and
        /// skips the rest. An unknown layout makes the matrix null, and the foreach then throws.
        /// </summary>
        public static ISet<byte[]> GetAcceptPS2Set1Scancode(PrimitiveDevice device)
        {
            HashSet<byte[]> set = new HashSet<byte[]>();
            foreach (var pos in GetDeviceMatrixOfLighting(device))
            {
                if (pos.KeyAction is KBAction KBAction)
                {
                    set.Add(KBAction.Scancode);
                }
            }
            return set;
        }
    }
    /// <summary>
    /// One stored profile: a display name plus the raw packet exchanged with the device as Base64.
    /// </summary>
    public class ProfileRaw : BaseModel, IEquatable<ProfileRaw>
    {
        public string ProfileName { get; set; }

        public byte[] ProfileRawPacket { get; set; }

        /// <summary>
        /// Equality looks only at the packet bytes. Two profiles with different names but the same
        /// bytes are equal.
        /// </summary>
        public bool Equals(ProfileRaw other)
        {
            if (ProfileRawPacket.SequenceEqual(other.ProfileRawPacket))
            {
                return true;
            }

            return false;
        }

        internal bool CompareWith(byte[] binaryData0)
        {
            // Copies the device's brightness (lighting byte 2, 0x182) and game-mode enable (0x1C0)
            // into this packet: the keyboard's own hot-keys change them, so they never cause a
            // mismatch and the in-memory packet keeps the device values afterwards. Both arrays
            // need at least 449 bytes, or an IndexOutOfRangeException is thrown.
            ProfileRawPacket[0x182] = binaryData0[0x182];
            ProfileRawPacket[0x1C0] = binaryData0[0x1C0];
            // SequenceEqual also compares lengths, so this returns true only when both arrays have
            // the same length and all bytes match after the two copied bytes are aligned.
            var ret = ProfileRawPacket.SequenceEqual(binaryData0);
            return ret;
        }

    }
}
