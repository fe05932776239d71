using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;
using Galbetor.Module.Common.KeyboardMouse;
using Galbetor.Module.M600.Protocol;
using Galbetor.Module.M600.Protocol.Layout.Mutation;
using Galbetor.Service;
using Galbetor.UI;
using Galbetor.UI.Indicator;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyLayout;
using Galbetor.UI.KeyLayout.Mutation;
using Galbetor.UI.Navigation;
using Legion.Pelvevo;
using NLog;
using ReactiveUI;
using Splat;

namespace Galbetor.Module.M600
{
    /// <summary>
    /// One M600 profile page: two lighting zones, button remap, DPI levels, report rate, battery,
    /// wired or wireless link and stealth. Every setter goes through the parsed Profile, which
    /// rewrites ProfileRaw, saves it and tells the device.
    /// </summary>
    public class ProfileViewModel : BaseProfileViewModel<DeviceClient>
    {
        /// <summary>
        /// The M600 has four DPI levels.
        /// </summary>
        const int MaxDPILevel = 4;

        /// <summary>
        /// The stored profile; its packet is rewritten by Profile on every change.
        /// </summary>
        public ProfileRaw ProfileRaw { get; }

        /// <summary>
        /// The parsed profile, always hardware index 0.
        /// </summary>
        public Profile Profile { get; }

        /// <summary>
        /// One indicator per layout button id 0..7 of Mouse8.
        /// </summary>
        public IList<CircularIndicatorViewModel> ButtonIndicator { get; }

        public KeyLayoutViewModel KeyActionViewModel { get; }

        public ReactiveCommand<Unit, Unit> CommandColor0 { get; }
        public ReactiveCommand<Unit, Unit> CommandColor0Alt { get; }
        public ReactiveCommand<Unit, Unit> CommandPerformanceAddLevel { get; }
        public ReactiveCommand<Unit, Unit> CommandPerformanceRemoveLevel { get; }

        #region Lighting
        public int LightingEffect0 { get => _LightingEffect[0]; set => SetEffect(0, value, nameof(LightingEffect0)); }
        public int LightingEffect1 { get => _LightingEffect[1]; set => SetEffect(1, value, nameof(LightingEffect1)); }

        public Color Color0 { get => _Color[0]; set => SetColor(0, value, _ColorAlt[0], nameof(Color0)); }
        public Color Color1 { get => _Color[1]; set => SetColor(1, value, _ColorAlt[1], nameof(Color1)); }
        public Color Color0Alt { get => _ColorAlt[0]; set => SetColor(0, _Color[0], value, nameof(Color0Alt)); }
        public Color Color1Alt { get => _ColorAlt[1]; set => SetColor(1, _Color[1], value, nameof(Color1Alt)); }

        public Visibility VisibilityColor0 => ColorVisibility(0, false);
        public Visibility VisibilityColor1 => ColorVisibility(1, false);
        public Visibility VisibilityColor0Alt => ColorVisibility(0, true);
        public Visibility VisibilityColor1Alt => ColorVisibility(1, true);

        public ReactiveCommand<Unit, Unit> CommandColor1 { get; }
        public ReactiveCommand<Unit, Unit> CommandColor1Alt { get; }
        #endregion

        #region Performance
        public int DPI0 { get => _DPI[0]; set => SetDPI(0, value, nameof(DPI0)); }
        public int DPI1 { get => _DPI[1]; set => SetDPI(1, value, nameof(DPI1)); }
        public int DPI2 { get => _DPI[2]; set => SetDPI(2, value, nameof(DPI2)); }
        public int DPI3 { get => _DPI[3]; set => SetDPI(3, value, nameof(DPI3)); }

        /// <summary>
        /// The active DPI level, 0-based.
        /// </summary>
        public int DPIActiveIndex
        {
            get => _DPIActiveIndex;
            set
            {
                if (value == _DPIActiveIndex) return;
                Profile.SetPerformanceActiveIndex(value);
                this.RaiseAndSetIfChanged(ref _DPIActiveIndex, value);
            }
        }

        /// <summary>
        /// How many DPI levels are in use.
        /// </summary>
        public int DPILevel
        {
            get => _DPILevel;
            set
            {
                if (value == _DPILevel) return;
                Profile.SetPerformanceOptionsCount(value);
                this.RaiseAndSetIfChanged(ref _DPILevel, value);
                // The active level must stay among the levels in use.
                if (DPIActiveIndex >= value) DPIActiveIndex = value - 1;
            }
        }

        /// <summary>
        /// Report-rate UI index 0..3 (raw 8, 4, 2, 0).
        /// </summary>
        public int ReportRate
        {
            get => _ReportRate;
            set
            {
                if (value == _ReportRate) return;
                Profile.SetReportRate(value);
                this.RaiseAndSetIfChanged(ref _ReportRate, value);
            }
        }
        #endregion

        #region Device state
        /// <summary>
        /// The device this page belongs to; the firmware tools get its path.
        /// </summary>
        public PrimitiveDevice Device_Path { get; }

