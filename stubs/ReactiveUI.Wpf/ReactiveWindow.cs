// Stand-in for the ReactiveUI.WPF package: a Window that is an IViewFor<T> with its ViewModel as a DependencyProperty.
using System.Windows;

namespace ReactiveUI
{
    /// <summary>
    /// A window bound to a view model of type <typeparamref name="TViewModel"/>.
    /// </summary>
    public class ReactiveWindow<TViewModel> : Window, IViewFor<TViewModel>
        where TViewModel : class
    {
        /// <summary>
        /// The view model dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel), typeof(TViewModel), typeof(ReactiveWindow<TViewModel>), new PropertyMetadata(null));

        /// <summary>
        /// The view model of this window.
        /// </summary>
        public TViewModel ViewModel
        {
            get { return (TViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        object IViewFor.ViewModel
        {
            get { return ViewModel; }
            set { ViewModel = (TViewModel)value; }
        }
    }
}
