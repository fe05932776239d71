/*
 * Holds the editable state of one stored K300 keyboard profile and keeps three copies of it in
 * step: the decoded Protocol.Profile, the stored ProfileRaw packet, and the bindable properties
 * the UI reads. Every user-facing setter writes into Profile, re-serializes the whole profile
 * through SaveProfileToDatabase, and only then raises the change notification. Two
 * KeyLayoutViewModels are built by lambdas that match the device's logical key layout to device
 * matrices by Offset: one for per-key custom lighting, one for remapping key actions. Changes
 * pushed by the device arrive on a per-device MessageBus and through the Switch_effect event. Each
 * is applied only when it targets this instance and is then saved the same way.
 */
using Galbetor.Module.Common.KeyboardMouse;
using Galbetor.Module.K300.Protocol;
using Galbetor.UI;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyLayout;
using Galbetor.UI.Navigation;
using Newtonsoft.Json;
using NLog;
using ReactiveUI;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyAction;
using System.Reactive.Disposables;
using System.IO;
using System.Collections;

namespace Galbetor.Module.K300
{
    /// <summary>
    /// One instance per stored profile. Any code that mutates Profile must call
    /// SaveProfileToDatabase afterwards, or ProfileRaw keeps the old packet.
    /// </summary>
    public class ProfileViewModel : BaseProfileViewModel<DeviceClient>
    {
        /// <summary>
        /// Decoded once in the constructor from ProfileRaw.ProfileRawPacket; later edits go here
        /// and are serialized back from here.
        /// </summary>
        public Protocol.Profile Profile { get; }

        /// <summary>
        /// The stored record. Its ProfileRawPacket is replaced as a whole on every save.
        /// </summary>
        public ProfileRaw ProfileRaw { get; }

        /// <summary>
        /// Per-key lighting grid. Its Selected value is watched in the constructor and written into
        /// the custom lighting of Profile.
        /// </summary>
        public KeyLayoutViewModel LightingLayoutViewModel;
        /// <summary>
        /// Key remapping grid, built from Profile.KeyActions rather than from the device defaults
        /// alone.
        /// </summary>
        public KeyLayoutViewModel KeyActionViewModel;


        /// <summary>
        /// Cached copies of the colors held in LightingParam. The effect and device-report paths
        /// assign these fields directly and raise notifications by name, so they bypass the setters
        /// and do not trigger another save.
        /// </summary>
        Color _ColorPrimary;
        Color _ColorAlt;
        Color _Color_3;
        Color _Color_4;
        Color _Color_5;

        /// <summary>
        /// SetPrimaryColor and the save run on every assignment, even when the value is unchanged.
        /// RaiseAndSetIfChanged only suppresses the notification.
        /// </summary>
        public Color ColorPrimary
        {
            get => _ColorPrimary;
            set
            {
                Profile.LightingParam.SetPrimaryColor(value);
                SaveProfileToDatabase();
                this.RaiseAndSetIfChanged(ref _ColorPrimary, value);
            }
        }

        /// <summary>
        /// Same write, save, notify order as ColorPrimary, but routed to SetAuxColor.
        /// </summary>
        public Color ColorAlt
        {
            get => _ColorAlt;
            set
            {
                Profile.LightingParam.SetAuxColor(value);
                SaveProfileToDatabase();
                this.RaiseAndSetIfChanged(ref _ColorAlt, value);
            }
        }

        /// <summary>
        /// Color_3 to Color_5 repeat the pattern, each with its own LightingParam setter.
        /// </summary>
        public Color Color_3
        {
            get => _Color_3;
            set
            {
                Profile.LightingParam.SetAuxColor_3(value);
                SaveProfileToDatabase();
                this.RaiseAndSetIfChanged(ref _Color_3, value);
            }
        }

        public Color Color_4
        {
            get => _Color_4;
            set
            {
                Profile.LightingParam.SetAuxColor_4(value);
                SaveProfileToDatabase();
                this.RaiseAndSetIfChanged(ref _Color_4, value);
            }
        }
        public Color Color_5
        {
            get => _Color_5;
            set
            {
                Profile.LightingParam.SetAuxColor_5(value);
                SaveProfileToDatabase();
                this.RaiseAndSetIfChanged(ref _Color_5, value);
            }
        }

        int _LightingEffect;

