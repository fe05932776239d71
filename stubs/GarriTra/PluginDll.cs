// Stand-in for the main native tray plugin behind PluginDll (its DLL and exports are not in the sources).
// It keeps the state GarriTra sets through it and offers the plugin's events as Delegates.cs types them;
// nothing here raises them by itself (the real plugin reports games, modes, devices and hardware data).
using GarriTra.Model;
using GarriTra.Util;

namespace GarriTra
{
    /// <summary>
    /// The tray's main plugin.
    /// </summary>
#pragma warning disable CS0067 // raised by the real plugin, not by this stand-in
    public class PluginDll
    {
        private static readonly object instanceLock = new object();
        private static PluginDll instance;

        private PluginDll()
        {
        }

        /// <summary>
        /// The shared instance.
        /// </summary>
        public static PluginDll Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new PluginDll();
                    }
                    return instance;
                }
            }
        }

        /// <summary>A game started.</summary>
        public event GameStartedDelegate GameStarted;

        /// <summary>A game ended.</summary>
        public event GameEndedDelegate GameEnded;

        /// <summary>A game ended abnormally.</summary>
        public event GameExceptionExitDelegate GameExceptionExit;

        /// <summary>The game mode changed.</summary>
        public event GameModeChangedDelegate GameModeChanged;

        /// <summary>A peripheral was plugged in or out.</summary>
        public event GameExternalDeviceChangedDelegate GameExternalDeviceChanged;

        /// <summary>The game-end score is ready.</summary>
        public event GameEndShowBallDelegate GameEndShowBall;

        /// <summary>Hardware data while the EvritraOne data stream runs.</summary>
        public event GameHardwareInfoChangedDelegate GameHardwareInfoChanged;

        /// <summary>Generic notification (category, json).</summary>
        public event PluginNotifyCallback PluginNotify;

        /// <summary>
        /// Starts the hardware data stream for the EvritraOne device.
        /// </summary>
        public void StartEvritraOneData()
        {
            LogHelper.Log("[PluginDll] [StartEvritraOneData]");
        }

        /// <summary>
        /// Stops the hardware data stream.
        /// </summary>
        public void StopEvritraOneData()
        {
            LogHelper.Log("[PluginDll] [StopEvritraOneData]");
        }

        /// <summary>
        /// Asks for a game mode; the stand-in records it as the current mode.
        /// </summary>
        public bool ChangeMode(ChangeModeSenderType senderType, GameMode mode)
        {
            LogHelper.Log($"[PluginDll] [ChangeMode] sender = {senderType}, mode = {mode}");
            GlobalCurrentStatus.CurrentGameMode = mode;
            return true;
        }

        /// <summary>
        /// Hands custom data from the EvritraOne device to the plugin; the stand-in has no handler for it (false).
        /// </summary>
        public bool CallCustomDataRequest(string json)
        {
            LogHelper.Log("[PluginDll] [CallCustomDataRequest] 无处理：json = " + json);
            return false;
        }

        /// <summary>
        /// Tells the plugin the EvritraOne login/connection state changed.
        /// </summary>
        public void NotifyLidLoginStatus()
        {
            LogHelper.Log("[PluginDll] [NotifyLidLoginStatus]");
        }

        /// <summary>
        /// Asks for a memory clean; the stand-in only compacts the managed heap of this process.
        /// </summary>
        public bool CleanMemory()
        {
            System.GC.Collect();
            LogHelper.Log("[PluginDll] [CleanMemory]");
            return true;
        }
    }
}
