/*
 * Talks to a background service over a named pipe using length-prefixed UTF-8 JSON frames. Start
 * launches the service executable and begins RunClientAsync, which connects, announces
 * "OnDeamonConnected" and then reads in a loop. Any partial frame is kept for the next read, and
 * each batch of whole frames is chained onto DispatchTask so batches are handled one after
 * another. Dispatch decodes the frames, checks version replies on the "*" session here and
 * publishes everything else as "ReceivedDeamonMessage". A wrong interface version, a failed
 * connect or a closed pipe ends the process.
 */
using Galbetor.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using ReactiveUI;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reactive.Concurrency;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Galbetor.IPC.HAW
{
    public class DeamonClient : Service.IDeamonClient
    {
        /// <summary>
        /// Assigned in RunClientAsync, so sending is only possible after Start has run.
        /// </summary>
        protected NamedPipeClientStream _PipeStream;
        protected Task ClientTask;
        protected Task DispatchTask;
        protected readonly Encoding encoding = new UTF8Encoding();
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DeamonClient()
        {
            // Starts the chain with an already finished task so the first ContinueWith in
            // RunClientAsync has something to follow.
            DispatchTask = Task.Run(() => { });
        }

        protected void SendMessageRaw(Service.PrimitiveMessage request)
        {
            // Frame layout is a 4-byte header constant, a 2-byte version 1, a 2-byte payload
            // length and then the UTF-8 bytes, all little-endian as BinaryWriter writes them; the
            // length field holds only the low 16 bits of byteCount.
            string b = request.ToString();
            int byteCount = encoding.GetByteCount(b);
            using MemoryStream memoryStream = new MemoryStream(8 + byteCount);
            BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
            binaryWriter.Write(67572001u);
            binaryWriter.Write((ushort)1);
            binaryWriter.Write((ushort)byteCount);
            binaryWriter.Write(encoding.GetBytes(b));
            // GetBuffer can be larger than the data written, so only Length bytes are sent; the
            // write completes asynchronously and its callback only ends it.
            _PipeStream.BeginWrite(memoryStream.GetBuffer(), 0, (int)memoryStream.Length, _ =>
            {
                _PipeStream.EndWrite(_);
            }, null);
        }

        public void SendMessageWithoutStatus(Service.PrimitiveMessage request)
        {
            SendMessageRaw(request);
        }

        /// <summary>
        /// Publishes the localized applying notice with processTime on "NotifyStatusAutomatically"
        /// before sending; SendMessageWithoutStatus skips this notice.
        /// </summary>
        public void SendMessage(Service.PrimitiveMessage request, int processTime)
        {
            MessageBus.Current.SendMessage((Legion.Pelvevo.Internationalization.FindString("Legion.IPC.Applying"), processTime), "NotifyStatusAutomatically");
            SendMessageRaw(request);
        }

        public void Start()
        {
            try
            {
                // A failed launch is only logged and the client still tries to connect, so a
                // service that is already running can still be reached.
                Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "legion_haw.exe"), "--service");
            }
            catch (Exception ex)
            {
                Logger.Warn("Can not start legion_haw.exe:\n{}", ex.ToString());
            }
            try
            {
                ClientTask = RunClientAsync();
            }
            catch (Exception ex)
            {
                Logger.Error("Can not start client by:\n{}", ex.ToString());
            }
        }

        public void Stop()
        {
        }

        /// <summary>
        /// Accepts only interface 3. On a match it requests the device list; on a mismatch, a
        /// missing field or any parse error it shows a message on the UI thread and exits with
        /// -100.
        /// </summary>
        protected void CheckInterfaceVersion(Service.PrimitiveMessage response)
        {
            switch (response.Path)
            {
                case null:
                case "/version":
                    try
                    {
                        if (((JToken)response.Content)["interface"].ToObject<int>() != 3)
                        {
                            throw new Exception("Wrong deamon");
                        }
                        var request = new Service.PrimitiveMessage
                        {
                            Schema = "pipe-1.0",
                            Path = "/devices"
                        };
                        Logger.Debug("Query devices:\n{}", request.ToPrintableString());
                        this.SendMessageWithoutStatus(request);
                    }
                    catch (Exception)
                    {
                        RxApp.MainThreadScheduler.Schedule(() =>
                        {
                            MessageBox.Show("Legion service version is too low, you may reinstall Legion Untility to fix it.", "Fatal Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            Environment.Exit(-100);
                        });
                    }

                    break;
            }
        }

        /// <summary>
        /// Returns true for messages handled here, which Dispatch then does not forward; a null or
        /// "/version" path on the "*" session is the only such case.
        /// </summary>
        protected bool ProcessGlobalRespons(Service.PrimitiveMessage response)
        {
            // do some special global handler here.
            switch (response.Path)
            {
                case null:
                case "/version":
                    Logger.Trace("Process by global handler:{0}", response.Path);
                    CheckInterfaceVersion(response);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// read counts only whole frames, as RunClientAsync computes it, and buf starts at a frame
        /// boundary; the loop walks frame by frame until processed reaches read. For example,
        /// payloads of 20 and 30 give read 66, and processed becomes 28 and then 66.
        /// </summary>
        protected void Dispatch(int read, byte[] buf)
        {
            int processed = 0;
            int tri_byte_length = read - 8;
            var source = new MemoryStream(buf);
            var br = new BinaryReader(source);
            do
            {
                int magic = br.ReadInt32();
                if (magic == 67572001)
                {
                    short version = br.ReadInt16();
                    ushort length = br.ReadUInt16();
                    Logger.Trace("Receive a packet version={0} length={1} data_length={2}", version, length, tri_byte_length);
                    var str = encoding.GetString(br.ReadBytes(length), 0, length);
                    processed += length;
                    processed += 8;
                    var message = JsonConvert.DeserializeObject<Service.PrimitiveMessage>(str);
                    bool globalDispatch = false;
                    // A missing session is treated as "*" and a missing category as
                    // "request-response" before routing.
                    if (message.Session == null)
                    {
                        message.Session = "*";
                    }
                    if (message.Category == null)
                    {
                        message.Category = "request-response";
                    }
                    switch (message.Session)
                    {
                        case "*":
                            globalDispatch = ProcessGlobalRespons(message);
                            break;
                    }
                    if (!globalDispatch)
                    {
                        Logger.Trace("ReceivedDeamonMessage({0})", message.Path);
                        MessageBus.Current.SendMessage(message, "ReceivedDeamonMessage");
                    }
                }
                else
                {
                    Logger.Warn("Wrong magic in header {}", magic);
                }
                Logger.Trace("{} bytes has been processed", processed);
            } while (processed < read);
            source.Dispose();
        }

        protected async Task RunClientAsync()
        {
            _PipeStream = new NamedPipeClientStream(
                ".",
                "f0d02b6937e237dc94397fe73799e94c",
                PipeDirection.InOut,
                PipeOptions.Asynchronous
                );

            try
            {
                // Waits up to 1500 ms for the server; a timeout throws and ends up in the catch
                // below.
                await _PipeStream.ConnectAsync(1500);
                MessageBus.Current.SendMessage<Service.IDeamonClient>(this, "OnDeamonConnected");
                byte[] buf = new byte[65536];
                byte[] pending = new byte[0];
                while (true)
                {
                    // A read of 0 means the server closed the pipe, which ends the loop and the
                    // process with -101.
                    var received = await _PipeStream.ReadAsync(buf, 0, 65536);
                    if (received > 0)
                    {
                        Logger.Debug("Read {} bytes from server", received);
                        // The bytes of a frame cut off by the end of the previous read come first.
                        byte[] data = new byte[pending.Length + received];
                        Array.Copy(pending, data, pending.Length);
                        Array.Copy(buf, 0, data, pending.Length, received);
                        // read covers the whole frames only; the rest waits for the next read.
                        int read = 0;
                        // Advances over each whole frame, which needs at least the 8 header bytes
                        // plus the payload length held in bytes 6–7. For example, 50 bytes holding
                        // a 28-byte frame (payload 20) and the first 22 bytes of a 40-byte frame
                        // give read 28 and keep 22 bytes pending.
                        while (data.Length - read >= 8 && data.Length - read >= 8 + BitConverter.ToUInt16(data, read + 6))
                        {
                            read += 8 + BitConverter.ToUInt16(data, read + 6);
                        }
                        pending = data[read..];
                        // With no whole frame yet, everything stays pending and nothing is
                        // dispatched.
                        if (read == 0)
                        {
                            Logger.Debug("Data is unsatisfied, read={}", data.Length);
                            continue;
                        }

                        // data is new for each read, so a dispatch still queued keeps its bytes;
                        // only the whole frames in it are handed on.
                        DispatchTask = DispatchTask.ContinueWith(t => Dispatch(read, data));
                    }
                    else
                    {
                        break;
                    }
                }
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                    new Action(() => Environment.Exit(-101)));
            }
            catch (Exception)
            {
                // Any failure while connecting or reading ends up here; the message is shown on
                // the UI thread at background priority before the process exits with -100.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                    new Action(() =>
                    {
                        MessageBox.Show("Can not connect to Legion service, please exit the Legion tray icon program, and try again. Or just reboot you computer to try.", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        Environment.Exit(-100);
                    }
                    ));
            }
        }
    }
}