        /// <summary>
        /// Setting the effect first updates LightingParam, then recomputes every visibility flag
        /// and re-reads all five colors from LightingParam. This way the panel shows exactly what
        /// the profile now holds for that effect. The device-report path in the constructor passes
        /// false instead of true as the second argument.
        /// </summary>
        public int LightingEffect
        {
            get => _LightingEffect;
            set
            {
                Profile.LightingParam.SetLightingEffect(value, true);
                SaveProfileToDatabase();
                // The third to fifth color pickers follow IsColorEnable, the same test as the
                // primary color, not a test of their own.
                VisibilityColor = Profile.LightingParam.IsColorEnable()?Visibility.Visible:Visibility.Collapsed;
                VisibilityColorAlt = Profile.LightingParam.IsColorAltEnable()?Visibility.Visible:Visibility.Collapsed;
                VisibilityColor3 = Profile.LightingParam.IsColorEnable() ? Visibility.Visible : Visibility.Collapsed;
                VisibilityColor4 = Profile.LightingParam.IsColorEnable() ? Visibility.Visible : Visibility.Collapsed;
                VisibilityColor5 = Profile.LightingParam.IsColorEnable() ? Visibility.Visible : Visibility.Collapsed;
                VisibilityFrequency = Profile.LightingParam.IsFrequencyEnable()?Visibility.Visible:Visibility.Collapsed;
                VisibilityLayout = Profile.LightingParam.IsLayoutEnable()?Visibility.Visible:Visibility.Collapsed;
                // Backing fields are assigned directly so the color setters are not re-entered,
                // which would write and save each color again.
                _ColorPrimary = Profile.LightingParam.GetColor();
                this.RaisePropertyChanged("ColorPrimary");
                _ColorAlt = Profile.LightingParam.GetColorAlt();
                this.RaisePropertyChanged("ColorAlt");
                _Color_3 = Profile.LightingParam.GetColor_3();
                this.RaisePropertyChanged("Color_3");
                _Color_4 = Profile.LightingParam.GetColor_4();
                this.RaisePropertyChanged("Color_4");
                _Color_5 = Profile.LightingParam.GetColor_5();
                this.RaisePropertyChanged("Color_5");
                // The effect itself is notified last, after all dependent values are already
                // consistent.
                this.RaiseAndSetIfChanged(ref _LightingEffect, value);
            }

        }

        /// <summary>
        /// The visibility properties are plain notifying values; they are only recomputed when the
        /// lighting effect changes.
        /// </summary>
        Visibility _VisibilityColor;
        public Visibility VisibilityColor
        {
            get => _VisibilityColor;
            set { this.RaiseAndSetIfChanged(ref _VisibilityColor, value); }
        }

        Visibility _VisibilityColorAlt;
        public Visibility VisibilityColorAlt
        {
            get => _VisibilityColorAlt;
            set { this.RaiseAndSetIfChanged(ref _VisibilityColorAlt, value); }
        }

        Visibility _VisibilityColor3;
        public Visibility VisibilityColor3
        {
            get => _VisibilityColor3;
            set { this.RaiseAndSetIfChanged(ref _VisibilityColor3, value); }
        }

        Visibility _VisibilityColor4;
        public Visibility VisibilityColor4
        {
            get => _VisibilityColor4;
            set { this.RaiseAndSetIfChanged(ref _VisibilityColor4, value); }
        }

        Visibility _VisibilityColor5;
        public Visibility VisibilityColor5
        {
            get => _VisibilityColor5;
            set { this.RaiseAndSetIfChanged(ref _VisibilityColor5, value); }
        }

        Visibility _VisibilityFrequency;
        public Visibility VisibilityFrequency
        {
            get => _VisibilityFrequency;
            set { this.RaiseAndSetIfChanged(ref _VisibilityFrequency, value); }
        }

        Visibility _VisibilityLayout;
        public Visibility VisibilityLayout
        {
            get => _VisibilityLayout;
            set { this.RaiseAndSetIfChanged(ref _VisibilityLayout, value); }
        }