        public bool IsWireMode { get; }

        public bool IsWirelessMode => !IsWireMode;

        /// <summary>
        /// Collapsed while stealth mode has the lights off.
        /// </summary>
        public Visibility VisibilityLightControlPanel
        {
            get => _VisibilityLightControlPanel;
            set => this.RaiseAndSetIfChanged(ref _VisibilityLightControlPanel, value);
        }

        /// <summary>
        /// Tells why the lighting controls are hidden; empty otherwise.
        /// </summary>
        public string LightingTip
        {
            get => _LightingTip;
            set => this.RaiseAndSetIfChanged(ref _LightingTip, value);
        }

        /// <summary>
        /// Battery level text, e.g. "80%".
        /// </summary>
        public string Battery
        {
            get => _Battery;
            set => this.RaiseAndSetIfChanged(ref _Battery, value);
        }

        /// <summary>
        /// Raw battery readings, shown when the app setting battery_verbose is true.
        /// </summary>
        public string BatteryDebug
        {
            get => _BatteryDebug;
            set => this.RaiseAndSetIfChanged(ref _BatteryDebug, value);
        }

        /// <summary>
        /// The battery level picture. Null while wired (charging) or before the first reading,
        /// which makes the view show its animated images instead.
        /// </summary>
        public ImageSource BatteryIcon
        {
            get => _BatteryIcon;
            set => this.RaiseAndSetIfChanged(ref _BatteryIcon, value);
        }
        #endregion

        public ProfileViewModel(ProfileRaw profile_raw, DeviceClient deviceClient, PrimitiveDevice device) : base(deviceClient)
        {
            ProfileRaw = profile_raw;
            ProfileName = profile_raw.ProfileName;
            Profile = new Profile(deviceClient, profile_raw, 0);
            Device_Path = device;
            // The client keeps its own copy private; deviceMode is true for a wired link.
            IsWireMode = device.Extra["deviceMode"].ToObject<bool>();
            SetStealth(deviceClient.Stealth != 0);

            ButtonIndicator = Enumerable.Range(0, 8).Select(_ => new CircularIndicatorViewModel()).ToList();

            for (var i = 0; i < 2; i++)
            {
                _LightingEffect[i] = Profile.LightingChannelParam.GetEffect(i);
                _Color[i] = Profile.LightingChannelParam.GetColor(i);
                _ColorAlt[i] = Profile.LightingChannelParam.GetColorAlt(i);
            }

            for (var i = 0; i < _DPI.Length; i++) _DPI[i] = Profile.GetDPIOptionX(i);
            _DPIActiveIndex = Profile.PerformanceCurrentDPI;
            _DPILevel = Profile.GetPerformanceOptionsCount();
            _ReportRate = Profile.GetReportRate();

            CommandColor0 = ReactiveCommand.Create(() => { Color0 = PickColor(Color0); });
            CommandColor0Alt = ReactiveCommand.Create(() => { Color0Alt = PickColor(Color0Alt); });
            CommandColor1 = ReactiveCommand.Create(() => { Color1 = PickColor(Color1); });
            CommandColor1Alt = ReactiveCommand.Create(() => { Color1Alt = PickColor(Color1Alt); });
            CommandPerformanceAddLevel = ReactiveCommand.Create(() => { DPILevel++; },
                this.WhenAnyValue(x => x.DPILevel, l => l < MaxDPILevel));
            CommandPerformanceRemoveLevel = ReactiveCommand.Create(() => { DPILevel--; },
                this.WhenAnyValue(x => x.DPILevel, l => l > 1));

            // One key per Mouse8 location; the layout entry with the same id names the button's
            // default action, which finds its DeviceButtonAction in the parsed matrix.
            KeyActionViewModel = new KeyLayoutViewModel(buttons =>
            {
                buttons.Clear();
                foreach (var location in Mouse8.Locations)
                {
                    var position = M600LayoutKeyboard.KeyMatrix.FirstOrDefault(x => x.Offset == location.Offset);
                    if (position == null || !(location is KeyLayoutRectLocation rect)) continue;
                    var action = Profile.DeviceMatrix.FirstOrDefault(x => x.DefaultAction.Equals(position.KeyAction));
                    if (action == null) continue;
                    buttons.Add(new KeyLayoutButtonViewModel(rect, action, !action.IsModified(), deviceClient,
                        db => deviceClient.GenerateKeyActionContextMenu(db), true, true, ButtonIndicator[location.Offset]));
                }
            }, device);

            var bus = Locator.Current.GetService<MessageBus>(device.DevicePath);
            // Battery is the device's, so every profile page of the device follows it.
            bus.Listen<(IRoutableDeviceProfile Profile, int Battery, int Voltage, int Percent)>("OnBatteryChanged")
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(param =>
                {
                    Battery = $"{param.Battery}%";
                    BatteryDebug = $"{param.Voltage} mV, {param.Percent}%";
                    BatteryIcon = IsWireMode ? null : DrawBattery(param.Battery);
                })
                .DisposeWith(Disposables);

            // The device reports each press of its stealth button, which turns the lights off or
            // back on.
            bus.Listen<(IRoutableDeviceProfile Profile, int Stealth)>("OnCurrentProfileStealthChanged")
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(param =>
                {
                    if (param.Profile?.Detail != this) return;
                    SetStealth(VisibilityLightControlPanel == Visibility.Visible);
                })
                .DisposeWith(Disposables);

            bus.Listen<(IRoutableDeviceProfile Profile, IDeviceButtonAction DeviceButtonAction, IBareButtonAction BareButtonAction)>("ProfileChangeKeyAction")
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(param =>
                {
                    if (param.Profile?.Detail != this) return;
                    Logger.Trace("ChangeKeyAction in {2}: {0} to {1}", param.DeviceButtonAction.DefaultAction.Name, param.BareButtonAction.Name, ProfileName);
                    Profile.SetAction(param.DeviceButtonAction, param.BareButtonAction);
                })
                .DisposeWith(Disposables);

            // The device switched its DPI level itself; only the stored profile follows.
            bus.Listen<(IRoutableDeviceProfile Profile, int Index, int X, int Y)>("OnCurrentProfileIndexChanged")
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(param =>
                {
                    if (param.Profile?.Detail != this) return;
                    Profile.SetPerformanceActiveIndexWithoutNotifiyDevice(param.Index);
                    this.RaiseAndSetIfChanged(ref _DPIActiveIndex, param.Index, nameof(DPIActiveIndex));
                })
                .DisposeWith(Disposables);
        }

