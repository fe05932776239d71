using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;
using Galbetor.Module.Common.KeyboardMouse;
using Galbetor.Module.M300.Protocol;
using Galbetor.Module.M300.Protocol.Layout.Mutation;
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

namespace Galbetor.Module.M300
{
    /// <summary>
    /// One M300 profile page: lighting, button remap, DPI levels and report rate. Every setter
    /// goes through the parsed Profile, which rewrites ProfileRaw, saves it and tells the device.
    /// </summary>
    public class ProfileViewModel : BaseProfileViewModel<DeviceClient>
    {
        /// <summary>
        /// The view shows at most three DPI levels.
        /// </summary>
        const int MaxDPILevel = 3;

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
        public int LightingEffect0
        {
            get => _LightingEffect0;
            set
            {
                if (value == _LightingEffect0 || value < 0) return;
                Profile.SetLightingEffect(0, value, _Color0, _Color0Alt);
                this.RaiseAndSetIfChanged(ref _LightingEffect0, value);
                UpdateColorVisibility();
            }
        }

        public Color Color0
        {
            get => _Color0;
            set
            {
                if (value == _Color0) return;
                Profile.SetLightingEffect(0, _LightingEffect0, value, _Color0Alt);
                this.RaiseAndSetIfChanged(ref _Color0, value);
            }
        }

        public Color Color0Alt
        {
            get => _Color0Alt;
            set
            {
                if (value == _Color0Alt) return;
                Profile.SetLightingEffect(0, _LightingEffect0, _Color0, value);
                this.RaiseAndSetIfChanged(ref _Color0Alt, value);
            }
        }

        public Visibility VisibilityColor0
        {
            get => _VisibilityColor0;
            set => this.RaiseAndSetIfChanged(ref _VisibilityColor0, value);
        }

        public Visibility VisibilityColor0Alt
        {
            get => _VisibilityColor0Alt;
            set => this.RaiseAndSetIfChanged(ref _VisibilityColor0Alt, value);
        }
        #endregion

        #region Performance
        public int DPI0 { get => _DPI[0]; set => SetDPI(0, value, nameof(DPI0)); }
        public int DPI1 { get => _DPI[1]; set => SetDPI(1, value, nameof(DPI1)); }
        public int DPI2 { get => _DPI[2]; set => SetDPI(2, value, nameof(DPI2)); }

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
        /// Report-rate UI index 0..3 (125, 250, 500, 1000 Hz).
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

        public ProfileViewModel(ProfileRaw profile_raw, DeviceClient deviceClient, PrimitiveDevice device) : base(deviceClient)
        {
            ProfileRaw = profile_raw;
            ProfileName = profile_raw.ProfileName;
            Profile = new Profile(deviceClient, profile_raw, 0);

            ButtonIndicator = Enumerable.Range(0, 8).Select(_ => new CircularIndicatorViewModel()).ToList();

            _LightingEffect0 = Profile.LightingChannelParam.GetEffect(0);
            _Color0 = Profile.LightingChannelParam.GetColor(0);
            _Color0Alt = Profile.LightingChannelParam.GetColorAlt(0);
            UpdateColorVisibility();

            for (var i = 0; i < _DPI.Length; i++) _DPI[i] = Profile.GetDPIOptionX(i);
            _DPIActiveIndex = Profile.PerformanceCurrentDPI;
            _DPILevel = Profile.GetPerformanceOptionsCount();
            _ReportRate = Profile.GetReportRate();

            CommandColor0 = ReactiveCommand.Create(() => { Color0 = PickColor(Color0); });
            CommandColor0Alt = ReactiveCommand.Create(() => { Color0Alt = PickColor(Color0Alt); });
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
                    var position = M300LayoutKeyboard.KeyMatrix.FirstOrDefault(x => x.Offset == location.Offset);
                    if (position == null || !(location is KeyLayoutRectLocation rect)) continue;
                    var action = Profile.DeviceMatrix.FirstOrDefault(x => x.DefaultAction.Equals(position.KeyAction));
                    if (action == null) continue;
                    buttons.Add(new KeyLayoutButtonViewModel(rect, action, !action.IsModified(), deviceClient,
                        db => deviceClient.GenerateKeyActionContextMenu(db), true, true, ButtonIndicator[location.Offset]));
                }
            }, device);

            var bus = Locator.Current.GetService<MessageBus>(device.DevicePath);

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
            // Read back, so the slider shows the value the device stores (steps of 100).
            _DPI[index] = Profile.GetDPIOptionX(index);
            this.RaisePropertyChanged(name);
        }

        void UpdateColorVisibility()
        {
            VisibilityColor0 = Lighting.IsColorEnable(_LightingEffect0) ? Visibility.Visible : Visibility.Collapsed;
            VisibilityColor0Alt = Lighting.IsColorAltEnable(_LightingEffect0) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the colour dialog; cancelling keeps the current colour.
        /// </summary>
        Color PickColor(Color current)
        {
            var dialog = new ColorPickDialogView(CurrentDeviceClient.Disposables) { Owner = Application.Current.MainWindow, SelectedColor = current };
            return dialog.ShowDialog() == true ? dialog.SelectedColor : current;
        }

        int _LightingEffect0;
        Color _Color0;
        Color _Color0Alt;
        Visibility _VisibilityColor0;
        Visibility _VisibilityColor0Alt;
        readonly int[] _DPI = new int[MaxDPILevel];
        int _DPIActiveIndex;
        int _DPILevel;
        int _ReportRate;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