        /// <summary>
        /// Each color command opens a picker seeded with the current color and assigns the result
        /// through the matching property, so a confirmed pick is both stored and saved.
        /// </summary>
        public readonly ReactiveCommand<Unit, Unit> CommandColor;
        public readonly ReactiveCommand<Unit, Unit> CommandColorAlt;
        public readonly ReactiveCommand<Unit, Unit> CommandColor_3;
        public readonly ReactiveCommand<Unit, Unit> CommandColor_4;
        public readonly ReactiveCommand<Unit, Unit> CommandColor_5;
        public readonly ReactiveCommand<Unit, Unit> Command_test;
        /// <summary>
        /// Bound to a mouse-enter event; the command only writes to the console.
        /// </summary>
        public ReactiveUI.ReactiveCommand<System.Windows.Input.MouseEventArgs, System.Reactive.Unit> ColorButton_MouseEnter { get; private set; }




        /// <summary>
        /// Writes to the console, then emits a single Unit and completes.
        /// </summary>
        IObservable<Unit> ColorButton_MouseEnterExecute(MouseEventArgs e)
        {
            Console.WriteLine("Mouse Enter");
            return Observable.Return(new Unit());
        }


        /// <summary>
        /// Assigned in the constructor as an alias of LightingLayoutViewModel.ClearAllCommand, so
        /// both names run the same command.
        /// </summary>
        public readonly ReactiveCommand<Unit, Unit> CommandCustomLightingClearAll;

        int _Frequency;
        /// <summary>
        /// Uses the same write, save, notify order as the color setters.
        /// </summary>
        public int Frequency { 
            get => _Frequency; 
            set 
            {
                Profile.LightingParam.SetFrequency(value);
                SaveProfileToDatabase();
                this.RaiseAndSetIfChanged(ref _Frequency, value);
            }
        }

        bool _DisableWin;
        /// <summary>
        /// The four game-mode flags each write through their own Profile setter and save the whole
        /// profile before notifying.
        /// </summary>
        public bool DisableWin { 
            get => _DisableWin; 
            set 
            {
                Profile.SetGameModeDisableWin(value);
                SaveProfileToDatabase();
                this.RaiseAndSetIfChanged(ref _DisableWin, value);
            }
        }

        bool _DisableShiftTab;
        public bool DisableShiftTab
        {
            get => _DisableShiftTab; 
            set 
            {
                Profile.SetGameModeDisableShiftTab(value);
                SaveProfileToDatabase();
                this.RaiseAndSetIfChanged(ref _DisableShiftTab, value);
            }
        }

        bool _DisableAltTab;
        public bool DisableAltTab { 
            get => _DisableAltTab; 
            set 
            {
                Profile.SetGameModeDisableAltTab(value);
                SaveProfileToDatabase();
                this.RaiseAndSetIfChanged(ref _DisableAltTab, value);
            }
        }

        bool _DisableAltF4;
        public bool DisableAltF4
        {
            get => _DisableAltF4; 
            set 
            {
                Profile.SetGameModeDisableAltF4(value);
                SaveProfileToDatabase();
                this.RaiseAndSetIfChanged(ref _DisableAltF4, value);
            }
        }

        static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        protected IDisposable KeyEvent;

        /// <summary>
        /// Re-serializes the entire Profile with GetRawPacket on each call, so every single
        /// property change writes the full packet through Updata.
        /// </summary>
        protected void SaveProfileToDatabase()
        {
            ProfileRaw.ProfileRawPacket = Profile.GetRawPacket();
            ProfileRaw.Updata();
        }

