// Stand-in for the BLE GATT server of the phone link (LeagueCommunication) and for the phone app on its other
// side: the radio and the vendor's phone app are not available. A "phone" is any local client of the named pipe
// "IxteTix.Phone" that writes text lines: "connect <phone name>" asks to connect, "disconnect" ends the
// connection (so does closing the pipe), and a JSON message ("{...}") is raised as OnReceivePhoneMessage. The phone
// reads the lines sent to it: messages handed to SendToPhone, and "disconnect" when the PC ends the connection.
using Communication;
using Communication.Model;
using NLog;
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace EvritraOne.League
{
    /// <summary>
    /// Handler of a message line from the phone.
    /// </summary>
    public delegate void PhoneMessageHandler(string msg);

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
        private NamedPipeServerStream phonePipe;
        private Task phoneWrite;

        /// <summary>
        /// Raised, off the UI thread, when a phone asks to connect.
        /// </summary>
        public event ConnectionRequestHandler OnReceiveConnectionRequest;

        /// <summary>
        /// Raised, off the UI thread, when the phone disconnects.
        /// </summary>
        public event ConnectionRequestHandler OnReceiveDisConnectionRequest;

        /// <summary>
        /// Raised, off the UI thread, for each JSON message the phone sends.
        /// </summary>
        public event PhoneMessageHandler OnReceivePhoneMessage;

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

        /// <summary>
        /// Sends one message line to the attached phone. Dropped when no phone is attached, or while the previous
        /// line still waits for the phone to read it.
        /// </summary>
        public void SendToPhone(string msg)
        {
            lock (_lock)
            {
                if (phonePipe == null)
                {
                    return;
                }
                if (phoneWrite != null && !phoneWrite.IsCompleted)
                {
                    _logger.Warn($"phone link: phone is not reading, dropped {msg}");
                    return;
                }
                byte[] data = new UTF8Encoding(false).GetBytes(msg + "\n");
                try
                {
                    phoneWrite = phonePipe.WriteAsync(data, 0, data.Length);
                }
                catch (IOException e)
                {
                    _logger.Warn($"phone link: {e.Message}");
                }
            }
        }

        /// <summary>
        /// Tells the phone to disconnect and ends its connection, as when the phone leaves.
        /// </summary>
        public void DisconnectPhone()
        {
            SendToPhone("disconnect");
            Disconnect();
        }

        private void Serve()
        {
            while (true)
            {
                try
                {
                    // Asynchronous, so that a line to the phone is not held up by the read waiting on the same pipe.
                    using (NamedPipeServerStream pipe = new NamedPipeServerStream(PhonePipeName, PipeDirection.InOut, 1,
                        PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        pipe.WaitForConnection();
                        _logger.Info("phone attached");
                        lock (_lock)
                        {
                            phonePipe = pipe;
                            phoneWrite = null;
                        }
                        try
                        {
                            StreamReader reader = new StreamReader(pipe, new UTF8Encoding(false));
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                HandleLine(line.Trim());
                            }
                        }
                        finally
                        {
                            lock (_lock)
                            {
                                phonePipe = null;
                            }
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
            else if (line.StartsWith("{", StringComparison.Ordinal))
            {
                OnReceivePhoneMessage?.Invoke(line);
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
