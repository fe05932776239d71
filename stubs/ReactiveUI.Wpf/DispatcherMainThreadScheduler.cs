// Stand-in for the ReactiveUI.WPF package: an Rx scheduler that runs work on a WPF Dispatcher (RxApp.MainThreadScheduler).
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows.Threading;

namespace ReactiveUI
{
    /// <summary>
    /// Schedules work on the given dispatcher's thread.
    /// </summary>
    public class DispatcherMainThreadScheduler : LocalScheduler
    {
        private readonly Dispatcher _Dispatcher;

        /// <summary>
        /// Creates a scheduler for <paramref name="dispatcher"/>.
        /// </summary>
        public DispatcherMainThreadScheduler(Dispatcher dispatcher)
        {
            _Dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
        }

        /// <inheritdoc />
        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var result = new SingleAssignmentDisposable();
            var cancel = new BooleanDisposable();
            var delay = Scheduler.Normalize(dueTime);
            if (delay == TimeSpan.Zero)
            {
                _Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!cancel.IsDisposed)
                    {
                        result.Disposable = action(this, state);
                    }
                }));
                return new CompositeDisposable(cancel, result);
            }

            DispatcherTimer timer = null;
            _Dispatcher.Invoke(() =>
            {
                timer = new DispatcherTimer(DispatcherPriority.Normal, _Dispatcher) { Interval = delay };
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    if (!cancel.IsDisposed)
                    {
                        result.Disposable = action(this, state);
                    }
                };
                timer.Start();
            });
            return new CompositeDisposable(cancel, result, Disposable.Create(() => _Dispatcher.BeginInvoke(new Action(() => timer.Stop()))));
        }
    }
}
