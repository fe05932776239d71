using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Galbetor.IPC;
using Galbetor.IPC.HAW;
using Galbetor.Service;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using Splat;
using Xunit;

// The classes share Splat's Locator and MessageBus.Current, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galbetor.Tests.Core
{
    /// <summary>
    /// One DeviceEvent for the whole class: it listens on the global MessageBus.
    /// </summary>
    public class DeviceEventFixture
    {
        public DeviceEventFixture()
        {
            Locator.CurrentMutable.RegisterConstant<IDeamonClient>(new DeamonClient());
            Events = new DeviceEvent();
        }

        public DeviceEvent Events { get; }
    }

    /// <summary>
    /// The service client and device events against an in-process pipe server speaking the service's frames.
    /// </summary>
    public class DeamonClientTests : IClassFixture<DeviceEventFixture>
    {
        private const string PipeName = "f0d02b6937e237dc94397fe73799e94c";
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        public DeamonClientTests(DeviceEventFixture fixture)
        {
        }

        private static async Task<NamedPipeServerStream> ConnectAsync(DeamonClient client)
        {
            var server = new NamedPipeServerStream(PipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            var connected = server.WaitForConnectionAsync();
            client.Start();
            await connected.WaitAsync(Wait);
            return server;
        }

        private static byte[] Frame(string json)
        {
            var payload = Encoding.UTF8.GetBytes(json);
            var frame = new MemoryStream();
            var writer = new BinaryWriter(frame);
            writer.Write(67572001u);
            writer.Write((ushort)1);
            writer.Write((ushort)payload.Length);
            writer.Write(payload);
            return frame.ToArray();
        }

        private static async Task<JObject> ReadFrameAsync(Stream server)
        {
            var header = new byte[8];
            await server.ReadExactlyAsync(header).AsTask().WaitAsync(Wait);
            Assert.Equal(67572001u, BitConverter.ToUInt32(header, 0));
            Assert.Equal(1, BitConverter.ToUInt16(header, 4));
            var payload = new byte[BitConverter.ToUInt16(header, 6)];
            await server.ReadExactlyAsync(payload).AsTask().WaitAsync(Wait);
            return JObject.Parse(Encoding.UTF8.GetString(payload));
        }

        private static BlockingCollection<T> Collect<T>(string contract, out IDisposable subscription)
        {
            var items = new BlockingCollection<T>();
            subscription = MessageBus.Current.Listen<T>(contract).Subscribe(items.Add);
            return items;
        }

        private static Task WriteAsync(Stream server, byte[] bytes)
        {
            return server.WriteAsync(bytes).AsTask().WaitAsync(Wait);
        }

        /// <summary>
        /// The next item (that <paramref name="match"/> accepts), or a failure once the wait is over.
        /// </summary>
        private static T Take<T>(BlockingCollection<T> items, Predicate<T> match = null)
        {
            var until = DateTime.UtcNow + Wait;
            T item = default;
            do
            {
                var left = until - DateTime.UtcNow;
                Assert.True(left > TimeSpan.Zero && items.TryTake(out item, left), "no message arrived");
            }
            while (match != null && !match(item));
            return item;
        }

        [Fact]
        public async Task HandshakeThenDevicesArriveAndLeave()
        {
            var arrivals = Collect<PrimitiveDevice>("OnDeviceArrival", out var s1);
            var removals = Collect<string>("OnDeviceRemove", out var s2);
            var messages = Collect<PrimitiveMessage>("ReceivedDeamonMessage", out var s3);
            using (s1)
            using (s2)
            using (s3)
            using (var server = await ConnectAsync(new DeamonClient()))
            {
                var version = await ReadFrameAsync(server);
                Assert.Equal("/version", (string)version["path"]);
                Assert.Equal("pipe-1.0", (string)version["schema"]);

                await WriteAsync(server, Frame("{\"path\":\"/version\",\"content\":{\"interface\":3}}"));
                Assert.Equal("/devices", (string)(await ReadFrameAsync(server))["path"]);

                await WriteAsync(server, Frame("{\"path\":\"/devices\",\"content\":[{\"devicePath\":\"p1\",\"modelName\":\"M600\",\"session\":\"hs-1\",\"deviceMode\":true}]}"));
                var device = Take(arrivals);
                Assert.Equal(("p1", "M600", "hs-1"), (device.DevicePath, device.ModelName, device.Session));
                Assert.True(device.Extra["deviceMode"].ToObject<bool>());
                Assert.Equal(1, MainWindowsViewModel.DeviceList);

                await WriteAsync(server, Frame("{\"path\":\"/m600/sync\",\"session\":\"hs-1\",\"content\":{\"profile_flash_count\":2}}"));
                var sync = Take(messages, m => m.Path == "/m600/sync");
                Assert.Equal(("hs-1", "request-response"), (sync.Session, sync.Category));
                Assert.Equal(2, (int)sync.Content["profile_flash_count"]);

                await WriteAsync(server, Frame("{\"path\":\"/event/device_remove\",\"content\":{\"devicePath\":\"p1\",\"modelName\":\"M600\",\"session\":\"hs-1\"}}"));
                Assert.Equal("hs-1", Take(removals));
            }
        }

        [Fact]
        public void ManualRemoveAndLoadComeBackAsDeviceEvents()
        {
            var arrivals = Collect<PrimitiveDevice>("OnDeviceArrival", out var s1);
            var removals = Collect<string>("OnDeviceRemove", out var s2);
            using (s1)
            using (s2)
            {
                var device = new PrimitiveDevice { DevicePath = "p2", ModelName = "K500", Session = "rs-1" };
                MessageBus.Current.SendMessage(device, "RemoveDeviceManually");
                Assert.Equal("rs-1", Take(removals));
                MessageBus.Current.SendMessage(device, "LoadDeviceManually");
                Assert.Same(device, Take(arrivals));
            }
        }

        [Fact]
        public async Task SeveralFramesInOneReadSplitFramesAndLongPayloadsArrive()
        {
            var messages = Collect<PrimitiveMessage>("ReceivedDeamonMessage", out var subscription);
            using (subscription)
            using (var server = await ConnectAsync(new DeamonClient()))
            {
                await ReadFrameAsync(server);
                var longText = new string('x', 40000);
                var frames = Frame("{\"path\":\"/k300/event/light\",\"session\":\"fr-1\",\"content\":{\"light_packet\":\"" + longText + "\"}}")
                    .Concat(Frame("{\"path\":\"/k300/event/key\",\"session\":\"fr-1\",\"content\":{}}")).ToArray();
                await WriteAsync(server, frames);

                var first = Take(messages);
                Assert.Equal("/k300/event/light", first.Path);
                Assert.Equal(longText, (string)first.Content["light_packet"]);
                Assert.Equal("/k300/event/key", Take(messages).Path);

                // A frame cut by the end of one read is completed by the next.
                var split = Frame("{\"path\":\"/k300/event/key\",\"session\":\"fr-2\",\"content\":{}}");
                await WriteAsync(server, split[..20]);
                await Task.Delay(300);
                await WriteAsync(server, split[20..]);
                Assert.Equal("fr-2", Take(messages).Session);
            }
        }
    }
}
