using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Media;
using ReactiveUI;

namespace Galbetor.UI.Indicator
{
    /// <summary>
    /// A round marker that fills while highlighted. IsHighlight follows the view model when one is
    /// set, and can also be set directly (the lighting markers have no view model).
    /// </summary>
    public partial class CircularIndicatorView : ReactiveUserControl<CircularIndicatorViewModel>
    {
        public static readonly DependencyProperty IsHighlightProperty = DependencyProperty.Register(
            nameof(IsHighlight), typeof(bool), typeof(CircularIndicatorView),
            new FrameworkPropertyMetadata(false, OnIsHighlightChanged));

        /// <summary>
        /// Whether the marker is filled.
        /// </summary>
        public bool IsHighlight
        {
            get => (bool)GetValue(IsHighlightProperty);
            set => SetValue(IsHighlightProperty, value);
        }

        public CircularIndicatorView()
        {
            InitializeComponent();
            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel, vm => vm.IsHighlight, v => v.IsHighlight).DisposeWith(disposables);
            });
        }

        private static void OnIsHighlightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (CircularIndicatorView)d;
            view.Circle.Fill = (bool)e.NewValue ? Brushes.OrangeRed : Brushes.Transparent;
            view.Circle.Stroke = (bool)e.NewValue ? Brushes.OrangeRed : Brushes.Gray;
        }
    }
}
