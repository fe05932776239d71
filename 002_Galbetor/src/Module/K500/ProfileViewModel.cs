/*
 * Presents one stored K500 profile for editing. It parses the record's packet into a Profile and
 * exposes lighting and game-mode settings as bindable properties. Each setter writes to the
 * Profile and then saves the whole serialized packet back to the record. Two key layout view
 * models are built by joining the device's logical key locations to its lighting or action matrix
 * by Offset, one for picking custom-lit keys and one for remapping key actions. A per-device
 * message bus delivers key presses and action changes, and only messages aimed at this instance
 * are applied.
 */
using ReactiveUI;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;

using System.IO;
using System.Windows;
using System.Windows.Media;

using Newtonsoft.Json.Linq;
using NLog;
using Splat;

using Galbetor;
using Galbetor.Service;
using Galbetor.UI;
using Galbetor.UI.KeyLayout;
using Galbetor.UI.KeyLayout.Mutation;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.Navigation;
using Galbetor.Module.Common.KeyboardMouse;
using Galbetor.Module.K500.Protocol;
using Galbetor.Module.K500.Protocol.Layout;
using Galbetor.Module.K500.Protocol.Layout.Mutation;

namespace Galbetor.Module.K500
{
    /// <summary>
    ///     device profile
    /// </summary>
    public class ProfileViewModel : BaseProfileViewModel<DeviceClient>
    {
        /// <summary>
        ///     device profile
        /// </summary>
        public Profile Profile { get; }

        /// <summary>
        /// The stored record whose ProfileRawPacket is parsed in the constructor and overwritten by
        /// every save.
        /// </summary>
        public ProfileRaw ProfileRaw { get; }

        /// <summary>
        /// Built from the lighting matrix; its Selected value is written into the profile's custom
        /// lighting selection.
        /// </summary>
        public KeyLayoutViewModel LightingLayoutViewModel;
        /// <summary>
        /// Built from the key-action matrix, paired with the profile's stored key actions.
        /// </summary>
        public KeyLayoutViewModel KeyActionViewModel;


        #region LightingProperty
        public Color ColorPrimary
        {
            get
            {
                return this._ColorPrimary;
            }
            set
            {
                // The color is written for the effect currently held in _LightingEffect.
                Profile.LightingParam.SetPrimaryColor(this._LightingEffect, value);
                // Each setter writes the profile, saves, then notifies. The save runs even when
                // the new value equals the old one, since RaiseAndSetIfChanged only decides
                // whether to notify.
                SaveProfileToDatabase();
                this.RaiseAndSetIfChanged(ref _ColorPrimary, value);
            }
        }

        public Color ColorAlt
        {
            get
            {
                return this._ColorAlt;
            }
            set
            {
                Profile.LightingParam.SetAuxColor(this._LightingEffect, value);
                SaveProfileToDatabase();
                this.RaiseAndSetIfChanged(ref _ColorAlt, value);
            }
        }


        public int LightingEffect
        {
            get
            {
                return this._LightingEffect;
            }
            set
            {
                // The colors stored for the new effect are loaded first, so SetLightingEffect
                // receives that effect's own colors rather than the previous effect's.
                this._ColorPrimary = Profile.LightingParam.GetColor(value, false);
                this._ColorAlt = Profile.LightingParam.GetColorAlt(value, false);

                Profile.LightingParam.SetLightingEffect(value, this._ColorPrimary, this._ColorAlt);
                SaveProfileToDatabase();

                // Which controls show depends on the newly applied effect, so visibility is worked
                // out only after SetLightingEffect.
                this.VisibilityColor = Profile.LightingParam.IsColorEnable() ? Visibility.Visible : Visibility.Collapsed;
                this.VisibilityColorAlt = Profile.LightingParam.IsColorAltEnable() ? Visibility.Visible : Visibility.Collapsed;
                this.VisibilityFrequency = Profile.LightingParam.IsFrequencyEnable() ? Visibility.Visible : Visibility.Collapsed;
                this.VisibilityLayout = Profile.LightingParam.IsLayoutEnable() ? Visibility.Visible : Visibility.Collapsed;

                // The color fields were written directly above, bypassing their setters, so their
                // change notifications are raised here by hand.
                this.RaisePropertyChanged("ColorPrimary");
                this.RaisePropertyChanged("ColorAlt");
                // Assigned last, so _LightingEffect still holds the old effect during the steps
                // above; only value is used for the new one.
                this.RaiseAndSetIfChanged(ref _LightingEffect, value);
            }
        }

