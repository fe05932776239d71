/*
 * Hidden window that passes one chosen message id to OnMessageReceived and all other messages to
 * default handling. The constructor creates the handle first and then lets that id past the
 * window's message filter. If that step fails, only the error code is logged and the window is
 * still usable.
 */
using GarriTra.Common;
using GarriTra.Util;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GarriTra.LOE
{
    /// <summary>
    /// 接收消息的虚拟窗口
    /// </summary>
    public sealed class MessageWindow : NativeWindow
    {
        /// <summary>
        /// Action value for ChangeWindowMessageFilterEx that admits the message.
        /// </summary>
        private const uint MSGFLT_ALLOW = 1;

        private readonly int msg;

        public event MessageEventHandler<Message> OnMessageReceived;

        public MessageWindow(int msg, string windowTitle)
        {
            this.msg = msg;
            // No style is given, so the window is never made visible.
            CreateHandle(new CreateParams { Caption = windowTitle });

            // The tray runs elevated: the system drops this message from a non-elevated sender unless the window
            // lets it in.
            CHANGEFILTERSTRUCT filterStatus = new CHANGEFILTERSTRUCT { size = (uint)Marshal.SizeOf(typeof(CHANGEFILTERSTRUCT)) };
            // Needs the handle, so it must follow CreateHandle, and it affects only this window.
            if (!ChangeWindowMessageFilterEx(Handle, (uint)msg, MSGFLT_ALLOW, ref filterStatus))
            {
                LogHelper.Log($"[MessageWindow] [MessageWindow] 设置消息过滤失败：msg = {msg}, error = {Marshal.GetLastWin32Error()}");
            }
        }

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why the call failed.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ChangeWindowMessageFilterEx(IntPtr hWnd, uint message, uint action, ref CHANGEFILTERSTRUCT pChangeFilterStruct);

        protected override void WndProc(ref Message m)
        {
            // A matched message skips base.WndProc, so the result the handler leaves in m is what
            // the sender gets.
            if (m.Msg == msg)
            {
                OnMessageReceived?.Invoke(this, ref m);
                return;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Exceptions from the window thread are logged here and not rethrown.
        /// </summary>
        protected override void OnThreadException(Exception e)
        {
            LogHelper.Log($"[MessageWindow] [OnThreadException] 接收消息的虚拟窗口类出现异常：ex = {e.Message}");
        }
    }
}
