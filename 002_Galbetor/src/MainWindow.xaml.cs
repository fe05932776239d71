/*
 * Drives the main window: status-bar messages that pulse and fade, device navigation bound to the
 * view model, relays of Windows device-change messages, and a background check for a newer
 * software version. The constructor builds the animations, starts a polling worker and sets the
 * view model, and each activation then binds controls and subscribes to the status message-bus
 * contracts. The polling worker and RunSwitchDevice read the same static state (SwitchEnable,
 * DeviceList, MsgDeviceList and the IPC switch-device ids) to decide when to publish
 * "myMsgOnline". CheckUpdate runs on a pool task and hands its UI changes back to the main thread
 * scheduler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using Legion.Pelvevo;
using Galbetor.Service;
using Galbetor.Utility;
using NLog;
using ReactiveUI;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Windows.Media.Animation;
using Galbetor.UI;
using System.Net;
using System.Threading.Tasks;
using System.Reflection;
using System.Windows.Media;
using System.Text.RegularExpressions;
using Splat;

namespace Galbetor
{
    /// <summary>
    ///     MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : ReactiveWindow<MainWindowsViewModel>
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Win32 message that Windows sends when the device configuration changes, for example when
        /// hardware is plugged in or removed.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;
        /// <summary>
        /// Started once, in the constructor; it runs BarckgroundworkerBtn_DoWork on a pool thread.
        /// </summary>
        private BackgroundWorker BarckgroundworkerBtn;

        private ColorAnimation StatusBarTextBlockColorShowAnimation;

        private ColorAnimation StatusBarTextBlockColorAnimation;

        public delegate void Fw_Msg_Event();

        /// <summary>
        /// Static, so other classes can subscribe without a reference to the window; it is raised
        /// from WndProc on the window's UI thread.
        /// </summary>
        public static event Fw_Msg_Event Fw_Msg;

        /// <summary>
        /// Sets the text, then animates only the alpha of the status-bar brush; the alpha of color
        /// is discarded and only its RGB is kept. Example, duration 2500: stayBySeconds is 3, and
        /// the keyframes give alpha 0 at 0 ms, 255 at 200, 128 at 800, 255 at 1200, 176 at 1800,
        /// then a linear fade to 0 at 2800, inside a 3000 ms timeline.
        /// </summary>
        protected void showStatusMessage(string message, int duration, Color color)
        {
            try
            {
                // Make sure update ui content on MainThread
                Application.Current.Dispatcher.Invoke(delegate
                {
                    StatusBarTextBlock.Text = message;

                    // Rounds up to whole seconds, so 1500 ms becomes 2 and 1000 ms stays 1.
                    int stayBySeconds = (int)Math.Ceiling(duration / 1000.0d);

                    // HoldEnd keeps the last keyframe's alpha of 0 after the timeline, so the text
                    // stays hidden until the next message.
                    ColorAnimationUsingKeyFrames colorAnimation =
                        new ColorAnimationUsingKeyFrames()
                        {
                            Duration = TimeSpan.FromMilliseconds(stayBySeconds * 1000),
                            // Animation finish behavior
                            FillBehavior = FillBehavior.HoldEnd
                        };
                    // Starts fully transparent and jumps to full alpha at 200 ms; discrete
                    // keyframes switch values instead of blending.
                    colorAnimation.KeyFrames.Add(
                        new DiscreteColorKeyFrame(
                            Color.FromArgb(0, color.R, color.G, color.B),
                            KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0))
                            )
                        );
                    colorAnimation.KeyFrames.Add(
                        new DiscreteColorKeyFrame(
                            Color.FromArgb(255, color.R, color.G, color.B),
                            KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(200))
                            )
                        );

                    // Durations of one second or less skip the pulsing and just fade out by 800
                    // ms.
                    if (stayBySeconds > 1)
                    {
                        colorAnimation.KeyFrames.Add(
                            new DiscreteColorKeyFrame(
                                Color.FromArgb(128, color.R, color.G, color.B),
                                KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(800))
                                )
                            );

                        // One bright/dim pair for each whole second between the first and the
                        // last, so stayBySeconds 2 adds no pairs and 4 adds two.
                        for (int i = 1; i < stayBySeconds - 1; i++)
                        {
                            colorAnimation.KeyFrames.Add(
                                new DiscreteColorKeyFrame(
                                    Color.FromArgb(255, color.R, color.G, color.B), //You can edit the values here.
                                    KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(1000 * i + 200)) //Also edit this value to make the stay on the color longer or shorter.
                                    ));
                            colorAnimation.KeyFrames.Add(
                                new DiscreteColorKeyFrame(
                                    Color.FromArgb(176, color.R, color.G, color.B), //You can edit the values here.
                                    KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(1000 * i + 800)) //Also edit this value to make the stay on the color longer or shorter.
                                    ));
                        }
                        // A linear keyframe blends from the previous value to transparent. For
                        // stayBySeconds 2 it fades from 128 at 800 ms to 0 at 1800 ms.
                        colorAnimation.KeyFrames.Add(
                            new LinearColorKeyFrame(
                                Color.FromArgb(0, color.R, color.G, color.B),
                                KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(1000 * (stayBySeconds - 1) + 800))
                                )
                            );
                    }
                    else
                    {
                        colorAnimation.KeyFrames.Add(
                            new LinearColorKeyFrame(
                                Color.FromArgb(0, color.R, color.G, color.B),
                                KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(800))
                                )
                            );
                    }

                    // Apply animation to TextBlock foreground in StatusBar
                    StatusBarTextBlockForeground.BeginAnimation(
                        SolidColorBrush.ColorProperty,      // to which property
                        colorAnimation,                     // Animation object
                        HandoffBehavior.Compose             // what should be done, if there are more than 1 animations on this color
                    );
                });
            }
            catch (Exception e)
            {
                // Failures inside the dispatcher call are logged and not rethrown, so a
                // message-bus subscriber calling this keeps its subscription.
                Logger.Warn(e);
            }
        }

        /// <summary>
        /// Loops on the pool thread while the static SwitchEnable is true, checking every 5
        /// seconds. Unlike RunSwitchDevice, it publishes "myMsgOnline" on every pass where the
        /// condition holds. If SwitchEnable is already false when the worker starts, it returns at
        /// once, and it is not restarted here.
        /// </summary>
        private void BarckgroundworkerBtn_DoWork(object sender, DoWorkEventArgs e)
        {
            while (MainWindowsViewModel.SwitchEnable)
            {
                System.Threading.Thread.Sleep(5000);
                // Both switch-device ids must be non-empty, and the number in DeviceList must
                // equal the count of MsgDeviceList.
                if (IPC.DeviceEvent.SwitchDevice_Pid != "" && IPC.DeviceEvent.SwitchDevice_Vid != ""
                    && MainWindowsViewModel.DeviceList == MainWindowsViewModel.MsgDeviceList.Count)
                {
                    // All three fields are empty strings, so the message carries only its contract
                    // name and no device details.
                    PrimitiveDevice device = new PrimitiveDevice()
                    {
                        DevicePath = "",
                        ModelName = "",
                        Session = ""
                    };
                    MessageBus.Current.SendMessage(device, "myMsgOnline");
                }
            }
        }

        /// <summary>
        /// The animations are created before InitializeComponent, and ViewModel is set before
        /// WhenActivated so that the bindings have a source. The worker starts before any binding
        /// exists, and the show-window subscription is not tied to activation, so it lasts as long
        /// as the message bus.
        /// </summary>
        public MainWindow()
        {
            Color stopColor1 = new Color { A = 0, R = 255, G = 255, B = 255 };
            Color stopColor2 = new Color { A = 128, R = 255, G = 255, B = 255 };
            // White rising from alpha 0 to 128 over 500 ms; FillBehavior.Stop returns the property
            // to its base value when the animation ends.
            ColorAnimation OnColorAnimation1 = new ColorAnimation(stopColor1, stopColor2,
                new Duration(TimeSpan.FromMilliseconds(500)), FillBehavior.Stop);
            OnColorAnimation1.AutoReverse = false;

            StatusBarTextBlockColorShowAnimation = OnColorAnimation1;

            Color stopColor3 = new Color { A = 128, R = 255, G = 255, B = 255 };
            Color stopColor4 = new Color { A = 0, R = 255, G = 255, B = 255 };
            // The reverse fade, from alpha 128 back to 0 over 500 ms.
            ColorAnimation OnColorAnimation2 = new ColorAnimation(stopColor3, stopColor4,
                new Duration(TimeSpan.FromMilliseconds(500)), FillBehavior.Stop);
            OnColorAnimation2.AutoReverse = false;

            StatusBarTextBlockColorAnimation = OnColorAnimation2;
            InitializeComponent();
            
            BarckgroundworkerBtn = new BackgroundWorker();
            BarckgroundworkerBtn.DoWork += BarckgroundworkerBtn_DoWork;
            BarckgroundworkerBtn.RunWorkerAsync();

            // Restores the window from minimized and brings it forward. Setting Topmost to true
            // and then back to false raises it above other windows without leaving it pinned. The
            // SingletonApp payload is ignored.
            MessageBus.Current.Listen<SingletonApp>("OnShowMainWindowCommand").Subscribe(sapp =>
            {
                Topmost = true;
                WindowState = WindowState.Normal;
                Activate();
                Topmost = false;
            });

            ViewModel = new MainWindowsViewModel();
            // ReactiveUI runs this block on each activation and disposes the collected
            // subscriptions on deactivation, so the bus subscriptions are not duplicated.
            this.WhenActivated(disposables =>
            {
                // Each activation starts a new update check off the UI thread, so the blocking
                // network read does not freeze the window; the field holds only the latest task.
                CheckSoftwareUpdateTask = Task.Run(() =>
                {
                    CheckUpdate();
                });

                this.OneWayBind(ViewModel, vm => vm.Router, v => v.RoutedViewHost.Router).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.Devices, v => v.DeviceNavi.ItemsSource).DisposeWith(disposables);
                // Two-way binding: picking an item in DeviceNavi updates SelectedDevice, and a
                // change in the view model moves the selection.
                this.Bind(ViewModel, vm => vm.SelectedDevice, v => v.DeviceNavi.SelectedItem).DisposeWith(disposables);

                // Payload is (text, milliseconds). Over 1000 ms it opens a modal ProcessingView
                // given the duration, and the text is not shown. For example, ("x", 3000) opens
                // the dialog, while ("x", 800) shows "x" in the status bar for one second.
                MessageBus.Current.Listen<(string, int)>("NotifyStatusAutomatically")
                    .Subscribe(m =>
                    {
                        if (m.Item2 > 1000) {
                            // ShowDialog blocks inside Dispatcher.Invoke until the dialog closes,
                            // so the thread that published the message waits too.
                            Application.Current.Dispatcher.Invoke(delegate
                            {
                                ProcessingView f = new ProcessingView(m.Item2);
                                f.Owner = Application.Current.MainWindow;
                                f.ShowDialog();
                            });
                        }
                        else
                        {
                            showStatusMessage(m.Item1, m.Item2, Color.FromArgb(0, 255, 255, 255));
                        }
                    }).DisposeWith(disposables);

                // Unlike the contract above, any duration goes to the status bar, so 3000 ms gives
                // a three-second pulse instead of a dialog.
                MessageBus.Current.Listen<(string, int)>("NotifyOnlyStatusBar")
                .Subscribe(m =>
                {
                    showStatusMessage(m.Item1, m.Item2, Color.FromArgb(0, 255, 255, 255));
                }).DisposeWith(disposables);

                // The tuple order here is (text, color, milliseconds); only the color's RGB
                // matters, because its alpha is overwritten.
                MessageBus.Current.Listen<(string, Color, int)>("NotifyOnlyStatusBarWithColor")
                .Subscribe(m =>
                {
                    showStatusMessage(m.Item1, m.Item3, Color.FromArgb(0, m.Item2.R, m.Item2.G, m.Item2.B));
                }).DisposeWith(disposables);
            });

            // Removes fwrecord.ini from the per-user folder
            // CommonApplicationData\Evritra\Legion\Input\<user name>. A missing file is not an
            // error for File.Delete.
            Delete_FW_File("fwrecord.ini");
        }

        /// <summary>
        /// The window handle exists from this point on, so this is the earliest place where the
        /// message hook can be attached.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            (PresentationSource.FromVisual(this) as HwndSource)?.AddHook(WndProc);
        }

        /// <summary>
        /// Any WM_DEVICECHANGE, whatever its wparam, raises Fw_Msg and publishes (true, 0) as
        /// "OnFwCheck". Windows may send several such messages for one plug-in, so listeners can be
        /// called repeatedly. handled is never set, so the message still reaches default
        /// processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE)
            {
                Fw_Msg?.Invoke();
                MessageBus.Current.SendMessage((true, 0), "OnFwCheck");
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Returns every line of the file in order; an empty file gives an empty list, and read
        /// errors such as a missing file reach the caller.
        /// </summary>
        public List<string> ReadVersion(string path)
        {
            List<string> list = new List<string>();

            try
            {
                string[] lines = System.IO.File.ReadAllLines(path);
                foreach (string line in lines)
                {
                    list.Add(line);
                }
            }
            catch (System.Exception)
            {
                
                throw;
            }
            return list;          
        }
        public string GetVersion(string str)
        {
            Regex regex = new Regex(@"Evritra Legion Software Version (\d+).(\d+).(\d+).(\d+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            MatchCollection matches = regex.Matches(str);
            foreach (Match match in matches)
            {
                GroupCollection groups = match.Groups;
                string v1 = groups[1].Value;
                string v2 = groups[2].Value;
                string v3 = groups[3].Value;
                string v4 = groups[4].Value;
                int v1_num = int.Parse(v1);
                int v2_num = int.Parse(v2);
                int v3_num = int.Parse(v3);
                int v4_num = int.Parse(v4);
                Version InternetVersion = new Version(v1_num, v2_num, v3_num, v4_num);
                return InternetVersion.ToString();
            }

            return "";
        }

        private Task CheckSoftwareUpdateTask;

		/// <summary>
		/// Takes the local version from the first line of a version file, downloads a text, and
		/// compares the first version found in it. Only a newer online version that differs from
		/// the ignored version in UpdateInfo.json changes the UI; equal or older versions are only
		/// traced.
		/// </summary>
		private void CheckUpdate()
        {
            // 1. Check version(install_path) 
            Version current_version = Assembly.GetExecutingAssembly().GetName().Version;
            // A relative path is resolved against the process's current directory.
            string file = "./LegionUpdate/version.txt";
            List<string> Version_data=new List<string>(); 
            Version_data = ReadVersion(file);
            // Replaces the raw first line with its normalized version string before it is parsed
            // into a Version below.
            Version_data[0] = GetVersion(Version_data[0]).ToString();
            current_version = new Version(Version_data[0].ToString());

            // 3. online
            WebRequest webrequest = WebRequest.Create(
                       "https://updates.example/consumer/options/legion_m500_k500.txt");
            try
            {
                using (WebResponse response = webrequest.GetResponse())
                {


                    Stream stream = response.GetResponseStream();
                    // A single read of at most 1024 bytes; only the bytes this one read delivers
                    // are decoded and searched.
                    byte[] content = new byte[1024];
                    // Makes the asynchronous read synchronous: WaitOne below blocks this pool
                    // thread until the callback calls Set.
                    var readDone = new System.Threading.ManualResetEvent(false);

                    stream.BeginRead(content, 0, 1024, new AsyncCallback(ar =>
                    {
                        if (ar.IsCompleted)
                        {
                            int len = stream.EndRead(ar);
                            string str = System.Text.Encoding.UTF8.GetString(content, 0, len);

                            Regex regex = new Regex(@"Evritra Legion Software Version (\d+).(\d+).(\d+).(\d+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

                            MatchCollection matches = regex.Matches(str);
                            foreach (Match match in matches)
                            { 
                                GroupCollection groups = match.Groups;
                                string v1 = groups[1].Value;
                                string v2 = groups[2].Value;
                                string v3 = groups[3].Value;
                                string v4 = groups[4].Value;
                                int v1_num = int.Parse(v1);
                                int v2_num = int.Parse(v2);
                                int v3_num = int.Parse(v3);
                                int v4_num = int.Parse(v4);
                                Version InternetVersion = new Version(v1_num, v2_num, v3_num, v4_num);

                                // 0: The version of current_version is equal to the InternetVersion. 
                                // -1:The version of current_version is before to the InternetVersion. 
                                // 1:The version of current_version is after to the InternetVersion. 
                                int compare = current_version.CompareTo(InternetVersion);
                                switch (compare)
                                {
                                    case -1:
                                        {
                                            Logger.Trace("Found update");

                                            // Builds the path to UpdateInfo.json in a per-user
                                            // folder under CommonApplicationData; its existence
                                            // decides whether an ignored version is read.
                                            string record_path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                                            string user = Environment.UserName;
                                            string FWDirectory = string.Format(@"{0}\Evritra\Legion\Input\{1}", record_path, user);
                                            string record = string.Format(@"{0}\{1}", FWDirectory, "UpdateInfo.json");
                                            string Ignore_Version = "";
                                            if (File.Exists(record))
                                            {
                                                // The ignored version is stored as "Ignore_Version"
                                                // under the "legion_accessory_central" object and is
                                                // compared as a string with
                                                // InternetVersion.ToString().
                                                JObject jsonObject = (JObject)JToken.ReadFrom(new JsonTextReader(File.OpenText(CommonPath.GetFilePath("UpdateInfo.json", null))));
                                                JObject legion_software = (JObject)jsonObject["legion_accessory_central"];
                                                Ignore_Version = legion_software["Ignore_Version"].ToString();
                                            }

                                            // Controls may only be touched on the UI thread, so
                                            // this work is queued to the main thread scheduler.
                                            RxApp.MainThreadScheduler.Schedule(() =>
                                            {
                                                if (InternetVersion.ToString() != Ignore_Version)
                                                {
                                                    // The image sits inside the button's template, so it
                                                    // is found by the name "img" on the template instead
                                                    // of as a field.
                                                    System.Windows.Controls.Image img = ButtonAbout.Template.FindName("img", ButtonAbout) as System.Windows.Controls.Image;
                                                    img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Media/Icons/edit_m.png", UriKind.Relative));

                                                    // The "* " prefix marks a pending update;
                                                    // MenuUpdate_Click rewrites the text without it.
                                                    UpdateTextBlock.Text = "* " + Internationalization.FindString("Legion.Update");
                                                }
                                            });
                                        }
                                        break; 
                                    case 0:
                                    case 1:
                                        Logger.Trace("No update");                                
                                        break;
                                    default:
                                        break;
                                }
                                // Leaves the loop after the first match, so later version lines in
                                // the download are ignored.
                                break;
                            }
                        }
                        // Runs whether or not a match was found, so WaitOne is released.
                        readDone.Set();
                    }), response);
                    readDone.WaitOne();
                }
            }
            catch (Exception)
            {
            }
        }

        private void Delete_FW_File(string filename)
        {
            // CommonPath creates the per-user folder, which File.Delete needs.
            File.Delete(CommonPath.GetFilePath(filename));
        }

        private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void ButtonExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Opens the button's context menu on a normal click instead of waiting for a right click.
        /// </summary>
        private void ButtonAbout_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button b)
            {
                b.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// 实现标题栏拖拽功能
        /// </summary>
        private void Caption_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left mouse button is down, so
            // other buttons are filtered out here.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                DragMove();
                }
        }
        
        private void MenuAbout_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow aboutWindow = new AboutWindow();
            // With Owner set, the modal dialog stays over the main window and blocks it until
            // closed.
            aboutWindow.Owner = Application.Current.MainWindow;
            aboutWindow.ShowDialog();
        }

        /// <summary>
        /// Clears the "* " marker and restores the normal icon, then sends an "/update" request
        /// through the daemon client with auto_check false and update_flag true, passing 1000 as
        /// the second argument.
        /// </summary>
        private void MenuUpdate_Click(object sender, RoutedEventArgs e)
        {
            UpdateTextBlock.Text = Internationalization.FindString("Legion.Update");

            System.Windows.Controls.Image img = ButtonAbout.Template.FindName("img", ButtonAbout) as System.Windows.Controls.Image;
            img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Media/Icons/edit.png", UriKind.Relative));

            IDeamonClient client = Locator.Current.GetService<IDeamonClient>();
            JObject data53 = new JObject();
            data53["auto_check"] = false;
            data53["update_flag"] = true;
            PrimitiveMessage message53 = new PrimitiveMessage()
            {
                Schema = "pipe-1.0",
                Path = "/update",
                Method = (int)ImcStatus.IMC_REQUEST,
                Session = "",
                Content = data53,
            };
            client.SendMessage(message53, 1000);
        }


        private void ReactiveWindow_Activated(object sender, EventArgs e)
        {
            // Publishes true on activation and false on deactivation under the same
            // "WindowActivated" contract, so listeners can track focus from one stream.
            MessageBus.Current.SendMessage(true, "WindowActivated");
        }

        private void ReactiveWindow_Deactivated(object sender, EventArgs e)
        {
            MessageBus.Current.SendMessage(false, "WindowActivated");
        }

        private void ReactiveWindow_ContentRendered(object sender, EventArgs e)
        {
            
        }

        public void RunSwitchDevice()
        {
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                // Always sleeps at least once. It then waits in 5 second steps on this thread, not
                // the UI's, until both ids are non-empty and the counts match, and sends only once,
                // unlike the worker.
                do
                {
                    System.Threading.Thread.Sleep(5000);
                } while (!(IPC.DeviceEvent.SwitchDevice_Pid != "") || !(IPC.DeviceEvent.SwitchDevice_Vid != "")
                         || MainWindowsViewModel.DeviceList != MainWindowsViewModel.MsgDeviceList.Count);
                // Dispatcher.Invoke publishes on the UI thread and blocks this background thread
                // until the send returns.
                System.Windows.Application.Current.Dispatcher.Invoke((System.Threading.ThreadStart)delegate ()
                {
                    PrimitiveDevice device = new PrimitiveDevice()
                    {
                        DevicePath = "",
                        ModelName = "",
                        Session = ""
                    };
                    MessageBus.Current.SendMessage(device, "myMsgOnline");
                });
            });
            // The wait must not keep the process alive once the window has closed.
            thread.IsBackground = true;
            // Each call starts its own thread, so calling this twice can publish "myMsgOnline"
            // twice.
            thread.Start();

        }
    }
}
