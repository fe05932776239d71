/*
 * Centered, click-through overlay window used as a lazily built singleton, driven entirely by
 * SetWindowState. The raw mode is decremented first: a result of 0 or less closes the window,
 * stops its timer and clears the singleton so the next Instance call builds a fresh one. Larger
 * values show the window and publish AuxiliaryMode. The color string is parsed into an ARGB brush,
 * and both properties notify XAML bindings through PropertyChanged because DataContext is the
 * window itself. While the window is open, a five-second timer hides and reshows it.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Microsoft.Win32;

namespace SEGameTool
{
    /// <summary>
    /// AuxiliaryWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AuxiliaryWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        [DllImport("USER32.DLL", EntryPoint = "SetWindowLong")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern uint SetWindowLong(IntPtr hwnd, int nIndex, uint dwNewLong);

        [DllImport("USER32.DLL", EntryPoint = "GetWindowLong")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern uint GetWindowLong(IntPtr hwnd, int nIndex);

        /// <summary>
        /// 透明窗口
        /// </summary>
        internal const int WS_EX_TRANSPARENT = 0x20;
        /// <summary>
        /// Index given to GetWindowLong/SetWindowLong to reach the extended style bits.
        /// </summary>
        internal const int GWL_EXSTYLE = -20;
        internal const int WS_EX_TOOLWINDOW = 0x80;
        
        private static AuxiliaryWindow _instance;
        /// <summary>
        /// True between Show and Close, so repeated "on" calls neither restart the timer nor call
        /// Show again.
        /// </summary>
        bool is_show = false;
        System.Windows.Forms.Timer timer;

        #region PropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        int _auxiliary_mode = 1;
        Brush _auxiliary_color = Brushes.Black;
        public int AuxiliaryMode { get { return _auxiliary_mode; } set { _auxiliary_mode = value; OnPropertyChanged("AuxiliaryMode"); } }
        public Brush AuxiliaryColor { get { return _auxiliary_color; } set { _auxiliary_color = value; OnPropertyChanged("AuxiliaryColor"); } }

        public static AuxiliaryWindow Instance
        {
            get
            {
                // No locking here; App reaches it at startup and inside Dispatcher.Invoke, both on
                // the UI thread.
                if (_instance == null)
                {
                    _instance = new AuxiliaryWindow();
                }
                return _instance;
            }
        }

        public AuxiliaryWindow()
        {
            InitializeComponent();
            DataContext = this;
            // Centers on the primary screen using the Width and Height set in XAML.
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;

            this.SourceInitialized += (s, e) =>
            {
                // The native handle exists only after SourceInitialized, so the transparent and
                // tool-window styles are ORed into the existing extended styles here.
                var windowHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                uint extendedStyle = GetWindowLong(windowHandle, GWL_EXSTYLE);
                SetWindowLong(windowHandle, GWL_EXSTYLE, extendedStyle | WS_EX_TRANSPARENT | WS_EX_TOOLWINDOW);
            };

            timer = new System.Windows.Forms.Timer();
            timer.Interval = 5000; // 5000
            // Fires every five seconds while the window is shown, hiding and reshowing it.
            timer.Tick += (s, ex) => //Open window
            {
                Hide();
                Show();
            };

            // Recenters whenever the display resolution changes.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;
        }

        public void SetWindowState(int v, string color_value)
        {
            try
            {
                // Callers pass the raw registry mode: 0 and 1 turn it off, while 3 becomes
                // AuxiliaryMode 2.
                v--;

                if (v <= 0)
                {
                    //Off  close window
                    if (is_show)
                    {
                        timer.Stop();
                        Close();
                        is_show = false;
                    }
                    // Cleared even when the window was never shown, so the next Instance access
                    // constructs a new window.
                    _instance = null; //Empty static variable

                    //Release memory
                    GCClear.RunGCClean();
                }
                else
                {
                    if (!is_show)
                    {
                        //Open or Rest   open Window
                        is_show = true;
                        timer.Start();
                        Show();
                    }

                    AuxiliaryMode = v;
                }

                //Change Color
                byte A = 0xff;
                // Default components, also restored whenever parsing fails.
                byte R = 0x32;
                byte G = 0xff;
                byte B = 0x32;

                try
                {
                    if (!string.IsNullOrEmpty(color_value))
                    {
                        // For {"a": 255, "r": 50, "g": 255, "b": 50}: braces are trimmed, the text
                        // is split on commas, and each pair is split on its colon; keys are
                        // matched by Contains, so the quoted "a" picks A and the value " 255" is
                        // trimmed before byte.Parse.
                        color_value = color_value.Trim(new char[] { '{', '}' });
                        string[] color_value_arr = color_value.Split(new char[] { ',' });
                        foreach (var item in color_value_arr)
                        {
                            string[] item_arr = item.Split(new char[] { ':' });
                            // Pairs without exactly one colon, and keys containing none of the
                            // four letters, leave the defaults untouched.
                            if (item_arr.Length == 2)
                            {
                                if (item_arr[0].Contains("a"))
                                {
                                    A = byte.Parse(item_arr[1].Trim());
                                }
                                else if (item_arr[0].Contains("r"))
                                {
                                    R = byte.Parse(item_arr[1].Trim());
                                }
                                else if (item_arr[0].Contains("g"))
                                {
                                    G = byte.Parse(item_arr[1].Trim());
                                }
                                else if (item_arr[0].Contains("b"))
                                {
                                    B = byte.Parse(item_arr[1].Trim());
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // One bad number, non-numeric or above 255, resets all four components, not
                    // only the failing one.
                    A = 0xff;
                    R = 0x32;
                    G = 0xff;
                    B = 0x32;
                }                
                AuxiliaryColor = new SolidColorBrush(Color.FromArgb(A, R, G, B));
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the caller's dispatcher callback continues
                // with the FPS window.
                LogHelper.WriteLog("SetWindowState catch ex:" + ex.Message);
            }
        }        
    }
}
