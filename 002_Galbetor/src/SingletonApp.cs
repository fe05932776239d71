using System;
using System.Threading;

namespace Galbetor
{
    /// <summary>
    /// Keeps Galbetor to one instance per user session: a later launch signals the first one, which then raises
    /// <see cref="ShowRequested"/>.
    /// </summary>
    public class SingletonApp : IDisposable
    {
        private readonly Mutex InstanceMutex;
        private readonly EventWaitHandle ShowEvent;
        private readonly RegisteredWaitHandle ShowWait;

        /// <summary>
        /// True when this process owns the instance.
        /// </summary>
        public bool IsFirstInstance { get; }

        /// <summary>
        /// Raised on a pool thread when another launch asked this instance to show itself.
        /// </summary>
        public event Action ShowRequested;

        public SingletonApp(string name)
        {
            InstanceMutex = new Mutex(true, name + ".Instance", out bool createdNew);
            IsFirstInstance = createdNew;
            ShowEvent = new EventWaitHandle(false, EventResetMode.AutoReset, name + ".Show");
            if (IsFirstInstance)
            {
                ShowWait = ThreadPool.RegisterWaitForSingleObject(ShowEvent, (s, t) => ShowRequested?.Invoke(), null, Timeout.Infinite, false);
            }
        }

        /// <summary>
        /// Asks the first instance to bring its window to front.
        /// </summary>
        public void SignalFirstInstance()
        {
            ShowEvent.Set();
        }

        public void Dispose()
        {
            ShowWait?.Unregister(null);
            if (IsFirstInstance)
            {
                InstanceMutex.ReleaseMutex();
            }
            InstanceMutex.Dispose();
            ShowEvent.Dispose();
        }
    }
}