        public Visibility VisibilityColor
        {
            get
            {
                return this._VisibilityColor;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _VisibilityColor, value);
            }
        }

        public Visibility VisibilityColorAlt
        {
            get
            {
                return this._VisibilityColorAlt;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _VisibilityColorAlt, value);
            }
        }

        public Visibility VisibilityFrequency
        {
            get
            {
                return this._VisibilityFrequency;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _VisibilityFrequency, value);
            }
        }


        public Visibility VisibilityLayout
        {
            get
            {
                return this._VisibilityLayout;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _VisibilityLayout, value);
            }
        }

        /// <summary>
        /// Each command opens a color picker owned by the main window and assigns the result
        /// through the matching color property, so a chosen color is stored and saved; cancelling
        /// changes nothing.
        /// </summary>
        public readonly ReactiveCommand<Unit, Unit> CommandColor;
        public readonly ReactiveCommand<Unit, Unit> CommandColorAlt;

        /// <summary>
        /// The same command object as the lighting layout's ClearAllCommand.
        /// </summary>
        public readonly ReactiveCommand<Unit, Unit> CommandCustomLightingClearAll;

        public int Frequency
        {
            get
            {
                return this._Frequency;
            }
            set
            {
                Profile.LightingParam.SetFrequency(value);
                SaveProfileToDatabase();
                this.RaiseAndSetIfChanged(ref _Frequency, value);
            }
        }
        #endregion



        #region GameModeProperty
        public bool DisableWin
        {
            get => this._DisableWin;
            set
            {
                // Game-mode flags follow the same write, save, notify order as the lighting
                // setters.
                Profile.SetGameModeDisableWin(value);
                SaveProfileToDatabase();
                this.RaiseAndSetIfChanged(ref _DisableWin, value);
            }
        }

        public bool DisableShiftTab
        {
            get => this._DisableShiftTab;
            set
            {
                Profile.SetGameModeDisableShiftTab(value);
                SaveProfileToDatabase();
                this.RaiseAndSetIfChanged(ref _DisableShiftTab, value);
            }
        }

        public bool DisableAltTab
        {
            get => this._DisableAltTab;
            set
            {
                Profile.SetGameModeDisableAltTab(value);
                SaveProfileToDatabase();
                this.RaiseAndSetIfChanged(ref _DisableAltTab, value);
            }
        }


        public bool DisableAltF4
        {
            get
            {
                return this._DisableAltF4;
            }
            set
            {
                Profile.SetGameModeDisableAltF4(value);
                SaveProfileToDatabase();
                this.RaiseAndSetIfChanged(ref _DisableAltF4, value);
            }
        }
        #endregion

        protected void SaveProfileToDatabase()
        {
            // Serializes the whole Profile, not just the changed field, so every save rewrites the
            // full packet before Updata persists the record.
            this.ProfileRaw.ProfileRawPacket = Profile.GetRawPacket();
            this.ProfileRaw.Updata();
        }



        public ProfileViewModel(ProfileRaw profile_raw, DeviceClient deviceClient) : base(deviceClient)
        {
            this.ProfileRaw = profile_raw;
            this.ProfileName = profile_raw.ProfileName;

            // The packet is parsed once here. Later changes live in Profile and reach ProfileRaw
            // only through SaveProfileToDatabase.
            Profile = new Profile(deviceClient, new BinaryReader(new MemoryStream(profile_raw.ProfileRawPacket)));

            //
            // Layout
            //

            Action<IList<KeyLayoutButtonViewModel>> Lighting_SelectableKeyLayout_Initalize = (key_button_lists) =>
            {
                // Rebuilds the list from scratch on each run. Every logical location is joined to
                // the lighting matrix by Offset, locations with no matching key are skipped, and
                // only rectangular locations become buttons.
                Logger.Trace("Build layout");
                var keyMatrix = deviceClient.Device.GetDeviceMatrixOfLighting();
                var logicLocations = deviceClient.Device.GetLogicLayout();
                var selected = Profile.LightingParam.GetCustomLightingOfSelectedKey();
                key_button_lists.Clear();
                foreach (var location in logicLocations)
                {
                    Logger.Trace("Add key: location({0})", location.Offset);
                    var key = keyMatrix.FirstOrDefault(x => x.Offset == location.Offset);
                    if (key != null)
                    {
                        var selectedFlag = false;
                        // A key starts selected when its KBAction scancode has the same bytes as
                        // any stored selection entry; keys whose action is not a KBAction never
                        // start selected.
                        if (selected.Count(x => (key.KeyAction is KBAction kb && kb.Scancode.SequenceEqual(x)) == true) > 0) selectedFlag = true;
                        // The key's own action is passed as both the default and the current
                        // action.
                        var dbAction = new DeviceButtonAction(key.Offset, key.KeyAction, key.KeyAction);
                        if (location is KeyLayoutRectLocation _loc)
                        {
                            var button_vm = new KeyLayoutButtonViewModel(_loc, dbAction, selectedFlag, deviceClient, canBeSelect: true);
                            key_button_lists.Add(button_vm);
                        }
                        Logger.Trace("Add key: Off = {0} DOff = {2}: Sc={1}", location.Offset, key.KeyAction.Name, key.Offset);
                    }
                }
                Logger.Trace("build layout finshed!");
            };

            //
            // Lighting Property
            //
            this._LightingEffect = Profile.LightingParam.GetEffect();

            // Backing fields are seeded directly rather than through the setters, which would
            // write to the profile and save during construction. _LightingEffect is loaded first
            // because the color reads below depend on it.
            this._VisibilityColor = Profile.LightingParam.IsColorEnable() ? Visibility.Visible : Visibility.Collapsed;
            this._VisibilityColorAlt = Profile.LightingParam.IsColorAltEnable() ? Visibility.Visible : Visibility.Collapsed;
            this._VisibilityFrequency = Profile.LightingParam.IsFrequencyEnable() ? Visibility.Visible : Visibility.Collapsed;
            this._VisibilityLayout = Profile.LightingParam.IsLayoutEnable() ? Visibility.Visible : Visibility.Collapsed;


            this._Frequency = Profile.LightingParam.GetFrequency();

            LightingLayoutViewModel = new KeyLayoutViewModel(Lighting_SelectableKeyLayout_Initalize, deviceClient.Device);

            this.CommandColor = ReactiveCommand.Create(() => {
                var color_dialog = new ColorPickDialogView(CurrentDeviceClient.Disposables) { Owner = Application.Current.MainWindow, SelectedColor = ColorPrimary };
                if (color_dialog.ShowDialog() == true)
                {
                    ColorPrimary = color_dialog.SelectedColor;
                }
            });

            this.CommandColorAlt = ReactiveCommand.Create(() => {
                var color_dialog = new ColorPickDialogView(CurrentDeviceClient.Disposables) { Owner = Application.Current.MainWindow, SelectedColor = ColorAlt };
                if (color_dialog.ShowDialog() == true)
                {
                    ColorAlt = color_dialog.SelectedColor;
                }
            });

            // Reads the colors for the stored effect; these initial reads pass true where the
            // LightingEffect setter passes false.
            this._ColorPrimary = Profile.LightingParam.GetColor(_LightingEffect, true);
            this._ColorAlt = Profile.LightingParam.GetColorAlt(_LightingEffect, true);

            this.CommandCustomLightingClearAll = LightingLayoutViewModel.ClearAllCommand;

            #region Update With Key Action Layout.
            Action<IList<KeyLayoutButtonViewModel>> Keyboard_KeySelectableLayout_Initalize = (key_button_lists) =>
            {
                Logger.Trace("Build layout");
                var keyMatrix = deviceClient.Device.GetDeviceMatrixOfAction();
                var logicLocations = deviceClient.Device.GetLogicLayout();
                key_button_lists.Clear();
                // Stored actions are matched to matrix keys by default action, not by offset: the
                // first stored action whose default KBAction equals the key's KBAction is used.
                var keyActions = Profile.KeyActions.GetKeyMatrix();
                foreach (var location in logicLocations)
                {
                    Logger.Trace("Add key: location({0})", location.Offset);
                    var key = keyMatrix.FirstOrDefault(x => x.Offset == location.Offset);
                    if (key != null)
                    {
                        var dbAction = keyActions.FirstOrDefault(x =>
                        {
                            if (x.DefaultAction is KBAction kb)
                            {
                                if (key.KeyAction is KBAction db)
                                {
                                    return kb.Equals(db);
                                }
                            }
                            return false;
                        });

                       
                        if (location is KeyLayoutRectLocation _loc)
                        {
                            // The third argument is true when the key's stored action is
                            // unmodified. The button also gets a context-menu factory from the
                            // device client.
                            var button_vm = new KeyLayoutButtonViewModel(_loc, dbAction, !dbAction.IsModified(), deviceClient, db=>deviceClient.GenerateKeyActionContextMenu(db), true, true);
                            key_button_lists.Add(button_vm);
                        }
                        Logger.Trace("Add key: Off = {0} DOff = {2}: Sc={1}", location.Offset, key.KeyAction.Name, key.Offset);
                    }
                }
                Logger.Trace("build layout finshed!");
            };


            this.KeyActionViewModel = new KeyLayoutViewModel(Keyboard_KeySelectableLayout_Initalize, deviceClient.Device);
            #endregion


            //
            //  Profile Mode
            //
            this._DisableWin = Profile.GetGameModeDisableWin();
            this._DisableShiftTab = Profile.GetGameModeDisableShiftTab();
            this._DisableAltTab = Profile.GetGameModeDisableAltTab();
            this._DisableAltF4 = Profile.GetGameModeDisableAltF4();

            // Skip(1) drops the value WhenAnyValue emits on subscription, so only later selection
            // changes are stored. A null selection is ignored and nothing is saved.
            this.WhenAnyValue(m => m.LightingLayoutViewModel.Selected).Skip(1).Subscribe(Selected =>
            {
                if (Selected != null)
                {
                    Logger.Trace("Lighting Selected Changed!!");
                    Profile.LightingParam.SetCustomLightingOfSelectedKey(Selected);
                    SaveProfileToDatabase();
                }
            });


            // The bus is resolved by device path, so the listeners below receive only messages for
            // this device.
            var _ = Locator.Current.GetService<MessageBus>(deviceClient.Device.DevicePath);

            // Messages carry the target profile, and the Detail check makes only the view model it
            // names react. ObserveOn moves handling to the UI thread before the profile is
            // touched, and DisposeWith ends the subscription along with the view model's
            // disposables.
            _.Listen<(IRoutableDeviceProfile Profile, HashSet<ushort> Pressed)>("OnKeyPressedEvent")
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(param => { if (param.Profile.Detail == this) KeyPressed(param.Pressed); })
                .DisposeWith(Disposables);


            _.Listen<(IRoutableDeviceProfile Profile, IDeviceButtonAction DeviceButtonAction, IBareButtonAction BareButtonAction)>("ProfileChangeKeyAction")
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(param =>
                {
                    if (param.Profile.Detail == this)
                    {
                        Logger.Trace("ChangeKeyAction in {2}: {0} to {1}",
                            param.DeviceButtonAction.DefaultAction.Name,
                            param.BareButtonAction.Name,
                            param.Profile.ProfileName
                            );
                        // Writes the new action into the profile and saves; the layout buttons are
                        // not rebuilt here.
                        Profile.KeyActions.SetAction(param.DeviceButtonAction, param.BareButtonAction);
                        SaveProfileToDatabase();
                    }
                })
                .DisposeWith(Disposables);


        }


        protected IDisposable KeyEvent;
        protected void KeyPressed(HashSet<ushort> pressed)
        {
            Logger.Debug("key event / pressed: {0}", string.Join(",", pressed));
            // The two checks are independent, so a set holding both 0xC01 and 0xC03 toggles game
            // mode and brightness and saves twice.
            if (pressed.Contains(0xC01))
            {
                Profile.ToggleGameMode();
                SaveProfileToDatabase();
            }
            if (pressed.Contains(0xC03))
            {
                Profile.LightingParam.ToggleLightingBrightness();
                SaveProfileToDatabase();
                Logger.Debug("Current brightness: {0}", Profile.LightingParam.GetBrightness());
            }
        }

        /// <summary>
        /// Backing fields for the bound properties. The constructor and the LightingEffect setter
        /// write some of them directly to skip the setters' save step.
        /// </summary>
        Color _ColorPrimary;
        Color _ColorAlt;
        
        

        int _LightingEffect;
        Visibility _VisibilityColor;
        Visibility _VisibilityColorAlt;
        Visibility _VisibilityFrequency;
        Visibility _VisibilityLayout;

        int _Frequency;


        /* For Game Mode */
        bool _DisableWin;
        bool _DisableShiftTab;
        bool _DisableAltTab;
        bool _DisableAltF4;

        /// <summary>
        /// One logger shared by all instances; it traces layout building, bus messages and key
        /// events.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
