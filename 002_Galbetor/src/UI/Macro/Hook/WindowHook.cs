using System;
using System.Diagnostics;

namespace Galbetor.UI.Macro.Hook
{
    /// <summary>
    /// One installed low-level Windows hook. It keeps the hook procedure alive for as long as the
    /// hook is installed, and removes the hook on Dispose.
    /// </summary>
    internal class WindowHook : IDisposable
    {
        /// <summary>
        /// Held so the garbage collector does not free the delegate user32 calls.
        /// </summary>
        private readonly Win32HookAPI.HookProc proc;

        /// <summary>
        /// The hook handle; 0 once removed.
        /// </summary>
        public int Hook { get; private set; }

        /// <summary>
        /// Installs the hook for all threads; throws when Windows refuses it.
        /// </summary>
        public WindowHook(int idHook, Win32HookAPI.HookProc proc)
        {
            this.proc = proc;
            using (var module = Process.GetCurrentProcess().MainModule)
            {
                Hook = Win32HookAPI.SetWindowsHookEx(idHook, this.proc, Win32HookAPI.GetModuleHandle(module.ModuleName), 0);
            }
            if (Hook == 0)
            {
                throw new Exception(string.Format("Unable to add hook {0}", idHook));
            }
        }

        /// <summary>
        /// Removes the hook; a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (Hook != 0)
            {
                Win32HookAPI.UnhookWindowsHookEx(Hook);
                Hook = 0;
            }
        }
    }
}
