// Stand-in for the ReactiveUI.WPF package: shows the view of a RoutingState's current view model.
using System;
using System.Windows;
using System.Windows.Controls;

namespace ReactiveUI
{
    /// <summary>
    /// Hosts the view of the view model that <see cref="Router"/> currently shows.
    /// </summary>
    public class RoutedViewHost : ContentControl
    {
        /// <summary>
        /// The router dependency property.
        /// </summary>
        public static readonly DependencyProperty RouterProperty = DependencyProperty.Register(
            nameof(Router), typeof(RoutingState), typeof(RoutedViewHost), new PropertyMetadata(null, OnRouterChanged));

        private IDisposable _CurrentSubscription;

        /// <summary>
        /// The routing state whose current view model is shown.
        /// </summary>
        public RoutingState Router
        {
            get { return (RoutingState)GetValue(RouterProperty); }
            set { SetValue(RouterProperty, value); }
        }

        private static void OnRouterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = (RoutedViewHost)d;
            host._CurrentSubscription?.Dispose();
            host._CurrentSubscription = null;
            host.Content = null;
            if (e.NewValue is RoutingState router)
            {
                host._CurrentSubscription = router.CurrentViewModel.Subscribe(vm => host.RunOnDispatcher(() => host.Show(vm)));
            }
        }

        private void RunOnDispatcher(Action action)
        {
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.BeginInvoke(action);
            }
        }

        private void Show(IRoutableViewModel viewModel)
        {
            if (viewModel == null)
            {
                Content = null;
                return;
            }

            var view = ViewLocator.Current.ResolveView(viewModel);
            if (view == null)
            {
                throw new InvalidOperationException($"No view is registered for {viewModel.GetType().FullName}.");
            }

            view.ViewModel = viewModel;
            Content = view;
        }
    }
}
