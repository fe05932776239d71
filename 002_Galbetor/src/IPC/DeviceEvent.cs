/*
 * Turns pipe client replies into device events on the ReactiveUI MessageBus. The constructor
 * subscribes to client replies, to the connect notice and to manual load and remove requests. On
 * connect it asks for the version, and replies at "/devices", "/event/device_arrival" and
 * "/event/device_remove" are parsed and re-sent as "OnDeviceArrival" carrying a PrimitiveDevice or
 * as "OnDeviceRemove" carrying the session string. Manual requests are published under the same
 * two contracts, so listeners handle both sources alike.
 */
using Galbetor.Service;
using Galbetor.UI;
using Newtonsoft.Json.Linq;
using NLog;
using ReactiveUI;
using Splat;
using System;
using System.Reactive.Linq;
using System.Windows;

namespace Galbetor.IPC
{
    public class DeviceEvent
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IDeamonClient client;
        public static string SwitchDevice_Pid = "";
        public static string SwitchDevice_Vid = "";

        public DeviceEvent()
        {
            client = Splat.Locator.Current.GetService<IDeamonClient>();
            MessageBus.Current.Listen<PrimitiveMessage>("ReceivedDeamonMessage")
                .Subscribe(message => OnMessage(message));
            MessageBus.Current.Listen<IDeamonClient>("OnDeamonConnected")
                .Subscribe(client => OnConnected(client));
            MessageBus.Current.Listen<PrimitiveDevice>("RemoveDeviceManually")
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    Logger.Debug("Remove device manually: {} at {}", x.ModelName, x.DevicePath);
                    // Removal publishes only the session, the same key a pipe-reported removal
                    // sends.
                    MessageBus.Current.SendMessage(x.Session, "OnDeviceRemove");
                });
            MessageBus.Current.Listen<PrimitiveDevice>("LoadDeviceManually")
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    Logger.Debug("Load device manually: {} at {}", x.ModelName, x.DevicePath);
                    MessageBus.Current.SendMessage(x, "OnDeviceArrival");
                });
        }

        public void OnConnected(IDeamonClient sender)
        {
            // Only the version is asked for here; the client sends the "/devices" query itself
            // once it has checked the version reply.
            var request = new PrimitiveMessage
            {
                Schema = "pipe-1.0",
                Path = "/version"
            };
            Logger.Debug("Query version:\n{}", request.ToPrintableString());
            sender.SendMessageWithoutStatus(request);
        }

        /// <summary>
        /// Copies the three known fields into a PrimitiveDevice, then removes them from the JObject
        /// so whatever remains is kept as Extra; with no other fields Extra stays unset. The
        /// caller's JObject is changed in place, and a missing field makes GetValue return null, so
        /// its ToString call throws.
        /// </summary>
        protected PrimitiveDevice ToDevice(JObject dev)
        {
            var instance = new PrimitiveDevice
            {
                DevicePath = dev.GetValue("devicePath", StringComparison.Ordinal).ToString(),
                ModelName = dev.GetValue("modelName", StringComparison.Ordinal).ToString(),
                Session = dev.GetValue("session", StringComparison.Ordinal).ToString()
            };
            dev.Remove("devicePath");
            dev.Remove("modelName");
            dev.Remove("session");
            if (dev.Count != 0)
            {
                instance.Extra = dev;
            }
            return instance;
        }

        public void OnMessage(PrimitiveMessage response)
        {
            switch (response.Path)
            {
                case "/devices":
                    JArray devices = response.Content as JArray;
                    MainWindowsViewModel.DeviceList = devices.Count;
                    // Each array element goes through the same ToDevice path as a single arrival
                    // event.
                    foreach (JToken item in devices)
                    {
                        var device = ToDevice(item as JObject);
                        Logger.Debug("Device arrival(init): {} at {}", device.ModelName, device.DevicePath);
                        MessageBus.Current.SendMessage(device, "OnDeviceArrival");
                    }
                    break;

                case "/event/device_arrival":

                    var arrived = ToDevice(response.Content as JObject);
                    Logger.Debug("Device arrival: {} at {}", arrived.ModelName, arrived.DevicePath);
                    MessageBus.Current.SendMessage(arrived, "OnDeviceArrival");
                    break;

                case "/event/device_remove":
                    // Removal is deserialized whole rather than through ToDevice, so extra fields
                    // are not collected; only Session is passed on.
                    var removed = ((JToken)response.Content).ToObject<PrimitiveDevice>();
                    Logger.Debug("Device remove: {} at {}", removed.ModelName, removed.DevicePath);
                    MessageBus.Current.SendMessage(removed.Session, "OnDeviceRemove");
                    break;
            }
        }
    }
}
