// Stand-in for the main native tray plugin behind PluginDll (its DLL and exports are not in the sources).
// It keeps the state GarriTra sets through it and takes the plugin's reports as input: a local client of the named
// pipe "GarriTra.Plugin" writes text lines "<EventName> <json>", with an event name below and the JSON of the type
// that event carries ("PluginNotify <category> <json>"; "GameExceptionExit" carries none). Each line raises that
// event; a line that does not parse is logged and skipped.
using GarriTra.Model;
using GarriTra.Util;
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GarriTra
{
    /// <summary>
    /// The tray's main plugin.
    /// </summary>
    public class PluginDll
    {
        private static readonly object instanceLock = new object();
        private static PluginDll instance;

        // Pipe the plugin's reports come in on.
        private const string ReportPipeName = "GarriTra.Plugin";

        private volatile bool isEvritraOneDataRunning;

        private PluginDll()
        {
            Thread reportThread = new Thread(ReadReports);
            reportThread.IsBackground = true;
            reportThread.Name = "PluginDll reports";
            reportThread.Start();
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
        /// Starts the hardware data stream for the EvritraOne device: GameHardwareInfoChanged lines are raised until
        /// StopEvritraOneData.
        /// </summary>
        public void StartEvritraOneData()
        {
            isEvritraOneDataRunning = true;
            LogHelper.Log("[PluginDll] [StartEvritraOneData]");
        }

        /// <summary>
        /// Stops the hardware data stream.
        /// </summary>
        public void StopEvritraOneData()
        {
            isEvritraOneDataRunning = false;
            LogHelper.Log("[PluginDll] [StopEvritraOneData]");
        }

        /// <summary>
        /// Asks for a game mode; the stand-in confirms the switch at once through GameModeChanged.
        /// </summary>
        public bool ChangeMode(ChangeModeSenderType senderType, GameMode mode)
        {
            LogHelper.Log($"[PluginDll] [ChangeMode] sender = {senderType}, mode = {mode}");
            GameModeChanged?.Invoke(this, mode, senderType);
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

        private void ReadReports()
        {
            while (true)
            {
                try
                {
                    using (NamedPipeServerStream pipe = new NamedPipeServerStream(ReportPipeName, PipeDirection.In, 1))
                    {
                        pipe.WaitForConnection();
                        StreamReader reader = new StreamReader(pipe, new UTF8Encoding(false));
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            HandleReport(line.Trim());
                        }
                    }
                }
                catch (IOException e)
                {
                    LogHelper.Log("[PluginDll] [ReadReports] ex = " + e.Message);
                    Thread.Sleep(1000);
                }
            }
        }

        private void HandleReport(string line)
        {
            if (line.Length == 0)
            {
                return;
            }
            LogHelper.Log("[PluginDll] [HandleReport] line = " + line);
            string[] parts = line.Split(' ', 2);
            string json = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            try
            {
                switch (parts[0])
                {
                    case nameof(GameStarted):
                        Raise<GameInfo>(line, json, data => GameStarted?.Invoke(this, data));
                        break;
                    case nameof(GameEnded):
                        Raise<GameInfo>(line, json, data => GameEnded?.Invoke(this, data));
                        break;
                    case nameof(GameExceptionExit):
                        GameExceptionExit?.Invoke(this);
                        break;
                    case nameof(GameModeChanged):
                        Raise<GameMode?>(line, json, mode => GameModeChanged?.Invoke(this, mode.Value, ChangeModeSenderType.PluginDll));
                        break;
                    case nameof(GameExternalDeviceChanged):
                        Raise<GameExternalDeviceChangedReceivedData>(line, json, data => GameExternalDeviceChanged?.Invoke(this, data));
                        break;
                    case nameof(GameEndShowBall):
                        Raise<GameEndShowBallReceivedData>(line, json, data => GameEndShowBall?.Invoke(this, data));
                        break;
                    case nameof(GameHardwareInfoChanged):
                        if (!isEvritraOneDataRunning)
                        {
                            LogHelper.Log("[PluginDll] [HandleReport] 数据流未启动，已跳过。");
                            break;
                        }
                        Raise<GameHardwareInfoChangedReceivedData>(line, json, data => GameHardwareInfoChanged?.Invoke(this, data));
                        break;
                    case nameof(PluginNotify):
                        string[] notify = json.Split(' ', 2);
                        Raise<JsonObject>(line, notify.Length > 1 ? notify[1] : string.Empty, data => PluginNotify?.Invoke(notify[0], notify[1]));
                        break;
                    default:
                        LogHelper.Log("[PluginDll] [HandleReport] 未知的事件，已跳过：line = " + line);
                        break;
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("[PluginDll] [HandleReport] 处理事件异常：ex = " + e.Message);
            }
        }

        private static void Raise<T>(string line, string json, Action<T> raise)
        {
            T data = JsonHelper.StringToObject<T>(json);
            if (data == null)
            {
                LogHelper.Log("[PluginDll] [HandleReport] 无法解析，已跳过：line = " + line);
                return;
            }
            raise(data);
        }
    }
}
