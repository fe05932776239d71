/*
 * Lazily created singleton owning a Windows Forms timer that ends the process once five minutes
 * elapse after it is started; App starts or stops it as the overlay modes change.
 */
using System;

namespace SEGameTool
{
    public class TaskHelper
    {
        private static TaskHelper _instance;
        private System.Windows.Forms.Timer _timer_close;

        public static TaskHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TaskHelper();
                }
                return _instance;
            }
        }

        TaskHelper()
        {
            _init_timer_close();
        }

        /// <summary>
        /// Open timing close timer
        /// </summary>
        public void StartTimerClose()
        {
            // The constructor already creates the timer, so this only guards against a null field.
            if (_timer_close == null)
            {
                _init_timer_close();
            }            
            _timer_close.Start();
        }

        /// <summary>
        /// Close timing close timer
        /// </summary>
        public void StopTimerClose()
        {
            if (_timer_close == null)
            {
                return;
            }
            _timer_close.Stop();
        }

        /// <summary>
        /// Ticks on the UI thread; it sleeps briefly so pending log writes can finish, then ends
        /// the process.
        /// </summary>
        private void _timer_close_Tick(object o, EventArgs e)
        {
            System.Threading.Thread.Sleep(200); //delay 200ms keep log finish write
            Environment.Exit(0);
        }

        private void _init_timer_close()
        {
            _timer_close = new System.Windows.Forms.Timer();
            // 5 × 60 × 1000 = 300000 ms.
            _timer_close.Interval = 5 * 60 * 1000; //5min
            _timer_close.Tick += _timer_close_Tick;
        }
    }
}
