using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;

namespace SEGameTool
{
    /// <summary>
    /// FPSWindow.xaml: a click-through overlay showing the frames per second it counts itself from
    /// CompositionTarget.Rendering.
    /// </summary>
    public partial class FPSWindow : Window
    {
        private static FPSWindow _instance;
        bool is_show = false;
        int frames = 0;
        TimeSpan last_render_time = TimeSpan.Zero;
        readonly Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// The overlay window, created on first use.
        /// </summary>
        public static FPSWindow Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FPSWindow();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Builds the window; once it has a handle it is made click-through and kept off the taskbar.
        /// </summary>
        public FPSWindow()
        {
            InitializeComponent();
            this.SourceInitialized += (s, e) =>
            {
                var windowHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                // The same click-through styles as the aim overlay, through its window calls.
                uint extendedStyle = AuxiliaryWindow.GetWindowLong(windowHandle, AuxiliaryWindow.GWL_EXSTYLE);
                AuxiliaryWindow.SetWindowLong(windowHandle, AuxiliaryWindow.GWL_EXSTYLE, extendedStyle | AuxiliaryWindow.WS_EX_TRANSPARENT | AuxiliaryWindow.WS_EX_TOOLWINDOW);
            };
        }

        /// <summary>
        /// Applies the registry FpsMode: 0 and 1 turn the overlay off, higher values show it.
        /// </summary>
        public void SetWindowState(int v)
        {
            try
            {
                v--;

                if (v <= 0)
                {
                    if (is_show)
                    {
                        CompositionTarget.Rendering -= CompositionTarget_Rendering;
                        stopwatch.Reset();
                        // Hidden, not closed: under App's default ShutdownMode (OnLastWindowClose),
                        // closing both overlays would end the app at once, before the 5-minute auto-exit.
                        Hide();
                        is_show = false;

                        GCClear.RunGCClean();
                    }
                }
                else if (!is_show)
                {
                    is_show = true;
                    frames = 0;
                    stopwatch.Restart();
                    CompositionTarget.Rendering += CompositionTarget_Rendering;
                    Show();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("FPSWindow SetWindowState catch ex:" + ex.Message);
            }
        }

        /// <summary>
        /// Counts each rendered frame once and shows the rate about every second.
        /// </summary>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // Rendering can be raised more than once for the same frame; those share a RenderingTime.
            TimeSpan render_time = ((RenderingEventArgs)e).RenderingTime;
            if (render_time == last_render_time)
            {
                return;
            }
            last_render_time = render_time;

            frames++;
            long elapsed = stopwatch.ElapsedMilliseconds;
            if (elapsed >= 1000)
            {
                FpsText.Text = Math.Round(frames * 1000.0 / elapsed).ToString() + " FPS";
                frames = 0;
                stopwatch.Restart();
            }
        }
    }
}
