// STAND-IN for legion_haw.exe, the Legion device service that Galbetor starts from its own folder with
// "--service" and talks to over the named pipe f0d02b6937e237dc94397fe73799e94c. The real service drives the
// keyboards and mice; this one drives no hardware. It presents the devices listed in legion_haw.json beside it
// (one of each model K300, K500, M300, M500, M600 when the file is missing), keeps each device's profile bytes in
// memory and answers the client's requests from them, so Galbetor can run without the devices.
// Frame (both directions, little-endian): u32 magic 67572001, u16 version 1, u16 length, then length bytes of
// UTF-8 JSON ({schema, path, method, category, session, content}); one frame per write.
// What a device does by itself is typed into its console, one line "<path> <json content>", and sent to the client
// as an event, e.g. "/m500/DPIchanged {"profile_id":0,"index":2,"x":32,"y":32}" (the session is that of the present
// device of the path's model) or "/event/device_remove {"session":"m600-0"}" ("/event/device_arrival" and
// "/event/device_remove" name the device by its legion_haw.json entry and add it to or drop it from "/devices").
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace LegionHaw
{
    internal static class Program
    {
        public const string PipeName = "f0d02b6937e237dc94397fe73799e94c";

        /// <summary>
        /// Options: --service (accepted, the way Galbetor starts it). A second copy exits at once, so Galbetor
        /// reuses a running service.
        /// </summary>
        private static int Main(string[] args)
        {
            using var single = new Mutex(true, "Global\\legion_haw_" + PipeName, out bool createdNew);
            if (!createdNew)
            {
                Console.WriteLine("legion_haw: already running");
                return 0;
            }

            var devices = Device.Load(Path.Combine(AppContext.BaseDirectory, "legion_haw.json"));
            foreach (var device in devices)
            {
                Console.WriteLine("legion_haw: {0} at {1}, session {2}", device.ModelName, device.DevicePath, device.Session);
            }
            var server = new Server(devices);
            new Thread(server.ReadConsole) { IsBackground = true }.Start();
            server.RunAsync().GetAwaiter().GetResult();
            return 0;
        }
    }

    /// <summary>
    /// Pipe server: one connection per client, each served on its own task.
    /// </summary>
    internal class Server
    {
        private readonly IList<Device> Known;
        private readonly List<Device> Devices;
        private readonly List<Connection> Connections = new List<Connection>();

        /// <summary>
        /// Serves the given devices to every client; all of them are plugged in at start.
        /// </summary>
        public Server(IList<Device> devices)
        {
            Known = devices;
            Devices = devices.ToList();
        }

        /// <summary>
        /// Sends each console line "&lt;path&gt; &lt;json content&gt;" to every client as an event (see the top of
        /// this file), until the console closes.
        /// </summary>
        public void ReadConsole()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    Input(line.Trim());
                }
                catch (JsonException ex)
                {
                    Console.WriteLine("legion_haw: bad JSON: {0}", ex.Message);
                }
            }
        }

        private void Input(string line)
        {
            if (line.Length == 0)
            {
                return;
            }
            int space = line.IndexOf(' ');
            var path = space < 0 ? line : line.Substring(0, space);
            var content = space < 0 ? new JObject() : JToken.Parse(line.Substring(space + 1));
            string session = "*";
            lock (Devices)
            {
                if (path == "/event/device_arrival" || path == "/event/device_remove")
                {
                    // The device whose entry holds every key of the content, e.g. {"session":"m600-0"}.
                    var device = Known.FirstOrDefault(d => content is JObject wanted
                        && wanted.Properties().All(p => JToken.DeepEquals(d.Describe()[p.Name], p.Value)));
                    if (device == null)
                    {
                        Console.WriteLine("legion_haw: no device in legion_haw.json matches {0}", content.ToString(Formatting.None));
                        return;
                    }
                    Devices.Remove(device);
                    if (path == "/event/device_arrival")
                    {
                        Devices.Add(device);
                        content = device.Describe();
                    }
                    else
                    {
                        content = new JObject(new JProperty("devicePath", device.DevicePath), new JProperty("modelName", device.ModelName),
                            new JProperty("session", device.Session));
                    }
                }
                else
                {
                    var model = path.Split('/').ElementAtOrDefault(1);
                    var device = Devices.FirstOrDefault(d => string.Equals(d.ModelName, model, StringComparison.OrdinalIgnoreCase));
                    if (device == null)
                    {
                        Console.WriteLine("legion_haw: no {0} device plugged in", model);
                        return;
                    }
                    session = device.Session;
                }
            }
            lock (Connections)
            {
                foreach (var connection in Connections)
                {
                    connection.Send(path, session, content, true);
                }
            }
        }

        /// <summary>
        /// Waits for clients for ever; the service lives on after Galbetor closes, as the tray service does.
        /// </summary>
        public async Task RunAsync()
        {
            Console.WriteLine("legion_haw: serving pipe {0}", Program.PipeName);
            while (true)
            {
                var pipe = new NamedPipeServerStream(Program.PipeName, PipeDirection.InOut,
                    NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                await pipe.WaitForConnectionAsync();
                var connection = new Connection(pipe);
                lock (Connections)
                {
                    Connections.Add(connection);
                }
                _ = Task.Run(() => ServeAsync(connection));
            }
        }

        private async Task ServeAsync(Connection connection)
        {
            Console.WriteLine("legion_haw: client connected");
            try
            {
                JObject request;
                while ((request = await connection.ReadAsync()) != null)
                {
                    try
                    {
                        Dispatch(request, connection);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("legion_haw: {0} failed: {1}", Text(request, "path"), ex.Message);
                    }
                }
            }
            catch (IOException)
            {
            }
            lock (Connections)
            {
                Connections.Remove(connection);
            }
            connection.Close();
            Console.WriteLine("legion_haw: client gone");
        }

        private void Dispatch(JObject request, Connection connection)
        {
            var path = Text(request, "path");
            var session = Text(request, "session");
            Console.WriteLine("<- {0} {1}", string.IsNullOrEmpty(session) ? "*" : session, path);
            switch (path)
            {
                case "/version":
                    connection.Send("/version", "*", new JObject(new JProperty("interface", 3)), false);
                    return;
                case "/devices":
                    lock (Devices)
                    {
                        connection.Send("/devices", "*", new JArray(Devices.Select(d => d.Describe())), false);
                    }
                    return;
                case "/update":
                    // Nothing to update in a stand-in; the client reads no answer.
                    return;
            }
            Device device;
            lock (Devices)
            {
                device = Devices.FirstOrDefault(d => d.Session == session);
            }
            if (device == null || path == null)
            {
                Console.WriteLine("legion_haw: no device for session {0}", session);
                return;
            }
            device.Handle(path, request.GetValue("content", StringComparison.OrdinalIgnoreCase), connection);
        }

        /// <summary>
        /// The client's key spelling comes from its message class, so keys are looked up ignoring case.
        /// </summary>
        public static string Text(JObject message, string key)
        {
            var token = message.GetValue(key, StringComparison.OrdinalIgnoreCase);
            return token == null || token.Type == JTokenType.Null ? null : token.ToString();
        }
    }

    /// <summary>
    /// One client: reads whole frames (however the reads split them) and writes each frame with one write.
    /// </summary>
    internal class Connection
    {
        private const uint Magic = 67572001;
        private readonly Stream Pipe;
        private readonly object WriteLock = new object();
        private readonly Encoding Utf8 = new UTF8Encoding(false);
        private byte[] Pending = new byte[0];

        /// <summary>
        /// Wraps a connected pipe.
        /// </summary>
        public Connection(Stream pipe)
        {
            Pipe = pipe;
        }

        /// <summary>
        /// Returns the next message, or null when the client closed the pipe. A frame with a wrong magic drops
        /// what was buffered.
        /// </summary>
        public async Task<JObject> ReadAsync()
        {
            var buffer = new byte[65536];
            while (true)
            {
                while (Pending.Length >= 8)
                {
                    if (BitConverter.ToUInt32(Pending, 0) != Magic)
                    {
                        Console.WriteLine("legion_haw: wrong magic, {0} bytes dropped", Pending.Length);
                        Pending = new byte[0];
                        break;
                    }
                    int length = BitConverter.ToUInt16(Pending, 6);
                    if (Pending.Length < 8 + length)
                    {
                        break;
                    }
                    var json = Utf8.GetString(Pending, 8, length);
                    Pending = Pending.Skip(8 + length).ToArray();
                    try
                    {
                        return JObject.Parse(json);
                    }
                    catch (JsonException ex)
                    {
                        Console.WriteLine("legion_haw: bad JSON: {0}", ex.Message);
                    }
                }
                int read = await Pipe.ReadAsync(buffer, 0, buffer.Length);
                if (read <= 0)
                {
                    return null;
                }
                Pending = Pending.Concat(buffer.Take(read)).ToArray();
            }
        }

        /// <summary>
        /// Sends {schema, path, method, category, session, content} as one frame. The client takes each read of
        /// at most 65536 bytes as whole frames, so a longer frame is not sent.
        /// </summary>
        public void Send(string path, string session, JToken content, bool isEvent)
        {
            var message = new JObject(
                new JProperty("schema", "pipe-1.0"),
                new JProperty("path", path),
                new JProperty("method", 0),
                new JProperty("category", isEvent ? "event" : "request-response"),
                new JProperty("session", session),
                new JProperty("content", content));
            var payload = Utf8.GetBytes(message.ToString(Formatting.None));
            if (8 + payload.Length > 65536)
            {
                Console.WriteLine("legion_haw: {0} is {1} bytes, too long for the client; not sent", path, payload.Length);
                return;
            }
            var frame = new byte[8 + payload.Length];
            BitConverter.GetBytes(Magic).CopyTo(frame, 0);
            BitConverter.GetBytes((ushort)1).CopyTo(frame, 4);
            BitConverter.GetBytes((ushort)payload.Length).CopyTo(frame, 6);
            payload.CopyTo(frame, 8);
            lock (WriteLock)
            {
                try
                {
                    Pipe.Write(frame, 0, frame.Length);
                    Pipe.Flush();
                    Console.WriteLine("-> {0} {1}", session, path);
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    Console.WriteLine("legion_haw: {0} not sent: {1}", path, ex.Message);
                }
            }
        }

        /// <summary>
        /// Closes the pipe; later sends (e.g. a pending surface_finished) are dropped.
        /// </summary>
        public void Close()
        {
            lock (WriteLock)
            {
                Pipe.Dispose();
            }
        }
    }

    /// <summary>
    /// A presented device: the three keys the client reads, any further keys of its settings entry (e.g.
    /// deviceMode) and its in-memory state. Requests arrive as "/&lt;model&gt;/&lt;action&gt;".
    /// </summary>
    internal abstract class Device
    {
        /// <summary>K300, K500, M300, M500 or M600.</summary>
        public string ModelName;
        /// <summary>Unique per device; the client keys its per-device bus and settings by it.</summary>
        public string DevicePath;
        /// <summary>Names the device in every later message (never "*").</summary>
        public string Session;
        protected JObject Entry;

        /// <summary>
        /// Reads the "devices" array of the settings file; without the file, one device of each model.
        /// </summary>
        public static IList<Device> Load(string path)
        {
            JArray entries;
            if (File.Exists(path))
            {
                entries = (JArray)JObject.Parse(File.ReadAllText(path))["devices"];
                Console.WriteLine("legion_haw: devices from {0}", path);
            }
            else
            {
                entries = new JArray(new[] { "K300", "K500", "M300", "M500", "M600" }.Select(m => new JObject(new JProperty("modelName", m))));
                Console.WriteLine("legion_haw: {0} not found, one device of each model", path);
            }
            var devices = new List<Device>();
            foreach (JObject entry in entries)
            {
                var model = (string)entry["modelName"];
                Device device;
                switch (model)
                {
                    case "K300":
                    case "K500":
                        device = new KeyboardDevice(model, entry);
                        break;
                    case "M300":
                    case "M500":
                    case "M600":
                        device = new MouseDevice(model, entry);
                        break;
                    default:
                        Console.WriteLine("legion_haw: unknown modelName {0} skipped", model);
                        continue;
                }
                device.ModelName = model;
                device.Session = (string)entry["session"] ?? string.Format("{0}-{1}", model.ToLowerInvariant(), devices.Count);
                device.DevicePath = (string)entry["devicePath"] ?? string.Format("HAW\\{0}\\{1}", model, devices.Count);
                device.Entry = entry;
                devices.Add(device);
            }
            return devices;
        }

        /// <summary>
        /// The object listed in "/devices": the settings entry with devicePath, modelName and session filled in
        /// and deviceMode added where the model's client needs it.
        /// </summary>
        public JObject Describe()
        {
            var described = (JObject)Entry.DeepClone();
            described["devicePath"] = DevicePath;
            described["modelName"] = ModelName;
            described["session"] = Session;
            if (described["deviceMode"] == null && DefaultMode() != null)
            {
                described["deviceMode"] = DefaultMode();
            }
            return described;
        }

        /// <summary>
        /// deviceMode used when the settings entry has none (null: the model's client does not read it).
        /// </summary>
        protected abstract JToken DefaultMode();

        /// <summary>
        /// Applies one request to the state and sends what the device answers.
        /// </summary>
        public void Handle(string path, JToken content, Connection connection)
        {
            var prefix = "/" + ModelName.ToLowerInvariant() + "/";
            if (!path.StartsWith(prefix, StringComparison.Ordinal))
            {
                Console.WriteLine("legion_haw: {0} is not a {1} request", path, ModelName);
                return;
            }
            var obj = content as JObject ?? new JObject();
            lock (this)
            {
                if (!Apply(path.Substring(prefix.Length), obj, (action, reply) => connection.Send(prefix + action, Session, reply, false),
                    (action, reply) => connection.Send(prefix + action, Session, reply, true)))
                {
                    Console.WriteLine("legion_haw: {0} not known to {1}", path, ModelName);
                }
            }
        }

        /// <summary>
        /// Returns false for an action the model does not have. reply answers at once; notify sends a device event
        /// (it may be called later, from another thread).
        /// </summary>
        protected abstract bool Apply(string action, JObject content, Action<string, JToken> reply, Action<string, JToken> notify);

        protected static byte[] Bytes(JObject content, string key)
        {
            var value = (string)content[key];
            return value == null ? null : Convert.FromBase64String(value);
        }

        protected static int Int(JObject content, string key)
        {
            return content[key]?.ToObject<int>() ?? 0;
        }
    }
}
