/*
 * Base for device clients that pass daemon messages on to one device and give each device its own
 * bus for context-menu change notices. The constructor registers that bus in Splat's locator under
 * the device path. It also subscribes to the application-wide daemon message stream, and messages
 * whose session matches the device go to the derived OnMessage. Dispose ends that subscription and
 * removes the locator registration. Derived classes supply the profile, icon and menu behavior.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Galbetor.Module.Interface;
using Galbetor.Service;
using Galbetor.UI.KeyAction;
using Galbetor.UI.Navigation;
using ReactiveUI;
using Splat;

namespace Galbetor.Module.Common.KeyboardMouse
{
    /// <summary>
    /// Base class for keyboard/mouse effect devices.
    /// <br/>
    /// Support keyboard, mouse, mouse mat, headset, exterio indicator lights.
    /// </summary>

    public abstract class BaseDeviceClient : IDeviceProfileModelKeyboardMouseClient, IDisposable
    {

        /// <summary>
        /// Current remap mouse action manager.
        /// </summary>
        ///
        /// <remarks>
        /// Used to manager the remap mouse event.
        /// </remarks>
        public IActionManager CurrentMacroManager { get; protected set; }

        protected IRoutableDeviceWithProfile DeviceViewModel { get; set; }
        public PrimitiveDevice Device { get; }
        public CompositeDisposable Disposables { get; } = new CompositeDisposable();

        protected MessageBus Bus { get; private set; }

        public IObservable<System.Reactive.Unit> KeyActionContextMenuChangeObservable { get; protected set; }

        public abstract int ProfileCountLimitation { get; }

        public virtual ReactiveObject CreateDeviceNavigationItmeViewModel()
        {
            // Each call builds a new item view model and replaces DeviceViewModel; the as-cast
            // returns null if that object is not a ReactiveObject.
            DeviceViewModel = new DeviceItemViewModel(this, GetDeviceIcon());
            return DeviceViewModel as ReactiveObject;
        }

        public BaseDeviceClient(PrimitiveDevice device)
        {
            Device = device;
            //线程安全、多队列
            Bus = new MessageBus();
            // The device path is the contract here, so other code can resolve this device's bus by
            // that path.
            Locator.CurrentMutable.Register(() => Bus, typeof(MessageBus), Device.DevicePath);
            KeyActionContextMenuChangeObservable = Bus.Listen<System.Reactive.Unit>("MenuChangeObservable");
            // This runs in the base constructor, so OnMessage can be called before a derived
            // constructor body has run.
            ListenMessage();
        }

        //当键盘改变菜单时，通知录制界面重新构建菜单
        public void NotifyKeyActionContextMenuChange()
        {
            Bus.SendMessage(System.Reactive.Unit.Default, "MenuChangeObservable");
        }

        public abstract void OnDeviceConnected();

        public abstract void RenameProfile(IRoutableDeviceProfile current, string name);

        public abstract void RestoreToFactory();

        public virtual void Dispose()
        {
            // With a fresh bus, later NotifyKeyActionContextMenuChange calls no longer reach
            // KeyActionContextMenuChangeObservable, which was taken from the old bus.
            Bus = new MessageBus();
            Disposables.Dispose();//释放ListenMessage
            Locator.CurrentMutable.UnregisterAll<MessageBus>(Device.DevicePath);
        }

        protected void ListenMessage()
        {
            ReactiveUI.MessageBus.Current.Listen<PrimitiveMessage>("ReceivedDeamonMessage")
                .Subscribe(message =>
                {
                    // All devices share the daemon stream; only messages carrying this device's
                    // session get through.
                    if (message.Session == Device.Session)
                    {
                        OnMessage(message);
                    }
                })
                .DisposeWith(Disposables);
        }

        protected abstract void OnMessage(PrimitiveMessage message);

        public abstract IRoutableDeviceProfile CreateProfile(string name);

        public abstract ObservableCollection<Control> GenerateKeyActionContextMenu(IDeviceButtonAction action);

        public abstract ImageSource GetDeviceIcon();

        public abstract void WriteCurrentProfileToDevice(IRoutableDeviceProfile profile);

        public abstract void DeleteProfile(IRoutableDeviceProfile profile);
    }
}
