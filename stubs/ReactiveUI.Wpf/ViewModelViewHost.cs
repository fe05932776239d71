// Stand-in for the ReactiveUI.WPF package: shows the view registered for any view model.
using System;
using System.Windows;
using System.Windows.Controls;

namespace ReactiveUI
{
    /// <summary>
    /// Hosts the view located for <see cref="ViewModel"/>.
    /// </summary>
    public class ViewModelViewHost : ContentControl
    {
        /// <summary>
        /// The view model dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel), typeof(object), typeof(ViewModelViewHost), new PropertyMetadata(null, OnChanged));

        /// <summary>
        /// The view model whose view is shown.
        /// </summary>
        public object ViewModel
        {
            get { return GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = (ViewModelViewHost)d;
            var viewModel = host.ViewModel;
            if (viewModel == null)
            {
                host.Content = null;
                return;
            }

            var view = ViewLocator.Current.ResolveView(viewModel);
            if (view == null)
            {
                throw new InvalidOperationException($"No view is registered for {viewModel.GetType().FullName}.");
            }

            view.ViewModel = viewModel;
            host.Content = view;
        }
    }
}