        void SetDPI(int index, int value, string name)
        {
            if (value == _DPI[index]) return;
            Profile.SetDPIOptionX(index, DPITable.Nearest(value));
            // Snapped to the device's DPI table and read back, so the slider shows what is stored.
            _DPI[index] = Profile.GetDPIOptionX(index);
            this.RaisePropertyChanged(name);
        }

        void SetEffect(int channel, int value, string name)
        {
            if (value == _LightingEffect[channel] || value < 0) return;
            Profile.SetLightingEffect((byte)channel, value, _Color[channel], _ColorAlt[channel]);
            _LightingEffect[channel] = value;
            this.RaisePropertyChanged(name);
            this.RaisePropertyChanged($"VisibilityColor{channel}");
            this.RaisePropertyChanged($"VisibilityColor{channel}Alt");
        }

        void SetColor(int channel, Color color, Color alt, string name)
        {
            if (color == _Color[channel] && alt == _ColorAlt[channel]) return;
            Profile.SetLightingEffect((byte)channel, _LightingEffect[channel], color, alt);
            _Color[channel] = color;
            _ColorAlt[channel] = alt;
            this.RaisePropertyChanged(name);
        }

        Visibility ColorVisibility(int channel, bool alt)
        {
            var enabled = alt ? Lighting.IsColorAltEnable(_LightingEffect[channel]) : Lighting.IsColorEnable(_LightingEffect[channel]);
            return enabled ? Visibility.Visible : Visibility.Collapsed;
        }

        void SetStealth(bool stealth)
        {
            VisibilityLightControlPanel = stealth ? Visibility.Collapsed : Visibility.Visible;
            LightingTip = stealth ? Internationalization.FindString("Legion.Mouse.StealthTip") : string.Empty;
        }

        /// <summary>
        /// A battery outline filled to the level (0..100).
        /// </summary>
        static ImageSource DrawBattery(int level)
        {
            level = Math.Max(0, Math.Min(100, level));
            var fill = level <= 20 ? Brushes.Red : Brushes.LimeGreen;
            var drawing = new DrawingGroup();
            drawing.Children.Add(new GeometryDrawing(null, new Pen(Brushes.Gray, 1), new RectangleGeometry(new Rect(0, 0, 22, 12))));
            drawing.Children.Add(new GeometryDrawing(Brushes.Gray, null, new RectangleGeometry(new Rect(22, 3, 2, 6))));
            drawing.Children.Add(new GeometryDrawing(fill, null, new RectangleGeometry(new Rect(1, 1, 20 * level / 100.0, 10))));
            var image = new DrawingImage(drawing);
            image.Freeze();
            return image;
        }

        /// <summary>
        /// Opens the colour dialog; cancelling keeps the current colour.
        /// </summary>
        Color PickColor(Color current)
        {
            var dialog = new ColorPickDialogView(CurrentDeviceClient.Disposables) { Owner = Application.Current.MainWindow, SelectedColor = current };
            return dialog.ShowDialog() == true ? dialog.SelectedColor : current;
        }

        readonly int[] _LightingEffect = new int[2];
        readonly Color[] _Color = new Color[2];
        readonly Color[] _ColorAlt = new Color[2];
        Visibility _VisibilityLightControlPanel;
        string _LightingTip;
        string _Battery;
        string _BatteryDebug;
        ImageSource _BatteryIcon;
        readonly int[] _DPI = new int[MaxDPILevel];
        int _DPIActiveIndex;
        int _DPILevel;
        int _ReportRate;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
