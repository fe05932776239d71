// Stand-in for the BLE GATT server of the phone link (LeagueCommunication) and for the phone app on its other
// side: the radio and the vendor's phone app are not available. A "phone" is any local client of the named pipe
// "IxteTix.Phone" that writes text lines: "connect <phone name>" asks to connect, "disconnect" ends the
// connection (so does closing the pipe).
using Communication;
using Communication.Model;
using NLog;
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace EvritraOne.League
{
    /// <summary>
    /// Phone link server: raises a phone's connection and disconnection requests.
    /// </summary>
    public class LeagueCommunication
    {
        // Pipe a phone connects to.
        private const string PhonePipeName = "IxteTix.Phone";

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private static readonly LeagueCommunication instance = new LeagueCommunication();

        private readonly object _lock = new object();
        private int mode;
        private Thread serverThread;
        private ConnectionTask currentTask;

        /// <summary>
        /// Raised, off the UI thread, when a phone asks to connect.
        /// </summary>
        public event ConnectionRequestHandler OnReceiveConnectionRequest;

        /// <summary>
        /// Raised, off the UI thread, when the phone disconnects.
        /// </summary>
        public event ConnectionRequestHandler OnReceiveDisConnectionRequest;

        /// <summary>
        /// The single server.
        /// </summary>
        public static LeagueCommunication GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Sets the server's mode before it starts.
        /// </summary>
        public void Initilize(int mode)
        {
            this.mode = mode;
            _logger.Info($"Initilize mode = {mode}");
        }

        /// <summary>
        /// Starts serving phones (once).
        /// </summary>
        public void StartGattServer()
        {
            lock (_lock)
            {
                if (serverThread != null)
                {
                    return;
                }
                serverThread = new Thread(Serve);
                serverThread.IsBackground = true;
                serverThread.Name = "LeagueCommunication";
                serverThread.Start();
            }
            _logger.Info($"StartGattServer mode = {mode} pipe = {PhonePipeName}");
        }

        private void Serve()
        {
            while (true)
            {
                try
                {
                    using (NamedPipeServerStream pipe = new NamedPipeServerStream(PhonePipeName, PipeDirection.In, 1))
                    {
                        pipe.WaitForConnection();
                        _logger.Info("phone attached");
                        StreamReader reader = new StreamReader(pipe, new UTF8Encoding(false));
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            HandleLine(line.Trim());
                        }
                    }
                }
                catch (IOException e)
                {
                    _logger.Warn($"phone link: {e.Message}");
                }
                _logger.Info("phone detached");
                Disconnect();
            }
        }

        private void HandleLine(string line)
        {
            if (line.StartsWith("connect ", StringComparison.Ordinal))
            {
                ConnectionTask task = new ConnectionTask
                {
                    DeviceName = line.Substring("connect ".Length).Trim(),
                    ConnectState = EmConnState.Connecting
                };
                lock (_lock)
                {
                    currentTask = task;
                }
                OnReceiveConnectionRequest?.Invoke(task);
            }
            else if (line == "disconnect")
            {
                Disconnect();
            }
            else if (line.Length > 0)
            {
                _logger.Warn($"phone link: unknown line {line}");
            }
        }

        private void Disconnect()
        {
            ConnectionTask task;
            lock (_lock)
            {
                task = currentTask;
                currentTask = null;
            }
            if (task != null)
            {
                OnReceiveDisConnectionRequest?.Invoke(task);
            }
        }
    }
}
