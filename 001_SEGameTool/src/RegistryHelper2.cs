using System;
using System.Runtime.InteropServices;

namespace SEGameTool
{
    /// <summary>
    /// Windows registry and event functions used to watch the config key for changes.
    /// </summary>
    public static class RegistryHelper2
    {
        /// <summary>
        /// Predefined handle of HKEY_CURRENT_USER: (LONG)0x80000001, sign-extended as the Windows headers define it.
        /// </summary>
        public static readonly UIntPtr HKEY_CURRENT_USER = unchecked((UIntPtr)(nint)(int)0x80000001);

        /// <summary>
        /// Notify when a subkey is added or deleted.
        /// </summary>
        public const uint REG_NOTIFY_CHANGE_NAME = 0x1;

        /// <summary>
        /// Notify when the attributes of the key change.
        /// </summary>
        public const uint REG_NOTIFY_CHANGE_ATTRIBUTES = 0x2;

        /// <summary>
        /// Notify when a value of the key is added, deleted or changed.
        /// </summary>
        public const uint REG_NOTIFY_CHANGE_LAST_SET = 0x4;

        /// <summary>
        /// Notify when the security descriptor of the key changes.
        /// </summary>
        public const uint REG_NOTIFY_CHANGE_SECURITY = 0x8;

        /// <summary>
        /// Options of RegOpenKeyEx (ulOptions must be 0).
        /// </summary>
        public enum RegOption : uint
        {
            NonVolatile = 0x0
        }

        /// <summary>
        /// Access rights of a registry key.
        /// </summary>
        [Flags]
        public enum RegSAM : uint
        {
            /// <summary>KEY_READ: query values, enumerate subkeys, notify.</summary>
            Read = 0x20019,
            /// <summary>KEY_WOW64_64KEY: the 64-bit registry view.</summary>
            WOW64_64Key = 0x0100
        }

        /// <summary>
        /// Opens a registry key; returns 0 on success.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyExW", CharSet = CharSet.Unicode)]
        public static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, RegOption ulOptions, RegSAM samDesired, ref IntPtr phkResult);

        /// <summary>
        /// Asks for one change notification of a key; with fAsynchronous hEvent is signalled on the change.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern int RegNotifyChangeKeyValue(IntPtr hKey, bool bWatchSubtree, uint dwNotifyFilter, IntPtr hEvent, bool fAsynchronous);

        /// <summary>
        /// Creates an event object; returns its handle.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateEventW", CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        /// <summary>
        /// Waits for the handles; returns the index of the signalled one (uint.MaxValue waits forever).
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint WaitForMultipleObjects(uint nCount, IntPtr[] lpHandles, bool bWaitAll, uint dwMilliseconds);
    }
}