        /// <summary>
        /// Profile is decoded before either layout view model is created, because both layout
        /// builders read from Profile.
        /// </summary>
        public ProfileViewModel(ProfileRaw profile_raw, DeviceClient deviceClient) : base(deviceClient)
        {
            deviceClient.Switch_effect += DeviceClient_Switch_effect;
            // Registering the unsubscription in Disposables detaches the handler when this view
            // model is disposed. Without it, the device client would keep calling into a discarded
            // page.
            Disposable.Create(() => deviceClient.Switch_effect -= DeviceClient_Switch_effect).DisposeWith(Disposables);

            ProfileRaw = profile_raw;
            ProfileName = profile_raw.ProfileName;

            // The Profile constructor reads its fields sequentially from this in-memory copy of
            // the stored packet.
            var reader = new BinaryReader(new MemoryStream(profile_raw.ProfileRawPacket));
            Profile = new Protocol.Profile(deviceClient, reader);
            

            // Rebuilds the lighting grid in place. It clears the list, then walks the logical
            // layout. Each location is matched by Offset against the lighting matrix, and
            // locations with no match or with a non-rectangular shape produce no button.
            Action<IList<KeyLayoutButtonViewModel>> BuildQuantumLightingLayout = key_button_lists =>
            {
                Logger.Trace("Build layout");
                var EffectKeyMatrix = K300Extra.GetDeviceMatrixOfLighting(deviceClient.Device);
                var localLayout = K300Extra.GetLogicLayout(deviceClient.Device);

                // The scancodes currently marked for custom lighting; a key is highlighted when
                // its scancode appears here.
                var QLKeys = Profile.LightingParam.GetCustomLightingOfSelectedKey();

                key_button_lists.Clear();
                foreach (var location in localLayout)
                {
                    Logger.Trace("Add key: location({0})", location.Offset);
                    // Only the first matrix entry with this Offset is used; any later duplicates
                    // are ignored.
                    var key = EffectKeyMatrix.FirstOrDefault(x => x.Offset == location.Offset);

                    Console.WriteLine(key?.Offset + "|"+key?.KeyAction);
                    if (key != null)
                    {
                        bool hasLighting = false;
                        // True when any stored sequence equals the key's scancode byte for byte.
                        // For example, if the key's Scancode is [x] and QLKeys holds [x],
                        // hasLighting becomes true. Keys whose action is not a KBAction are never
                        // highlighted.
                        if(QLKeys.Count(x => { return key.KeyAction is KBAction kBAction && kBAction.Scancode.SequenceEqual(x); }) > 0)
                        {
                            hasLighting = true;
                        }
                        
                        // The matrix action serves as both default and current action, because the
                        // lighting grid shows the physical key, not its remapping.
                        var action = new Galbetor.UI.KeyAction.Keyboard.DeviceButtonAction(key.Offset,key.KeyAction,key.KeyAction);
                        // The key at offset 96 whose current action is named "Windows" gets its
                        // default action relabeled "Fn".
                        if (action.CurrentAction.Name == "Windows" && key.Offset == 96)
                        {
                            action.DefaultAction.Name = "Fn";
                        }

                        if (location is KeyLayoutRectLocation rect)
                        {
                            var button = new KeyLayoutButtonViewModel(rect, action, hasLighting, this.CurrentDeviceClient);
                            key_button_lists.Add(button);
                        }

                        Logger.Trace("Add key: Off = {0} DOff = {2}: Sc={1}", location.Offset, key.KeyAction.Name, key.Offset);
                    }
                }
                Logger.Trace("build layout finshed!");

            };
            // 顯示初始特效
            _LightingEffect = Profile.LightingParam.GetEffect();
            // Initial visibility and frequency go straight into backing fields, so construction
            // raises no notifications and causes no saves.
            _VisibilityColor = Profile.LightingParam.IsColorEnable()?Visibility.Visible:Visibility.Collapsed;
            _VisibilityColorAlt = Profile.LightingParam.IsColorAltEnable()?Visibility.Visible:Visibility.Collapsed;
            _VisibilityFrequency = Profile.LightingParam.IsFrequencyEnable()?Visibility.Visible:Visibility.Collapsed;
            _VisibilityLayout = Profile.LightingParam.IsLayoutEnable()?Visibility.Visible:Visibility.Collapsed;
            _Frequency = Profile.LightingParam.GetFrequency();

            // The lighting grid is given its build lambda and the device it should read matrices
            // from.
            LightingLayoutViewModel = new KeyLayoutViewModel(BuildQuantumLightingLayout, deviceClient.Device);
            // Only a dialog result of true assigns the color. Cancelling or closing leaves both
            // the profile and the stored packet untouched.
            CommandColor = ReactiveCommand.Create(() =>
            {
                var dlg = new ColorPickDialogView(this.CurrentDeviceClient.Disposables){ Owner = System.Windows.Application.Current.MainWindow, SelectedColor = this.ColorPrimary};

                if (dlg.ShowDialog() == true)
                {
                    this.ColorPrimary = dlg.SelectedColor;
                }

            });
            CommandColorAlt = ReactiveCommand.Create(() =>
            {
                var dlg = new ColorPickDialogView(this.CurrentDeviceClient.Disposables){ Owner = System.Windows.Application.Current.MainWindow, SelectedColor = this.ColorAlt };

                if (dlg.ShowDialog() == true)
                {
                    this.ColorAlt = dlg.SelectedColor;
                }

            });
            CommandColor_3 = ReactiveCommand.Create(() =>
            {
                var dlg = new ColorPickDialogView(this.CurrentDeviceClient.Disposables) { Owner = System.Windows.Application.Current.MainWindow, SelectedColor = this.Color_3 };

                if (dlg.ShowDialog() == true)
                {
                    this.Color_3 = dlg.SelectedColor;
                }

            });
            CommandColor_4 = ReactiveCommand.Create(() =>
            {
                var dlg = new ColorPickDialogView(this.CurrentDeviceClient.Disposables) { Owner = System.Windows.Application.Current.MainWindow, SelectedColor = this.Color_4 };

                if (dlg.ShowDialog() == true)
                {
                    this.Color_4 = dlg.SelectedColor;
                }

            });
            CommandColor_5 = ReactiveCommand.Create(() =>
            {
                var dlg = new ColorPickDialogView(this.CurrentDeviceClient.Disposables) { Owner = System.Windows.Application.Current.MainWindow, SelectedColor = this.Color_5 };

                if (dlg.ShowDialog() == true)
                {
                    this.Color_5 = dlg.SelectedColor;
                }

            });

            ColorButton_MouseEnter = ReactiveCommand.CreateFromObservable<MouseEventArgs, Unit>(ColorButton_MouseEnterExecute);

            Command_test = ReactiveCommand.Create(() =>
            {
                Console.WriteLine("hello! Command_test");

            });


            // Colors are loaded into backing fields for the same reason as the visibility values:
            // nothing is saved during construction.
            _ColorPrimary = Profile.LightingParam.GetColor();
            _ColorAlt = Profile.LightingParam.GetColorAlt();
            _Color_3 = Profile.LightingParam.GetColor_3();
            _Color_4 = Profile.LightingParam.GetColor_4();
            _Color_5 = Profile.LightingParam.GetColor_5();
            
            CommandCustomLightingClearAll = this.LightingLayoutViewModel.ClearAllCommand;
            
            // Rebuilds the remapping grid in place. Each logical location is matched by Offset
            // against the action matrix. The resulting device key is then matched to the profile's
            // key-matrix entry whose default KBAction equals it.
            Action<IList<KeyLayoutButtonViewModel>> BuildProgramKeyActionLayout = key_button_lists =>
            {
                Logger.Trace("Build layout");
                var deviceMatrix = K300Extra.GetDeviceMatrixOfAction(deviceClient.Device);
                var localLayout = K300Extra.GetLogicLayout(deviceClient.Device);
                // Layout_Type is static, so each rebuild overwrites a value shared by every K300
                // profile page.
                K300Extra.Layout_Type = K300Extra.GetK300KeyboardLayout(deviceClient.Device);
                key_button_lists.Clear();

                var KeyMatrix = Profile.KeyActions.GetKeyMatrix();

                foreach (var location in localLayout)
                {
                    Logger.Trace("Add key: location({0})", location.Offset);
                    var key = deviceMatrix.FirstOrDefault(x => x.Offset == location.Offset);
                    if (key != null)
                    {
                        // Only the first entry whose default action equals the device key's
                        // KBAction is taken. Entries that are not KBAction on either side never
                        // match.
                        var action = KeyMatrix.FirstOrDefault(x => 
                        { 
                            if (x.DefaultAction is KBAction kbaction1)
                            {
                                if (key.KeyAction is KBAction kbaction2)
                                {
                                    return kbaction1.Equals(kbaction2);
                                }
                            }
                            return false; 
                        });

                        // When a key is currently mapped to Fn, its default is labeled Fn as well,
                        // so both sides of the button show the same name.
                        if (action != null && action.CurrentAction.Name == "Fn")
                        {
                            action.DefaultAction.Name = "Fn";
                        }

                        if(location is KeyLayoutRectLocation rect)
                        {
                            // The third argument is true for keys whose action has not been
                            // modified. The context menu for each button is produced by the device
                            // client.
                            var button = new KeyLayoutButtonViewModel(rect, action, !action.IsModified(), this.CurrentDeviceClient, db => deviceClient.GenerateKeyActionContextMenu(db), true, true);
                            key_button_lists.Add(button);
                        }
                        
                        Logger.Trace("Add key: Off = {0} DOff = {2}: Sc={1}", location.Offset, key.KeyAction.Name, key.Offset);
                    }
                        
                }

                Logger.Trace("build layout finshed!");
            };

            KeyActionViewModel = new KeyLayoutViewModel(BuildProgramKeyActionLayout, deviceClient.Device);

            // Game-mode flags are loaded last, again into backing fields so construction saves
            // nothing.
            _DisableWin = Profile.GetGameModeDisableWin();
            _DisableShiftTab = Profile.GetGameModeDisableShiftTab();
            _DisableAltTab = Profile.GetGameModeDisableAltTab();
            _DisableAltF4 = Profile.GetGameModeDisableAltF4();

            // WhenAnyValue emits the current value on subscription. Skip(1) drops that first
            // emission, so opening the page does not rewrite the custom lighting. Null selections
            // are ignored.
            this.WhenAnyValue(m => m.LightingLayoutViewModel.Selected)
                .Skip(1)
                .Subscribe(Selected =>
                {
                    if (Selected != null)
                    {
                        Logger.Trace("Lighting Selected Changed!!");
                        Profile.LightingParam.SetCustomLightingOfSelectedKey(Selected);
                        SaveProfileToDatabase();
                    }
                });

            // The bus is resolved with the device path as its contract, so only messages for this
            // device reach these subscriptions.
            MessageBus messageBus = Locator.Current.GetService<MessageBus>(deviceClient.Device.DevicePath);

            // Every profile page of the device listens on the same bus. The reference check on
            // profile.Detail limits the update to the page the message targets, and ObserveOn
            // moves the work onto the UI thread before properties are touched.
            messageBus.Listen<(IRoutableDeviceProfile profile, int index, byte[] reportData)>("OnCurrentEffectIndexChanged")
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(param =>
                {
                    if (ReferenceEquals(param.profile.Detail, this))
                    {
                        // reportData[1] is translated by GetType; for example, a value of 0x4
                        // yields effect index 2.
                        _LightingEffect = GetType(param.reportData[1]);
                        Profile.LightingParam.SetLightingEffect(_LightingEffect, false);
                        VisibilityColor = Profile.LightingParam.IsColorEnable() ? Visibility.Visible : Visibility.Collapsed;
                        VisibilityColorAlt = Profile.LightingParam.IsColorAltEnable() ? Visibility.Visible : Visibility.Collapsed;
                        VisibilityColor3 = Profile.LightingParam.IsColorEnable() ? Visibility.Visible : Visibility.Collapsed;
                        VisibilityColor4 = Profile.LightingParam.IsColorEnable() ? Visibility.Visible : Visibility.Collapsed;
                        VisibilityColor5 = Profile.LightingParam.IsColorEnable() ? Visibility.Visible : Visibility.Collapsed;
                        VisibilityFrequency = Profile.LightingParam.IsFrequencyEnable()?Visibility.Visible:Visibility.Collapsed;
                        VisibilityLayout = Profile.LightingParam.IsLayoutEnable()?Visibility.Visible:Visibility.Collapsed;

                        //顏色
                        _ColorPrimary = new System.Windows.Media.Color { R = param.reportData[16], G = param.reportData[17], B = param.reportData[18], A = 255 };
                        // The report bytes are copied into LightParam at the same indices they
                        // occupy in the report. Each color is three bytes (16–18, 20–22, 24–26,
                        // 28–30, 32–34), and the byte after each triple is not read.
                        Profile.LightingParam.LightParam[16] = param.reportData[16];
                        Profile.LightingParam.LightParam[17] = param.reportData[17];
                        Profile.LightingParam.LightParam[18] = param.reportData[18];
                        this.RaisePropertyChanged("ColorPrimary");
                        _ColorAlt = new System.Windows.Media.Color { R = param.reportData[20], G = param.reportData[21], B = param.reportData[22], A = 255 };
                        Profile.LightingParam.LightParam[20] = param.reportData[20];
                        Profile.LightingParam.LightParam[21] = param.reportData[21];
                        Profile.LightingParam.LightParam[22] = param.reportData[22];
                        this.RaisePropertyChanged("ColorAlt");
                        _Color_3 = new System.Windows.Media.Color { R = param.reportData[24], G = param.reportData[25], B = param.reportData[26], A = 255 };
                        Profile.LightingParam.LightParam[24] = param.reportData[24];
                        Profile.LightingParam.LightParam[25] = param.reportData[25];
                        Profile.LightingParam.LightParam[26] = param.reportData[26];
                        this.RaisePropertyChanged("Color_3");
                        _Color_4 = new System.Windows.Media.Color { R = param.reportData[28], G = param.reportData[29], B = param.reportData[30], A = 255 };
                        Profile.LightingParam.LightParam[28] = param.reportData[28];
                        Profile.LightingParam.LightParam[29] = param.reportData[29];
                        Profile.LightingParam.LightParam[30] = param.reportData[30];
                        this.RaisePropertyChanged("Color_4");
                        _Color_5 = new System.Windows.Media.Color { R = param.reportData[32], G = param.reportData[33], B = param.reportData[34], A = 255 };
                        Profile.LightingParam.LightParam[32] = param.reportData[32];
                        Profile.LightingParam.LightParam[33] = param.reportData[33];
                        Profile.LightingParam.LightParam[34] = param.reportData[34];
                        this.RaisePropertyChanged("Color_5");
                        // The effect was changed through its backing field, so its notification is
                        // raised by hand. The profile is then saved once for the whole report.
                        this.RaisePropertyChanged("LightingEffect");

                        SaveProfileToDatabase();
                    }
                })
                .DisposeWith(Disposables);

            // Filtered to this page like the effect messages, then handed to KeyPressed on the UI
            // thread.
            messageBus.Listen<(IRoutableDeviceProfile profile, HashSet<ushort> pressedEventData)>("OnKeyPressedEvent")
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(param =>
            {
                if (ReferenceEquals(param.profile.Detail, this))
                {
                    KeyPressed(param.pressedEventData);
                }
            }).DisposeWith(Disposables);



            // 接受到更改按鍵功能信息
            messageBus.Listen<(IRoutableDeviceProfile profile, IDeviceButtonAction button, IBareButtonAction mapping)>("ProfileChangeKeyAction")
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(param =>
                {
                    // The new mapping is stored in Profile.KeyActions and saved; this handler does
                    // not rebuild the key grid.
                    if (ReferenceEquals(param.profile.Detail, this))
                    {
                        Logger.Trace("ChangeKeyAction in {2}: {0} to {1}", param.button.DefaultAction.Name, param.mapping.Name, param.profile.ProfileName);
                        Profile.KeyActions.SetAction(param.button, param.mapping);
                        SaveProfileToDatabase();
                    }
                })
                .DisposeWith(Disposables);
        }
        /// <summary>
        /// Translates the effect byte from a device report into the index used by LightingEffect:
        /// 0xb→0, 0x8→1, 0x4→2, 0x1→3, 0xc→4, 0xd→5. Any other byte, including 0, also returns 0.
        /// </summary>
        public int GetType(byte type)
        {
            switch (type)
            {
                case 0xb:
                    return 0;
                case 0x8:
                    return 1;
                case 0x4:
                    return 2;
                case 0x1:
                    return 3;
                case 0xc:
                    return 4;
                case 0xd:
                    return 5;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// type_index is not used. The handler only advances the selected page's effect by one and
        /// wraps 5 back to 0, so 3 becomes 4 and 5 becomes 0.
        /// </summary>
        public void DeviceClient_Switch_effect(int type_index)
        {
            // Every profile page of the device listens; only the selected one changes.
            if (!ReferenceEquals(CurrentDeviceClient.SelectedProfileDetail, this))
            {
                return;
            }
            // Dispatcher.Invoke runs the change synchronously on the UI thread. The assignment
            // goes through the LightingEffect setter, so visibility, colors and the stored packet
            // are all updated.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (LightingEffect == 5)
                {
                    LightingEffect = 0;
                }
                else
                {
                    LightingEffect += 1;
                }
            });
        }

        /// <summary>
        /// The two codes are tested independently, so a set containing both toggles game mode and
        /// brightness, saving after each.
        /// </summary>
        protected void KeyPressed(HashSet<ushort> pressed)
        {
            // Logs the whole pressed set as a comma-separated list before any code is checked.
            Logger.Debug("key event / pressed: {0}", string.Join(",", pressed));

            // Check for Game profile toggle for the Device. Currently disables WIN key.
            if (pressed.Contains(0x0C01))
            {
                Profile.ToggleGameMode();
                SaveProfileToDatabase();
            }

            // Check for Brightness modifier
            if (pressed.Contains(0x0C03))
            {
                Profile.LightingParam.ToggleLightingBrightness();
                SaveProfileToDatabase();
                Logger.Debug("Current brightness: {0}", Profile.LightingParam.GetBrightness());
            }
        }
    }
}
