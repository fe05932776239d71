// Minimal shims for the WPF names the linked core files use (the test runs on plain net10.0).
using System;

namespace System.Windows
{
    public enum MessageBoxButton { OK }

    public enum MessageBoxImage { Hand, Exclamation }

    public static class MessageBox
    {
        public static void Show(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
        }

        public static void Show(string text)
        {
        }
    }

    public class Application
    {
        public static Application Current { get; } = new Application();

        public Threading.Dispatcher Dispatcher { get; } = new Threading.Dispatcher();

        public object MainWindow { get; set; }
    }
}

namespace System.Windows.Threading
{
    public enum DispatcherPriority { Background }

    public class Dispatcher
    {
        public void BeginInvoke(DispatcherPriority priority, Delegate method)
        {
        }

        public void Invoke(Action action)
        {
            action();
        }
    }
}

namespace System.Windows.Input
{
    public enum MouseButton { Left, Middle, Right, XButton1, XButton2 }
}

namespace Galbetor
{
    public class MainWindowsViewModel
    {
        public static int DeviceList { get; set; }
    }
}

namespace Legion.Pelvevo
{
    internal static class Internationalization
    {
        public static string FindString(string key)
        {
            return key;
        }
    }
}
