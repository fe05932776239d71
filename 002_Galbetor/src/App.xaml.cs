using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using Galbetor.IPC;
using Galbetor.IPC.HAW;
using Galbetor.Service;
using Legion.Pelvevo;
using ReactiveUI;
using Splat;

namespace Galbetor
{
    /// <summary>
    /// Starts Galbetor: one instance, ReactiveUI for WPF, strings, the device service client, the device modules,
    /// the views, the main window and then the service connection.
    /// </summary>
    public partial class App : Application
    {
        private SingletonApp Singleton;
        private DeviceEvent DeviceEvents;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Singleton = new SingletonApp("Galbetor." + Environment.UserName);
            if (!Singleton.IsFirstInstance)
            {
                Singleton.SignalFirstInstance();
                Shutdown();
                return;
            }
            Singleton.ShowRequested += () => Dispatcher.BeginInvoke(new Action(() =>
                MessageBus.Current.SendMessage<SingletonApp>(Singleton, "OnShowMainWindowCommand")));

            WpfPlatform.Register();
            Internationalization.Instance.Initialize();

            Locator.CurrentMutable.RegisterConstant<IDeamonClient>(new DeamonClient());
            DeviceEvents = new DeviceEvent();

            Module.K300.DeviceClient.InitDeviceClient();
            Module.K500.DeviceClient.InitDeviceClient();
            Module.M300.DeviceClient.InitDeviceClient();
            Module.M500.DeviceClient.InitDeviceClient();
            Module.M600.DeviceClient.InitDeviceClient();

            RegisterViews(typeof(App).Assembly);

            MainWindow = new MainWindow();
            MainWindow.Show();

            Locator.Current.GetService<IDeamonClient>().Start();
        }

        /// <summary>
        /// Registers every view (not window) of <paramref name="assembly"/> that can be created without arguments as the
        /// IViewFor of its view model, so routers and view model hosts find it.
        /// </summary>
        private static void RegisterViews(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(t => !t.IsAbstract && !typeof(Window).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
            {
                foreach (var viewFor in type.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IViewFor<>)))
                {
                    Locator.CurrentMutable.Register(() => Activator.CreateInstance(type), viewFor);
                }
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            MainWindowsViewModel.SwitchEnable = false;
            (MainWindow as MainWindow)?.ViewModel?.Dispose();
            Locator.Current.GetService<IDeamonClient>()?.Stop();
            Singleton?.Dispose();
            base.OnExit(e);
        }
    }
}
