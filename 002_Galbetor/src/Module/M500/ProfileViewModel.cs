using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;
using Galbetor.Module.Common.KeyboardMouse;
using Galbetor.Module.M500.Protocol;
using Galbetor.Module.M500.Protocol.Layout.Mutation;
using Galbetor.Service;
using Galbetor.UI;
using Galbetor.UI.Indicator;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyLayout;
using Galbetor.UI.KeyLayout.Mutation;
using Galbetor.UI.Navigation;
using NLog;
using ReactiveUI;
using Splat;

namespace Galbetor.Module.M500
{
    /// <summary>
    /// One M500 profile page: three lighting zones, button remap, DPI levels, report rate and
    /// surface tuning. Onboard profiles use hardware slots 0..2, saved profiles slot 3. Every
    /// setter goes through the parsed Profile, which rewrites ProfileRaw, saves it and tells the
    /// device.
    /// </summary>
    public class ProfileViewModel : BaseProfileViewModel<DeviceClient>
    {
        /// <summary>
        /// The M500 has five DPI levels.
        /// </summary>
        const int MaxDPILevel = 5;

        /// <summary>
        /// The stored profile; its packet is rewritten by Profile on every change.
        /// </summary>
        public ProfileRaw ProfileRaw { get; }

        /// <summary>
        /// The parsed profile; ProfileHardwareIndex is the slot it plays from.
        /// </summary>
        public Profile Profile { get; }

        /// <summary>
        /// One indicator per layout button id 0..6 of Mouse7.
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
        public int LightingEffect2 { get => _LightingEffect[2]; set => SetEffect(2, value, nameof(LightingEffect2)); }

        public Color Color0 { get => _Color[0]; set => SetColor(0, value, _ColorAlt[0], nameof(Color0)); }
        public Color Color1 { get => _Color[1]; set => SetColor(1, value, _ColorAlt[1], nameof(Color1)); }
        public Color Color2 { get => _Color[2]; set => SetColor(2, value, _ColorAlt[2], nameof(Color2)); }
        public Color Color0Alt { get => _ColorAlt[0]; set => SetColor(0, _Color[0], value, nameof(Color0Alt)); }
        public Color Color1Alt { get => _ColorAlt[1]; set => SetColor(1, _Color[1], value, nameof(Color1Alt)); }
        public Color Color2Alt { get => _ColorAlt[2]; set => SetColor(2, _Color[2], value, nameof(Color2Alt)); }

        public Visibility VisibilityColor0 => ColorVisibility(0, false);
        public Visibility VisibilityColor1 => ColorVisibility(1, false);
        public Visibility VisibilityColor2 => ColorVisibility(2, false);
        public Visibility VisibilityColor0Alt => ColorVisibility(0, true);
        public Visibility VisibilityColor1Alt => ColorVisibility(1, true);
        public Visibility VisibilityColor2Alt => ColorVisibility(2, true);

        public ReactiveCommand<Unit, Unit> CommandColor1 { get; }
        public ReactiveCommand<Unit, Unit> CommandColor1Alt { get; }
        public ReactiveCommand<Unit, Unit> CommandColor2 { get; }
        public ReactiveCommand<Unit, Unit> CommandColor2Alt { get; }
        #endregion

        #region Performance
        public int DPI0 { get => _DPI[0]; set => SetDPI(0, value, nameof(DPI0)); }
        public int DPI1 { get => _DPI[1]; set => SetDPI(1, value, nameof(DPI1)); }
        public int DPI2 { get => _DPI[2]; set => SetDPI(2, value, nameof(DPI2)); }
        public int DPI3 { get => _DPI[3]; set => SetDPI(3, value, nameof(DPI3)); }
        public int DPI4 { get => _DPI[4]; set => SetDPI(4, value, nameof(DPI4)); }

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
        /// Report-rate UI index 0..2 (raw 4, 2, 0).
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

        /// <summary>
        /// Surface calibration value (PixThresh high byte, MinSq low byte).
        /// </summary>
        public int SurfaceValue
        {
            get => _SurfaceValue;
            set => this.RaiseAndSetIfChanged(ref _SurfaceValue, value);
        }

        /// <summary>
        /// Starts surface tuning on the device; the client opens the tuning window.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CommandStartTuning { get; }

