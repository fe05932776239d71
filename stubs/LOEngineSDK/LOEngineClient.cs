// Stand-in for the vendor engine SDK (LOEngineSDK.dll): the engine side of the channel that LOEngine opens. The
// engine (IxteTix) joins the named pipe that LOEngine.Start hands over in LOENGINE_PIPE, then exchanges UTF-8 text
// lines with the host.
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace LOEngineSDK
{
    /// <summary>
    /// Engine side of the engine link: joins the host that started this process and exchanges text messages with it.
    /// </summary>
    public class LOEngineClient
    {
        private readonly object _lock = new object();
        private StreamWriter _writer;

        /// <summary>
        /// Raised, on a background thread, for each message line the host sends.
        /// </summary>
        public event MessageReceivedHandler OnMessageReceived;

        /// <summary>
        /// Raised, on a background thread, when the host closes the channel (it is stopping the engine).
        /// </summary>
        public event EventHandler OnClosed;

        /// <summary>
        /// Joins the host named in LOENGINE_PIPE and starts receiving. False when this process was not started by
        /// LOEngine or the host cannot be reached.
        /// </summary>
        public bool Connect()
        {
            string pipeName = Environment.GetEnvironmentVariable(LOEngine.PipeVariable);
            if (string.IsNullOrEmpty(pipeName))
            {
                return false;
            }
            // Asynchronous, so that a send is not held up by the read waiting on the same pipe.
            NamedPipeClientStream pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                pipe.Connect(5000);
            }
            catch (Exception e) when (e is TimeoutException || e is IOException)
            {
                pipe.Dispose();
                return false;
            }
            lock (_lock)
            {
                _writer = new StreamWriter(pipe, new UTF8Encoding(false));
                _writer.AutoFlush = true;
            }
            Thread reader = new Thread(() => ReadLoop(pipe));
            reader.IsBackground = true;
            reader.Name = "LOEngineClient reader";
            reader.Start();
            return true;
        }

        /// <summary>
        /// Sends one message to the host; dropped when the channel is not open.
        /// </summary>
        public void SendMessage(string msg)
        {
            string line = (msg ?? string.Empty).Replace("\r", " ").Replace("\n", " ");
            lock (_lock)
            {
                if (_writer == null)
                {
                    return;
                }
                try
                {
                    _writer.WriteLine(line);
                }
                catch (IOException)
                {
                    _writer = null;
                }
            }
        }

        private void ReadLoop(NamedPipeClientStream pipe)
        {
            try
            {
                StreamReader reader = new StreamReader(pipe, new UTF8Encoding(false));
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
            lock (_lock)
            {
                _writer = null;
                pipe.Dispose();
            }
            OnClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
