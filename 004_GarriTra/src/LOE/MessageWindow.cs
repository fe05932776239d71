using GarriTra.Util;
using System;
using System.Windows.Forms;

namespace GarriTra.LOE
{
    /// <summary>
    /// 接收消息的虚拟窗口
    /// </summary>
    public sealed class MessageWindow : NativeWindow
    {
        private readonly int msg;

        public event MessageEventHandler<Message> OnMessageReceived;

        public MessageWindow(int msg, string windowTitle)
        {
            this.msg = msg;
            // The handle is created in the constructor, so messages are only dispatched if the
            // creating thread runs a message loop.
            CreateHandle(new CreateParams { Caption = windowTitle });
        }

        protected override void WndProc(ref Message m)
        {
            // A matching message is consumed and never reaches default processing.
            if (m.Msg == msg)
            {
                OnMessageReceived?.Invoke(this, ref m);
                return;
            }

            base.WndProc(ref m);
        }

        protected override void OnThreadException(Exception e)
        {
            LogHelper.Log($"[MessageWindow] [OnThreadException] 接收消息的虚拟窗口类出现异常：ex = {e.Message}");
        }
    }
}
