/*
 * Builds a clickable key map for a device. KeyLayoutViewModel holds one KeyLayoutButtonViewModel
 * per key, filled by a setup callback, and KeyboardLayoutView places a resolved button view for
 * each of them on ContentCanvas at its Position when the view is activated. Selection comes from
 * two sources: a button's own IsSelected changing, or a rubber-band drag that marks buttons as
 * preview-checked. Both end in SelectedFinished, which collects the DeviceAction of every selected
 * or preview-checked button into a new set and writes it to the Selected dependency property, and
 * that property is bound to the view model's Selected. InTranscation is set around IsSelected
 * writes made by the view itself, so the per-button subscription does not re-enter
 * SelectedFinished.
 */
using Galbetor.UI.KeyAction;
using Galbetor.UI.Indicator;
using ReactiveUI;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Galbetor.Service;
using System.Windows.Markup;
using System.Windows.Controls;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.Module.Common.KeyboardMouse;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Galbetor.UI.KeyLayout
{
    #region KeyLayoutButton

    public class KeyLayoutButtonViewModel : ReactiveObject
    {
        private bool _IsSelected;
        private string _KeyName;
        public readonly PrimitiveDevice Device;
        /// <summary>
        /// Public and reassignable. ContextMenuGenerator and the change subscriptions read this
        /// field each time they run, so replacing it changes what later context menus and refreshes
        /// see.
        /// </summary>
        public IDeviceButtonAction DeviceAction;
        public ReactiveCommand<Unit, Unit> CommandRestoreKeyAction;

        /// <summary>
        /// Optional. When it is null, mouse enter and leave do nothing.
        /// </summary>
        protected CircularIndicatorViewModel indicatorView;
        protected IDeviceProfileModelKeyboardMouseClient DeviceClient;

        public bool IsSelected
        {
            get { return _IsSelected; }
            set { this.RaiseAndSetIfChanged(ref _IsSelected, value); }
        }

        public string KeyName { get { return _KeyName; } set { this.RaiseAndSetIfChanged(ref _KeyName, value); } }
        public Visibility MenuMouseVisibility { get; }        

        /// <summary>
        /// The key toggles its selection on click even when the layout's mouse selection is off.
        /// </summary>
        public bool CanBeSelect { get; }

        public int OffsetIndex { get; }
        public Rect Position { get; }
        public Geometry BorderPath { get; protected set; }
        public IKeyLayoutLocation Location { get; }

        /// <summary>
        /// Set in the constructor to a closure that passes the current DeviceAction to the supplied
        /// generator. It yields null when no generator was supplied.
        /// </summary>
        protected Func<System.Collections.IEnumerable> ContextMenuGenerator;

        /// <summary>
        /// KeyboardLayoutView sets this to true around its own IsSelected writes. Its IsSelected
        /// subscription then skips SelectedFinished, which would otherwise rebuild the selection
        /// while the view is still walking the children.
        /// </summary>
        public bool InTranscation { get; set; }
        /// <summary>
        /// ObserveActionChange turns on live name updates. ObserveSelectChange, which only takes
        /// effect together with it, makes IsSelected follow !DeviceAction.IsModified() on every
        /// update.
        /// </summary>
        public KeyLayoutButtonViewModel(IKeyLayoutLocation location,
            IDeviceButtonAction deviceButtonAction,
            bool select,
            IDeviceProfileModelKeyboardMouseClient device,
            Func<IDeviceButtonAction, System.Collections.IEnumerable> contextMenuGenerator = null,
            bool ObserveActionChange = false,
            bool ObserveSelectChange = false,
            CircularIndicatorViewModel indicatorView = null,
            bool canBeSelect = false)
        {
            this.CanBeSelect = canBeSelect;
            // Writing the backing field raises no change notification for the starting value.
            this._IsSelected = select;
            this.DeviceClient = device;
            this.Device = device.Device;
            this.DeviceAction = deviceButtonAction;
            this.Location = location;
            this.ContextMenuGenerator = () => contextMenuGenerator?.Invoke(DeviceAction);
            InTranscation = false;
            this.indicatorView = indicatorView;

            this.OffsetIndex = location.Offset;

            // A path location brings its own border geometry, and a rect location gets a generated
            // rounded rectangle. Any other location type leaves Position at its default and
            // BorderPath null.
            switch (location)
            {
                case KeyLayoutPathLocation path:
                    this.Position = path.Location;
                    this.BorderPath = path.BorderPath;
                    break;
                case KeyLayoutRectLocation rect:
                    this.Position = rect.Location;
                    // Dispatcher.Invoke runs synchronously on the application's UI thread, so the
                    // polygon and its geometry are created there and BorderPath is already
                    // assigned when the constructor continues.
                    Application.Current.Dispatcher.Invoke(() => 
                    { 
                        // The corners are local to the key and run top-left, bottom-left,
                        // bottom-right, top-right. For example, a 240x40 key gives (0,0), (0,40),
                        // (240,40), (240,0).
                        var shape = new PointCollection() { new System.Windows.Point(0, 0), new System.Windows.Point(0, this.Position.Height), new System.Windows.Point(this.Position.Width, this.Position.Height), new System.Windows.Point(this.Position.Width, 0) };
                        var polygon = new CustomRoundedCornersPolygon.RoundedCornersPolygon() { Points = shape, ArcRoundness = 3, IsClosed = true };
                        this.BorderPath = polygon.Data;
                    });
                    break;
            }
            // Raised by hand because BorderPath is an auto-property with no change notification of
            // its own.
            this.RaisePropertyChanged("BorderPath");

            this._KeyName = DeviceAction.CurrentAction.Name;
            if (ObserveActionChange)
            {                
                // WhenAnyValue emits the current value as soon as it is subscribed, and Skip(1)
                // drops that value so only real changes update the key. This subscription covers
                // replacing the action, and the next one covers renaming the current action.
                DeviceAction.WhenAnyValue(x => x.CurrentAction).Skip(1).Subscribe(
                    x =>
                    {
                        KeyName = x.Name;
                        // An IsSelected change made here leaves InTranscation false, so the layout
                        // view's subscription reacts to it and recomputes the whole selection.
                        if (ObserveSelectChange) IsSelected = !DeviceAction.IsModified();
                    });
                DeviceAction.WhenAnyValue(x => x.CurrentAction.Name).Skip(1).Subscribe(x => 
                {
                    KeyName = x;
                    if (ObserveSelectChange) IsSelected = !DeviceAction.IsModified();
                }
                );
                // When a context menu changes, a macro action gets its displayed name rebuilt by
                // its manager.
                device.KeyActionContextMenuChangeObservable.Subscribe((_) =>
                {
                    if (DeviceAction.CurrentAction is MacroAction macroAction)
                    {
                        KeyName = macroAction.Manager.RefreshName(macroAction);
                    }
                    if (ObserveSelectChange) IsSelected = !DeviceAction.IsModified();
                });                
            }
        }
                
        /// <summary>
        /// Returns null when the button was built without a context menu generator.
        /// </summary>
        public System.Collections.IEnumerable DynamicGenerateKeyActionContextMenu()
        {
            return ContextMenuGenerator?.Invoke();
        }

        public void KeyButton_MouseEnter()
        {
            if(indicatorView != null)indicatorView.IsHighlight = true;
        }

        public void KeyButton_MouseLeave()
        {
            if (indicatorView != null) indicatorView.IsHighlight = false;
        }

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    }
    #endregion

    #region KeyboardLayoutView

    public partial class KeyboardLayoutView : ReactiveUserControl<KeyLayoutViewModel>
    {
        /// <summary>
        /// The default value is null. The change callback is empty, so new values reach the view
        /// model only through the binding set up on activation.
        /// </summary>
        public static DependencyProperty SelectedProperty = DependencyProperty.Register(
            "Selected",
            typeof(ISet<IDeviceButtonAction>),
            typeof(KeyboardLayoutView),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSelectedChanged)));

        
        private static void OnSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public ISet<IDeviceButtonAction> Selected
        {
            get
            {
                return (ISet<IDeviceButtonAction>)GetValue(SelectedProperty);
            }
            set
            {
                SetValue(SelectedProperty, value);
            }
        }

        /// <summary>
        /// The default is false. Each change re-applies toggle enablement to the buttons already on
        /// the canvas.
        /// </summary>
        public static DependencyProperty EnableMouseSelectionProperty = DependencyProperty.Register(
            "EnableMouseSelection", typeof(bool), typeof(KeyboardLayoutView), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnEnableMouseSelectionChanged)));

        private static void OnEnableMouseSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sender = d as KeyboardLayoutView;
            sender.EnableButtonToggle();
        }

        /// <summary>
        /// A button can toggle when mouse selection is on or when its view model has CanBeSelect.
        /// Only KeyLayoutButtonView children are touched.
        /// </summary>
        private void EnableButtonToggle()
        {
            foreach (var control in ContentCanvas.Children)
            {
                if (control is KeyLayoutButtonView button)
                {
                    ButtonIsCheckedExtension.SetEnableToggle(button.KeyButton, EnableMouseSelection || button.ViewModel.CanBeSelect);
                }
            }
        }

        public bool EnableMouseSelection
        {
            get { return (bool)GetValue(EnableMouseSelectionProperty); }
            set { SetValue(EnableMouseSelectionProperty, value); }
        }

        public KeyboardLayoutView()
        {
            InitializeComponent();

            // The mask's visibility also works as the drag-in-progress flag checked by the move
            // and leave handlers.
            MouseSelectMask.Visibility = Visibility.Hidden;

            // Runs each time the view is activated. Every subscription registered with disposables
            // is removed on deactivation.
            this.WhenActivated(disposables =>
            {

                var locator = Splat.Locator.Current.GetService<IViewLocator>();
                foreach (var button in this.ViewModel.KeyLayoutButtonViewModels)
                {
                    var view = locator.ResolveView(button) as KeyLayoutButtonView;
                    view.ViewModel = button;
                    view.Width = button.Position.Width;
                    view.Height = button.Position.Height;
                    Logger.Debug("Key {0}x{1} at {2}, {3}", button.Position.Width, button.Position.Height, button.Position.X, button.Position.Y);
                    // The view's size, Canvas.Top and Canvas.Left come straight from the key's
                    // Position, which is in ContentCanvas coordinates.
                    view.SetValue(Canvas.TopProperty, button.Position.Top);
                    view.SetValue(Canvas.LeftProperty, button.Position.Left);
                    // The button's DataContext is the border geometry itself, not the view model.
                    view.KeyButton.DataContext = button.BorderPath;
                    view.KeyButton.VerticalContentAlignment = button.Location.Vertical;
                    view.KeyButton.HorizontalContentAlignment = button.Location.Horizontal;
                    this.ContentCanvas.Children.Add(view);
                    // Skip(1) ignores the value present at subscription. After that, a user toggle
                    // (InTranscation false) triggers a full recompute of Selected.
                    button.WhenAnyValue(btn => btn.IsSelected).Skip(1).Subscribe(
                        selected =>
                        {
                            if (!button.InTranscation) SelectedFinished();
                        }
                    ).DisposeWith(disposables);
                }
                // Called after the buttons are added, because the property callback may have run
                // before the canvas had any children.
                EnableButtonToggle();

                this.Bind(
                    ViewModel,
                    m => m.Selected,
                    v => v.Selected).DisposeWith(disposables);

                // The command's own body does nothing. This subscription performs the clearing on
                // every execution.
                this.ViewModel.ClearAllCommand.Subscribe((_) =>
                {
                    foreach (var control in ContentCanvas.Children)
                    {
                        if (control is KeyLayoutButtonView button)
                        {
                            ButtonIsCheckedExtension.SetIsPreviewChecked(button.KeyButton, false);
                        }
                    }
                    this.ClearAllSelected();
                }).DisposeWith(disposables);
            }
            );

        }

        private void ClearAllSelected()
        {
            // A new empty instance is published, so the view model's RaiseAndSetIfChanged sees a
            // different set and notifies.
            HashSet<IDeviceButtonAction> selected = new HashSet<IDeviceButtonAction>();
            foreach (var control in ContentCanvas.Children)
            {
                if (control is KeyLayoutButtonView button)
                {
                    ButtonIsCheckedExtension.SetIsPreviewChecked(button.KeyButton, false);
                    if (button.ViewModel.IsSelected)
                    {
                        // The InTranscation guard keeps each deselection from triggering
                        // SelectedFinished in the middle of the loop.
                        button.ViewModel.InTranscation = true;
                        button.ViewModel.IsSelected = false;
                        button.ViewModel.InTranscation = false;
                    }
                }
            }
            Selected = selected;
        }

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The drag anchor, in KeyboardLayoutCanvas coordinates.
        /// </summary>
        private Point _BeginSelectPoint;

        /// <summary>
        /// Uses the preview (tunnelling) event, so the canvas sees the press before a key button
        /// under the pointer handles it.
        /// </summary>
        private void KeyboardLayoutCanvas_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (EnableMouseSelection)
            {
                MouseSelectMask.Visibility = Visibility.Visible;
                _BeginSelectPoint = e.GetPosition(KeyboardLayoutCanvas);
                Canvas.SetLeft(MouseSelectMask, _BeginSelectPoint.X);
                Canvas.SetTop(MouseSelectMask, _BeginSelectPoint.Y);
                // The mask starts at 1x1 and grows in the mouse-move handler.
                MouseSelectMask.Width = 1;
                MouseSelectMask.Height = 1;
            }
        }

        private void KeyboardLayoutCanvas_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (EnableMouseSelection)
            {
                MouseSelectMask.Visibility = Visibility.Hidden;
                SelectedFinished();
            }
        }

        private void KeyboardLayoutCanvas_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (EnableMouseSelection && MouseSelectMask.Visibility == Visibility.Visible)
            {
                var _EndSelectPoint = e.GetPosition(KeyboardLayoutCanvas);
                // Rect(Point, Point) normalises the corners, so dragging up and to the left still
                // gives a positive size. For example, a begin point of (100,80) and an end point
                // of (40,20) give Left 40, Top 20 and a 60x60 rectangle.
                var rect = new Rect(_BeginSelectPoint, _EndSelectPoint);
                Canvas.SetLeft(MouseSelectMask, rect.Left);
                Canvas.SetTop(MouseSelectMask, rect.Top);
                MouseSelectMask.Width = rect.Width;
                MouseSelectMask.Height = rect.Height;
                // Moves the rectangle into ContentCanvas coordinates by subtracting that canvas's
                // margin, because the buttons are positioned inside ContentCanvas.
                rect.Offset(-ContentCanvas.Margin.Left, -ContentCanvas.Margin.Top);
                // Areas of 100 or less (10x10, for example) are treated as a click. Rect.Empty
                // intersects nothing, so every preview is cleared. A 60x60 drag (area 3600)
                // previews the keys it touches.
                SetKeyButtonPreview(rect.Width * rect.Height > 100 ? rect : Rect.Empty);
            }
        }

        /// <summary>
        /// Each button is recomputed on every call: it is preview-checked only when it intersects
        /// the rectangle and can toggle, and otherwise it is unchecked.
        /// </summary>
        private void SetKeyButtonPreview(Rect rect)
        {
            foreach (var control in ContentCanvas.Children)
            {
                if (control is KeyLayoutButtonView button)
                {
                    var buttonRect = new Rect(Canvas.GetLeft(button), Canvas.GetTop(button), button.Width, button.Height);
                    if (rect.IntersectsWith(buttonRect))
                    {
                        Logger.Debug("SetKeyButton in Preview: {0}", buttonRect);
                        if (ButtonIsCheckedExtension.GetEnableToggle(button.KeyButton))
                        {
                            ButtonIsCheckedExtension.SetIsPreviewChecked(button.KeyButton, true);
                        }
                        else
                        {
                            ButtonIsCheckedExtension.SetIsPreviewChecked(button.KeyButton, false);
                        }
                    }
                    else
                    {
                        ButtonIsCheckedExtension.SetIsPreviewChecked(button.KeyButton, false);
                    }
                }
            }
        }

        /// <summary>
        /// Preview-checked buttons are promoted to selected, and nothing is deselected here, so a
        /// drag only adds to the existing selection. The result is always a new set of the selected
        /// buttons' actions.
        /// </summary>
        private void SelectedFinished()
        {
            HashSet<IDeviceButtonAction> selected = new HashSet<IDeviceButtonAction>();
            foreach (var control in ContentCanvas.Children)
            {
                if (control is KeyLayoutButtonView button)
                {
                    if (ButtonIsCheckedExtension.GetIsPreviewChecked(button.KeyButton) || button.ViewModel.IsSelected)
                    {
                        // The preview flag is cleared before IsSelected is set, so the mark does
                        // not carry over into the next drag.
                        ButtonIsCheckedExtension.SetIsPreviewChecked(button.KeyButton, false);
                        if (!button.ViewModel.IsSelected)
                        {
                            button.ViewModel.InTranscation = true;
                            button.ViewModel.IsSelected = true;
                            button.ViewModel.InTranscation = false;
                        }
                        selected.Add(button.ViewModel.DeviceAction);
                    }
                }
            }
            Selected = selected;
        }

        /// <summary>
        /// Leaving the canvas in the middle of a drag commits the selection, just as releasing the
        /// button does.
        /// </summary>
        private void KeyboardLayoutCanvas_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (EnableMouseSelection && MouseSelectMask.Visibility == Visibility.Visible)
            {
                MouseSelectMask.Visibility = Visibility.Hidden;
                SelectedFinished();
            }
        }
    }
    #endregion

    /// <summary>
    /// Owns the list of key view models and the current selection that the layout view binds to.
    /// </summary>
    public class KeyLayoutViewModel : ReactiveObject
    {
        private ISet<IDeviceButtonAction> _Selected;
        public List<KeyLayoutButtonViewModel> KeyLayoutButtonViewModels;
        protected ISet<byte[]> AcceptPS2Set1ScancodeSet;
        public readonly PrimitiveDevice Device;
        public readonly ReactiveCommand<Unit, Unit> ClearAllCommand;
        public KeyLayoutViewModel(Action<IList<KeyLayoutButtonViewModel>> setup, PrimitiveDevice device)
        {
            this.Device = device;
            this.KeyLayoutButtonViewModels = new List<KeyLayoutButtonViewModel>();
            // With a null setup the list stays empty, and the view places no keys.
            setup?.Invoke(KeyLayoutButtonViewModels);
            this._Selected = new HashSet<IDeviceButtonAction>();
            // Executing this does nothing by itself. KeyboardLayoutView subscribes to it and
            // performs the clearing.
            this.ClearAllCommand = ReactiveCommand.Create(
                () => {
                });
        }
        
        public ISet<IDeviceButtonAction> Selected { 
            get { return _Selected;  } 
            // RaiseAndSetIfChanged compares the old and new values before notifying. The view
            // always assigns a new set instance, so each commit notifies.
            set { this.RaiseAndSetIfChanged(ref _Selected, value); }
        }

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
