// Stand-in for the ReactiveUI.WPF package: activates views (WhenActivated) while a FrameworkElement is loaded.
using System;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;

namespace ReactiveUI
{
    /// <summary>
    /// Reports a FrameworkElement as activated on Loaded and deactivated on Unloaded (or when a window closes).
    /// </summary>
    public class ActivationForViewFetcher : IActivationForViewFetcher
    {
        /// <inheritdoc />
        public int GetAffinityForView(Type view)
        {
            return typeof(FrameworkElement).GetTypeInfo().IsAssignableFrom(view.GetTypeInfo()) ? 10 : 0;
        }

        /// <inheritdoc />
        public IObservable<bool> GetActivationForView(IActivatableView view)
        {
            if (view is not FrameworkElement element)
            {
                return Observable.Return(false);
            }

            return Observable.Create<bool>(observer =>
            {
                RoutedEventHandler loaded = (s, e) => observer.OnNext(true);
                RoutedEventHandler unloaded = (s, e) => observer.OnNext(false);
                EventHandler closed = (s, e) => observer.OnNext(false);
                element.Loaded += loaded;
                element.Unloaded += unloaded;
                var window = element as Window;
                if (window != null)
                {
                    window.Closed += closed;
                }

                if (element.IsLoaded)
                {
                    observer.OnNext(true);
                }

                return () =>
                {
                    element.Loaded -= loaded;
                    element.Unloaded -= unloaded;
                    if (window != null)
                    {
                        window.Closed -= closed;
                    }
                };
            }).DistinctUntilChanged();
        }
    }
}
