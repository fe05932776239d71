// Stand-in for the ReactiveUI.WPF package: registers the WPF platform services with ReactiveUI (called once by the App).
using System.Windows.Threading;
using Splat;

namespace ReactiveUI
{
    /// <summary>
    /// Sets ReactiveUI up for WPF.
    /// </summary>
    public static class WpfPlatform
    {
        /// <summary>
        /// Uses the dispatcher of the calling (UI) thread as <see cref="RxApp.MainThreadScheduler"/> and registers view
        /// activation, DependencyProperty observation and the automatic item template.
        /// </summary>
        public static void Register()
        {
            RxApp.MainThreadScheduler = new DispatcherMainThreadScheduler(Dispatcher.CurrentDispatcher);
            var resolver = Locator.CurrentMutable;
            resolver.Register(() => new ActivationForViewFetcher(), typeof(IActivationForViewFetcher));
            resolver.Register(() => new DependencyObjectObservableForProperty(), typeof(ICreatesObservableForProperty));
            resolver.Register(() => new AutoDataTemplateBindingHook(), typeof(IPropertyBindingHook));
        }
    }
}
