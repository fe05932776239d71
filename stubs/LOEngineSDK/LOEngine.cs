// Stand-in for the vendor engine SDK (LOEngineSDK.dll): the host side that GarriTra uses to start, stop and
// message the phone-link engine (IxteTix). Transport: a named pipe per engine start; this side is the server,
// its name goes to the engine in the environment variable LOENGINE_PIPE, where LOEngineClient joins it. Messages are
// UTF-8 text lines.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace LOEngineSDK
{
    /// <summary>
    /// Handler of a message the engine sent.
    /// </summary>
    public delegate void MessageReceivedHandler(string msg);

    /// <summary>
    /// Host side of the engine link: starts the engine process and exchanges text messages with it.
    /// </summary>
    public class LOEngine
    {
        // Environment variable that hands the pipe name to the engine process.
        internal const string PipeVariable = "LOENGINE_PIPE";

        private static readonly LOEngine _instance = new LOEngine();

        private readonly object _lock = new object();
        private readonly List<string> _pending = new List<string>();
        private Process _process;
        private NamedPipeServerStream _pipe;
        private StreamWriter _writer;

        /// <summary>
        /// The single host-side engine link.
        /// </summary>
        public static LOEngine Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Raised, on a background thread, for each message line the engine sends.
        /// </summary>
        public event MessageReceivedHandler OnMessageReceived;

        private LOEngine()
        {
        }

        /// <summary>
        /// Starts the engine exe (path relative to this program's folder) with its own folder as working
        /// directory, and opens the message channel to it.
        /// </summary>
        public void Start(string exeRelativePath)
        {
            string exePath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exeRelativePath));
            lock (_lock)
            {
                if (_process != null)
                {
                    if (!_process.HasExited)
                    {
                        return;
                    }
                    _process.Dispose();
                    _process = null;
                }
                CloseChannel();

                string pipeName = "LOEngine-" + Guid.NewGuid().ToString("N");
                NamedPipeServerStream pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous);

                ProcessStartInfo info = new ProcessStartInfo(exePath);
                info.WorkingDirectory = Path.GetDirectoryName(exePath);
                info.UseShellExecute = false;
                info.Environment[PipeVariable] = pipeName;
                try
                {
                    _process = Process.Start(info);
                }
                catch
                {
                    pipe.Dispose();
                    throw;
                }
                _pipe = pipe;
                Thread reader = new Thread(() => ReadLoop(pipe));
                reader.IsBackground = true;
                reader.Name = "LOEngine reader";
                reader.Start();
            }
        }

        /// <summary>
        /// Closes the channel and ends the engine process.
        /// </summary>
        public void Stop()
        {
            Process process;
            lock (_lock)
            {
                CloseChannel();
                process = _process;
                _process = null;
            }
            if (process == null)
            {
                return;
            }
            try
            {
                // The engine is given a moment to end by itself once its channel closes.
                if (!process.WaitForExit(2000))
                {
                    process.Kill();
                }
            }
            catch (InvalidOperationException)
            {
                // already ended
            }
            finally
            {
                process.Dispose();
            }
        }

        /// <summary>
        /// Sends one message to the engine. Messages sent after Start but before the engine has connected are
        /// held and sent once it connects; with no engine started they are dropped.
        /// </summary>
        public void SendMessage(string msg)
        {
            string line = (msg ?? string.Empty).Replace("\r", " ").Replace("\n", " ");
            lock (_lock)
            {
                if (_writer == null)
                {
                    if (_pipe != null)
                    {
                        _pending.Add(line);
                    }
                    return;
                }
                try
                {
                    _writer.WriteLine(line);
                }
                catch (IOException)
                {
                    CloseChannel();
                }
            }
        }

        private void ReadLoop(NamedPipeServerStream pipe)
        {
            try
            {
                pipe.WaitForConnection();
                StreamReader reader = new StreamReader(pipe, new UTF8Encoding(false));
                lock (_lock)
                {
                    if (_pipe != pipe)
                    {
                        return;
                    }
                    _writer = new StreamWriter(pipe, new UTF8Encoding(false));
                    _writer.AutoFlush = true;
                    foreach (string line in _pending)
                    {
                        _writer.WriteLine(line);
                    }
                    _pending.Clear();
                }
                string msg;
                while ((msg = reader.ReadLine()) != null)
                {
                    if (msg.Length > 0)
                    {
                        OnMessageReceived?.Invoke(msg);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (OperationCanceledException)
            {
                // the pipe was closed by Stop or a new Start while waiting
            }
            lock (_lock)
            {
                if (_pipe == pipe)
                {
                    CloseChannel();
                }
            }
        }

        private void CloseChannel()
        {
            _writer = null;
            _pending.Clear();
            if (_pipe != null)
            {
                _pipe.Dispose();
                _pipe = null;
            }
        }
    }
}
