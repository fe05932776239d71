/*
 * Creates a hidden window that listens for WM_COPYDATA and turns each valid copy-data block into
 * an event. Each message is read as a CopyDataStruct, filtered by a dwData value of 50 and an
 * exact payload size, then marshalled into LZ_MSG_LENOVOONE_MESSAGE. That result goes to
 * EvritraOneMessageReceivedEvent along with the original message. Failures at every stage are
 * logged and swallowed, so nothing escapes into the window procedure.
 */
using GarriTra.Model;
using GarriTra.Util;
using System;
using System.Runtime.InteropServices;
using NativeWindow = GarriTra.LOE.MessageWindow;
using Message = System.Windows.Forms.Message;

namespace GarriTra.LOE
{
    /// <summary>
    /// LOE 的消息窗口类，接收从 前端 子进程 发送过来的消息
    /// </summary>
    public class EvritraOneMessage
    {
        private const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// Compared with dwData of the copy-data block; blocks with any other value are dropped
        /// without logging.
        /// </summary>
        private const int LZ_MSG_LENOVOONE_MESSAGE_TYPE = 50;

        /// <summary>
        /// 接收消息的虚拟窗口
        /// </summary>
        private NativeWindow messageWindow = null;

        /// <summary>
        /// Handlers get the message by reference, so they can set m.Result before the sender's call
        /// returns.
        /// </summary>
        public event EvritraOneMessageReceivedDelegate EvritraOneMessageReceivedEvent;

        public EvritraOneMessage()
        {
            // The window forwards only WM_COPYDATA, and its constructor opens the message filter
            // for that id.
            messageWindow = new NativeWindow(WM_COPYDATA, "GarriTra-LOE-{4B82EA50-B09D-4531-A0BE-71A0DFE3ACA2}");
            messageWindow.OnMessageReceived += MessageWindow_OnMessageReceived;
        }

        private void MessageWindow_OnMessageReceived(object sender, ref Message m)
        {
            // MessageWindow already filters by id, so this check only matters if the handler is
            // attached to a window made for another message.
            if (m.Msg == WM_COPYDATA)
            {
                try
                {
                    HandleMessage(ref m);
                }
                catch (Exception e)
                {
                    LogHelper.Log($"[EvritraOneMessage] [MessageWindow_OnMessageReceived] 处理从前端接收到的消息时失败：ex = {e.Message}。");
                }
            }
        }

        private void HandleMessage(ref Message m)
        {
            CopyDataStruct messageData;
            try
            {
                // The block that LParam points to is valid only while the sender is waiting, so it
                // is read here synchronously.
                messageData = (CopyDataStruct)Marshal.PtrToStructure(m.LParam, typeof(CopyDataStruct));
            }
            catch (Exception e)
            {
                LogHelper.Log($"[EvritraOneMessage] [HandleMessage] 处理从前端收到的消息时，解析 CopyDataStruct 异常：ex = {e.Message}。");
                return;
            }

            switch (messageData.dwData)
            {
                case LZ_MSG_LENOVOONE_MESSAGE_TYPE:
                    // The payload must match the marshalled struct size exactly; if that size were
                    // 520 and cbData 516, the message is logged and ignored.
                    if (CheckMessageSize(Marshal.SizeOf(typeof(LZ_MSG_LENOVOONE_MESSAGE)), messageData.cbData))
                    {
                        HnadleEvritraOneMessage(messageData.lpData, ref m);
                    }
                    else
                    {
                        LogHelper.Log($"[EvritraOneMessage] [HandleMessage] LZ_MSG_LENOVOONE_SET_CONNECT 接收到的数据结构 size 错误：size = {Marshal.SizeOf(typeof(LZ_MSG_LENOVOONE_MESSAGE))}, wrong_size = {messageData.cbData}。");
                    }                    
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 通用方法：处理从前端接收到的连接、断开手机的消息
        /// </summary>
        private void HnadleEvritraOneMessage(nint lpData, ref Message m)
        {
            // A correct cbData does not ensure a pointer, so a zero lpData is rejected separately.
            if (lpData == IntPtr.Zero)
            {
                LogHelper.Log($"[EvritraOneMessage] [HnadleEvritraOneMessage] 处理从前端接收到的连接、断开手机的消息时，lpData = IntPtr.Zero 。");
                return;
            }

            try
            {
                LZ_MSG_LENOVOONE_MESSAGE message = (LZ_MSG_LENOVOONE_MESSAGE)Marshal.PtrToStructure(lpData, typeof(LZ_MSG_LENOVOONE_MESSAGE));
                // Subscriber exceptions are caught below too and logged with the same text as a
                // parse failure.
                EvritraOneMessageReceivedEvent?.Invoke(message, ref m);
            }
            catch (Exception e)
            {
                LogHelper.Log($"[EvritraOneMessage] [HnadleEvritraOneMessage] 处理从前端接收到的连接、断开手机的消息时，解析 LZ_MSG_LENOVOONE_SET_CONNECT 异常：ex = {e.Message}。");
            }
        }

        private bool CheckMessageSize(int originalSize, int receivedSize)
        {
            if (originalSize == receivedSize)
            {
                return true;
            }

            return false;
        }
    }
}