        public ProfileViewModel(ProfileRaw profile_raw, DeviceClient deviceClient, PrimitiveDevice device, int hwIndex) : base(deviceClient)
        {
            ProfileRaw = profile_raw;
            ProfileName = profile_raw.ProfileName;
            Profile = new Profile(deviceClient, profile_raw, hwIndex);

            ButtonIndicator = Enumerable.Range(0, 7).Select(_ => new CircularIndicatorViewModel()).ToList();

            for (var i = 0; i < 3; i++)
            {
                _LightingEffect[i] = Profile.LightingChannelParam.GetEffect(i);
                _Color[i] = Profile.LightingChannelParam.GetColor(i);
                _ColorAlt[i] = Profile.LightingChannelParam.GetColorAlt(i);
            }

            for (var i = 0; i < _DPI.Length; i++) _DPI[i] = Profile.GetDPIOptionX(i);
            _DPIActiveIndex = Profile.PerformanceCurrentDPI;
            _DPILevel = Profile.GetPerformanceOptionsCount();
            _ReportRate = Profile.GetReportRate();
            _SurfaceValue = Profile.GetSurfaceValue();

            CommandColor0 = ReactiveCommand.Create(() => { Color0 = PickColor(Color0); });
            CommandColor0Alt = ReactiveCommand.Create(() => { Color0Alt = PickColor(Color0Alt); });
            CommandColor1 = ReactiveCommand.Create(() => { Color1 = PickColor(Color1); });
            CommandColor1Alt = ReactiveCommand.Create(() => { Color1Alt = PickColor(Color1Alt); });
            CommandColor2 = ReactiveCommand.Create(() => { Color2 = PickColor(Color2); });
            CommandColor2Alt = ReactiveCommand.Create(() => { Color2Alt = PickColor(Color2Alt); });
            CommandPerformanceAddLevel = ReactiveCommand.Create(() => { DPILevel++; },
                this.WhenAnyValue(x => x.DPILevel, l => l < MaxDPILevel));
            CommandPerformanceRemoveLevel = ReactiveCommand.Create(() => { DPILevel--; },
                this.WhenAnyValue(x => x.DPILevel, l => l > 1));

            // One key per Mouse7 location; the layout entry with the same id names the button's
            // default action, which finds its DeviceButtonAction in the parsed matrix.
            KeyActionViewModel = new KeyLayoutViewModel(buttons =>
            {
                buttons.Clear();
                foreach (var location in Mouse7.Locations)
                {
                    var position = M500LayoutKeyboard.KeyMatrix.FirstOrDefault(x => x.Offset == location.Offset);
                    if (position == null || !(location is KeyLayoutRectLocation rect)) continue;
                    var action = Profile.DeviceMatrix.FirstOrDefault(x => x.DefaultAction.Equals(position.KeyAction));
                    if (action == null) continue;
                    buttons.Add(new KeyLayoutButtonViewModel(rect, action, !action.IsModified(), deviceClient,
                        db => deviceClient.GenerateKeyActionContextMenu(db), true, true, ButtonIndicator[location.Offset]));
                }
            }, device);

            var bus = Locator.Current.GetService<MessageBus>(device.DevicePath);
            CommandStartTuning = ReactiveCommand.Create(() => bus.SendMessage(Unit.Default, "WriteSurfaceTunningCommand"));

            // A failed tuning reports -1 and leaves the stored value as it is.
            bus.Listen<(IRoutableDeviceProfile Profile, int Thresh)>("OnSurfaceTuningResult")
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(param =>
                {
                    if (param.Profile?.Detail != this || param.Thresh < 0) return;
                    Profile.SetSurfaceValue(param.Thresh);
                    SurfaceValue = Profile.GetSurfaceValue();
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
            Profile.SetDPIOptionX(index, value);
            // Read back, so the slider shows the value the device stores (steps of 50).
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

        /// <summary>
        /// Opens the colour dialog; cancelling keeps the current colour.
        /// </summary>
        Color PickColor(Color current)
        {
            var dialog = new ColorPickDialogView(CurrentDeviceClient.Disposables) { Owner = Application.Current.MainWindow, SelectedColor = current };
            return dialog.ShowDialog() == true ? dialog.SelectedColor : current;
        }

        readonly int[] _LightingEffect = new int[3];
        readonly Color[] _Color = new Color[3];
        readonly Color[] _ColorAlt = new Color[3];
        int _SurfaceValue;
        readonly int[] _DPI = new int[MaxDPILevel];
        int _DPIActiveIndex;
        int _DPILevel;
        int _ReportRate;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
