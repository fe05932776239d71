/*
 * Window that hosts the speed ball. On Loaded it adds the tool-window extended style to its native
 * handle so it stays out of the Alt+Tab list. It then builds a SpeedBalloon from the constructor's
 * data, adds it to rootGrid, and closes itself when the balloon raises CloseEvent. SetWindowLong
 * picks the 32-bit or 64-bit entry point by pointer size and raises a Win32Exception for a zero
 * result paired with a nonzero last error.
 */
using GarriTra.Common;
using GarriTra.Plugin.Model;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace GarriTra.Plugin.Popups
{
    /// <summary>
    /// 狙击手加速球
    /// </summary>
    public partial class WindowSpeedBall : Window
    {
        #region Private Attribute

        private SpeedBallData data;

        private SpeedBalloon speedBalloon;

        ///<summary>
        ///设置隐藏对话框 Alt + Tab 时的标题栏显示
        ///</summary>
        int GWL_EXSTYLE = -20;
        /// <summary>
        /// -20 is the extended-style index and 128 (0x80) is the tool-window bit; tool windows are
        /// left out of Alt+Tab.
        /// </summary>
        int WS_EX_TOOLWINDOW = 128;

        #endregion

        #region Construction

        public WindowSpeedBall(SpeedBallData data)
        {
            InitializeComponent();
            this.data = data;

            // The style change needs a native handle, which exists by Loaded but not yet inside
            // the constructor.
            Loaded += WindowSpeedBall_Loaded;
        }

        #endregion

        #region Private Method

        private void WindowSpeedBall_Loaded(object sender, RoutedEventArgs e)
        {
            //抑制 WindowSpeedBall 在 Alt+Tab 列表中显示
            try
            {
                var windowInteropHelper = new WindowInteropHelper(this);
                // Read-modify-write, so any extended style bits already set are kept alongside the
                // new flag.
                int exStyle = NativesApi.GetWindowLong(windowInteropHelper.Handle, GWL_EXSTYLE);
                exStyle |= WS_EX_TOOLWINDOW;
                SetWindowLong(windowInteropHelper.Handle, GWL_EXSTYLE, (IntPtr)exStyle);
            }
            catch (Exception ex)
            {
                // A failure here only loses the Alt+Tab hiding; the balloon is still created
                // below.
                Util.LogHelper.Log($"[WindowSpeedBall] [WindowSpeedBall_Loaded] 设置加速球窗口在 Alt Tab 中隐藏时异常，ex = {ex.Message}");
            }

            speedBalloon = new SpeedBalloon(data);
            speedBalloon.CloseEvent += SpeedBalloon_CloseEvent;
            rootGrid.Children.Add(speedBalloon);
        }

        private void SpeedBalloon_CloseEvent()
        {
            // Closing the window also discards the balloon it hosts.
            Close();
        }

        #endregion

        #region Native function

        /// <summary>
        ///用于设置指定窗口的属性
        /// </summary>
        /// <param name="hWnd">窗口句柄</param>
        /// <param name="nIndex">指定原先窗口的属性值</param>
        /// <param name="dwNewLong">指定新的属性值，设置该属性的新值将代替依参数“nIndex”所特别指定的当前值</param>
        /// <returns></returns>
        private IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            int error = 0;
            IntPtr result = IntPtr.Zero;
            // 在调用 SetWindowLong 前先清除错误。
            NativesApi.SetLastError(0);

            // 识别 x86 与 x64 系统
            if (IntPtr.Size == 4)
            {
                // 调用相应的 x86 函数
                int tempResult = NativesApi.IntSetWindowLong(hWnd, nIndex, IntPtrToInt32(dwNewLong));
                error = Marshal.GetLastWin32Error();
                result = new IntPtr(tempResult);
            }
            else
            {
                // 调用相应的 x64 函数
                result = NativesApi.IntSetWindowLongPtr(hWnd, nIndex, dwNewLong);
                error = Marshal.GetLastWin32Error();
            }

            // Zero alone is ambiguous because the previous style may have been zero. Clearing the
            // last error beforehand makes a nonzero error code the deciding failure signal.
            if ((result == IntPtr.Zero) && (error != 0))
            {
                throw new System.ComponentModel.Win32Exception(error);
            }

            return result;
        }

        private static int IntPtrToInt32(IntPtr intPtr)
        {
            // unchecked keeps only the low 32 bits without an overflow check; in a 32-bit process
            // the value fits, e.g. 0x80 stays 128.
            return unchecked((int)intPtr.ToInt64());
        }
        #endregion
    }
}
