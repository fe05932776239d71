using Communication.Model;
using EvritraOne.League;
using IxteTix;
using LOEngineSDK;
using NLog;
using System;
using System.Text.Json;
using System.Windows;

namespace Communication
{
    /// <summary>
    /// The engine's side of the LOEngine channel to GarriTra: handles GarriTra's messages, reports the phone's
    /// connection state and passes the phone's messages on.
    /// </summary>
    public class LOEngineManager
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private static readonly LOEngineManager instance = new LOEngineManager();

        private readonly LOEngineClient client = new LOEngineClient();
        private ConnectionTask currentTask;

        /// <summary>
        /// The single manager.
        /// </summary>
        public static LOEngineManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Joins GarriTra's channel (when GarriTra started this engine) and starts handling its messages.
        /// </summary>
        public void Start()
        {
            client.OnMessageReceived += msg => Application.Current.Dispatcher.BeginInvoke(new Action(() => HandleMessage(msg)));
            // GarriTra closes the channel when it stops the engine.
            client.OnClosed += (s, e) => Application.Current.Dispatcher.BeginInvoke(new Action(() => Application.Current.Shutdown()));
            LeagueCommunication.GetInstance().OnReceivePhoneMessage += msg =>
            {
                _logger.Info($"phone message to GarriTra: {msg}");
                client.SendMessage(msg);
            };
            if (client.Connect())
            {
                _logger.Info("joined GarriTra's channel");
            }
            else
            {
                _logger.Warn("not started by GarriTra through LOEngine: no channel");
            }
        }

        /// <summary>
        /// Tells GarriTra the state of the phone connection of the task (call on the UI thread on every change).
        /// </summary>
        public void SendConnectStatus(ConnectionTask task)
        {
            currentTask = task;
            SendConnectStatus();
        }

        private void SendConnectStatus()
        {
            string state = "disconnected";
            if (currentTask?.ConnectState == EmConnState.Connecting)
            {
                state = "connecting";
            }
            else if (currentTask?.ConnectState == EmConnState.Connected)
            {
                state = "connected";
            }
            var msg = new
            {
                header = (object)null,
                timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                type = "msg_response",
                code = 0,
                action = "get_connect_status",
                extra = new { state, d_name = currentTask?.DeviceName ?? string.Empty }
            };
            string json = JsonSerializer.Serialize(msg);
            _logger.Info($"connect status to GarriTra: {json}");
            client.SendMessage(json);
        }

        private void HandleMessage(string msg)
        {
            string action = GetAction(msg);
            _logger.Info($"GarriTra message: {msg}");
            switch (action)
            {
                case "show_device_list":
                    SearchDeviceWindow.GetInstance().Show();
                    SearchDeviceWindow.GetInstance().Activate();
                    break;
                case "hide_device_list":
                    SearchDeviceWindow.GetInstance().Hide();
                    break;
                case "disconnect_device":
                    // The phone leaves as if it had disconnected itself: App resets and reports disconnected.
                    LeagueCommunication.GetInstance().DisconnectPhone();
                    break;
                case "get_connect_status":
                    SendConnectStatus();
                    break;
                case "device_status":
                case "mode_changed":
                    LeagueCommunication.GetInstance().SendToPhone(msg);
                    break;
                default:
                    _logger.Warn($"GarriTra message not handled: action = {action}");
                    break;
            }
        }

        private static string GetAction(string msg)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(msg))
                {
                    if (doc.RootElement.ValueKind == JsonValueKind.Object
                        && doc.RootElement.TryGetProperty("action", out JsonElement action)
                        && action.ValueKind == JsonValueKind.String)
                    {
                        return action.GetString();
                    }
                }
            }
            catch (JsonException)
            {
            }
            return null;
        }
    }
}
