using System.Runtime.InteropServices;

namespace GarriTra.Plugin
{
    /// <summary>
    /// Native plugin → managed notification. Cdecl; the delegate must stay referenced while registered.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SubPluginDllNotifyCallback(PluginNotifyCategory category, string jsonData);

    /// <summary>
    /// Base of the plugin proxies: keeps the callbacks, then initialises the plugin and registers its callback.
    /// </summary>
    public abstract class PluginProxyBase
    {
        /// <summary>
        /// The manager's callback; notifications are handed to it with the plugin's name.
        /// </summary>
        protected PluginDllNotifyCallback parentPluginNotifyCallback;

        /// <summary>
        /// The callback handed to the native plugin; kept here so the GC does not collect it.
        /// </summary>
        protected SubPluginDllNotifyCallback subPluginNotifyCallback;

        /// <summary>
        /// Stores the callbacks, runs InitPlugin and, when IsRegisterCallback, RegisterDelegate.
        /// </summary>
        protected PluginProxyBase(PluginDllNotifyCallback parentPluginNotifyCallback, string dllFileName)
        {
            this.parentPluginNotifyCallback = parentPluginNotifyCallback;
            this.subPluginNotifyCallback = SubPluginNotify_Callback;
            DllFileName = dllFileName;

            InitPlugin();
            if (IsRegisterCallback)
            {
                RegisterDelegate();
            }
        }

        /// <summary>
        /// Path of the plugin's DLL.
        /// </summary>
        public string DllFileName { get; }

        /// <summary>
        /// True once the plugin initialised.
        /// </summary>
        public bool CanUse { get; protected set; }

        /// <summary>
        /// The proxy's class name, by which the manager routes calls.
        /// </summary>
        public string PluginName
        {
            get { return GetType().Name; }
        }

        protected abstract void InitPlugin();

        protected abstract void RegisterDelegate();

        internal abstract bool CallSpecialMethod(string method, System.IntPtr response);

        internal abstract void Execute(string jsonData);

        internal abstract void UninitPlugin();

        internal abstract bool IsRegisterCallback { get; }

        protected abstract void SubPluginNotify_Callback(PluginNotifyCategory category, string jsonData);
    }
}
