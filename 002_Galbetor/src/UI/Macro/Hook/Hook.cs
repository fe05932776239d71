using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Galbetor.Scancode;
using Galbetor.Scancode.Table;
using NLog;

namespace Galbetor.UI.Macro.Hook
{
    /// <summary>
    /// Installs low-level keyboard and mouse hooks and passes accepted events to HookAware. Each
    /// event carries the milliseconds since the previous reported event of any kind, because
    /// keyboard and mouse share lastEventTime.
    /// </summary>
    public class Hook
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The last event time
        /// </summary>
        protected int lastEventTime;

        /// <summary>
        /// scancodes accepted
        /// </summary>
        private readonly List<byte[]> AcceptScancodeSet;
        /// <summary>
        /// The keyboard hook
        /// </summary>
        private WindowHook keyboard_hook;
        /// <summary>
        /// The mouse hook
        /// </summary>
        private WindowHook mouse_hook;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is mouse hook.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is mouse hook; otherwise, <c>false</c>.
        /// </value>
        public bool IsMouseHookRunning { get; protected set; }

        /// <summary>
        /// This only gates reporting. The mouse hook stays installed and keeps passing events on.
        /// </summary>
        public void PauseMouseHook()
        {
            IsMouseHookRunning = false;
        }

        public void RunMouseHook()
        {
            IsMouseHookRunning = true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is hooking.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is hooking; otherwise, <c>false</c>.
        /// </value>
        public bool IsHookRunning { get; protected set; }

        /// <summary>
        /// Gates both hook procedures without removing the hooks. Start sets it back to true.
        /// </summary>
        public void PauseAllHook()
        {
            IsHookRunning = false;
        }

        public void RunAllHook()
        {
            IsHookRunning = true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is record mouse.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is record mouse; otherwise, <c>false</c>.
        /// </value>
        public bool IsRecordMouseClick
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is record wheel.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is record wheel; otherwise, <c>false</c>.
        /// </value>
        public bool IsRecordMouseWheel
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the hook aware.
        /// </summary>
        /// <value>
        /// The hook aware.
        /// </value>
        public IHookaware HookAware { get; set; }

        #region Contructor
        /// <summary>
        /// Convert PS/2 set 1 to windows hook scancodes
        /// </summary>
        /// <returns></returns>
        private List<byte[]> ConvertToWindowsScancode(ISet<byte[]> accept_scancode_set)
        {
            // Entries that are null, or for which ConvertToPS2Set1 returns null, are dropped
            // without notice. The result can therefore be shorter than the input, or empty.
            List<byte[]> output = new List<byte[]>();
            foreach(var item in accept_scancode_set)
            {
                if(item != null)
                {
                    var convert_result = Galbetor.Scancode.Table.Scancode.ConvertToPS2Set1(item);
                    if(convert_result != null)
                    {
                        output.Add(convert_result);
                    }
                }
            }
            Logger.Trace("Convert Accept Scancode set");
            return output;
        }
        /// <summary>
        /// Holds the scancodes of keys whose down was reported and whose up has not been seen yet.
        /// It suppresses auto-repeat downs and drops ups that had no reported down. Only the
        /// scancode is stored, so keys that differ only in the extended flag share one entry.
        /// </summary>
        private List<int> RepeatList = new List<int>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Hook"/> class.
        /// </summary>
        /// <param name="aware">The aware.</param>
        /// <param name="record_mouse">if set to <c>true</c> [record mouse].</param>
        /// <param name="record_wheel">if set to <c>true</c> [record wheel].</param>
        /// <param name="accept_scancode_set">combination set to accept a combination keypress, set to null to accept all. expr {0x2A, 0x2E},{0x2A,0x35} Ctrl-C, Ctrl-P</param>
        public Hook(IHookaware aware, bool record_mouse = true, bool record_wheel = true, ISet<byte[]> accept_scancode_set = null)
        {
            // A null set stays null rather than becoming an empty list.
            if (accept_scancode_set != null)
            {
                AcceptScancodeSet = this.ConvertToWindowsScancode(accept_scancode_set);
            }
            else
            {
                AcceptScancodeSet = null;
            }

            IsRecordMouseClick = record_mouse;
            IsRecordMouseWheel = record_wheel;
            HookAware = aware;
            Logger.Trace("Hook created {0}, record mouse: {1}", this.GetHashCode(), record_mouse);
        }
        #endregion Constructor

        #region Methods

        /// <summary>
        /// Starts the keyboard hook.
        /// </summary>
        /// <exception cref="System.Exception">
        /// Unable to add Keyboard hook
        /// </exception>
        protected void StartKeyboardHook()
        {
            try
            {
                keyboard_hook = new WindowHook(Win32HookAPI.WH_KEYBOARD_LL, new Win32HookAPI.HookProc(KeyboardHookProc));
            }
            catch (Exception ex)
            {
                // The field is cleared so StopKeyboardHook finds nothing to remove, then the
                // exception goes to the caller of Start.
                keyboard_hook = null;
                throw ex;
            }
        }

        /// <summary>
        /// Starts the mouse keyboard hook.
        /// </summary>
        /// <exception cref="System.Exception">
        /// Unable to add Mouse hook
        /// </exception>
        protected void StartMouseKeyboardHook()
        {
            try
            {
                mouse_hook = new WindowHook(Win32HookAPI.WH_MOUSE_LL, new Win32HookAPI.HookProc(MouseHookProc));
            }
            catch (Exception ex)
            {
                // The field is cleared so StopMouseHook finds nothing to remove, then the
                // exception goes to the caller of Start.
                mouse_hook = null;
                throw ex;
            }
        }

        /// <summary>
        /// Starts the hooks.
        /// </summary>
        public void Start()
        {
            Logger.Trace("Start hook {0}", this.GetHashCode());
            // Keys still held when the previous session stopped would otherwise keep their downs
            // suppressed.
            RepeatList.Clear();
            // -1 means no event yet, so the first reported event gets interval 0.
            this.lastEventTime = -1;
            // Set before installing so the first callbacks are processed rather than passed
            // straight through.
            IsHookRunning = true;
            StartKeyboardHook();

            // Without click or wheel recording no mouse hook is installed and mouse_hook stays
            // null.
            if (IsRecordMouseClick || IsRecordMouseWheel)
            {
                // If this throws, the keyboard hook is already installed and IsHookRunning is
                // true; Stop removes it.
                StartMouseKeyboardHook();
            }
        }

        /// <summary>
        /// Stops the keyboard hook.
        /// </summary>
        internal void StopKeyboardHook()
        {
            // Calling this again, or before Start, does nothing.
            if (keyboard_hook != null)
            {
                keyboard_hook.Dispose();
                keyboard_hook = null;
            }
        }

        /// <summary>
        /// Stops the mouse hook.
        /// </summary>
        internal void StopMouseHook()
        {
            if (mouse_hook != null)
            {
                mouse_hook.Dispose();
                mouse_hook = null;
            }
        }

        /// <summary>
        /// In the low-level keyboard flags, bit 0x10 marks injected input and bit 0x02 marks input
        /// injected from a lower integrity level. This keeps synthesized keys, such as those sent
        /// with SendInput, out of the recording. Scancode 0 is dropped as well.
        /// </summary>
        internal bool IgnoreKey(int vkcode, int scancode, int flags)
        {
            int LOWER_IL_INJECTED = flags & 0x02;
            int INJECTED = flags & 0x10;
            if (LOWER_IL_INJECTED > 0 || INJECTED > 0)
            {
                Logger.Trace("Leave IngoreKey()");
                return true;
            }
            if (scancode == 0)
            {
                Logger.Trace("Leave IngoreKey()");
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true only for the first down of a key not already held, so repeats while the key
        /// is held return false. The third argument carries the hook flags.
        /// </summary>
        internal bool FilterKeyDown(int vkcode, int scancode, int extend)
        {
            Logger.Trace("FKD: {0}, {1}, {2}", vkcode, scancode, extend);
            if (IgnoreKey(vkcode, scancode, extend))
            {
                return false;
            }

            if (RepeatList.Exists((int sc) => { return sc == scancode; }))
            {
                return false;
            }
            RepeatList.Add(scancode);
            return true;
        }
        /// <summary>
        /// Returns true only when a matching down was reported, and forgets that key. The up of a
        /// key pressed before Start returns false.
        /// </summary>
        internal bool FilterKeyUp(int vkcode, int scancode, int extend)
        {
            Logger.Trace("FKU: {0}, {1}, {2}", vkcode, scancode, extend);
            if (IgnoreKey(vkcode, scancode, extend))
            {
                return false;
            }
            if (RepeatList.Exists((int sc) => { return sc == scancode; }))
            {
                RepeatList.Remove(scancode);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stops the hook.
        /// </summary>
        public void Stop()
        {
            // Removes the mouse hook, then the keyboard hook. IsHookRunning and the held-key list
            // are left as they are until the next Start.
            StopMouseHook();
            StopKeyboardHook();
        }

        /// <summary>
        /// Terminate all hooks
        /// </summary>
        public void Dispose()
        {
            // Only removes the hooks, the same as Stop.
            Stop();
        }
        #endregion Methods

        #region Events
        /// <summary>
        /// Keyboards the hook procedure.
        /// </summary>
        /// <param name="nCode">The n code.</param>
        /// <param name="wParam">The w param.</param>
        /// <param name="lParam">The l param.</param>
        /// <returns></returns>
        int KeyboardHookProc(int nCode, int wParam, IntPtr lParam)
        {
            // While paused the event goes on unchanged and lastEventTime is not touched. The first
            // interval after resuming therefore includes the paused span: last event at 5000, key
            // at 9000 gives 4000.
            if (!IsHookRunning)
            {
                return Win32HookAPI.CallNextHookEx(keyboard_hook.Hook, nCode, wParam, lParam);
            }

            // If message should be processed
            if (nCode >= 0)
            {
                // lParam points to a valid keyboard hook struct only when nCode is not negative.
                var keyboardHookStruct = (Win32HookAPI.KeyboardHookStruct)Marshal.PtrToStructure(lParam, typeof(Win32HookAPI.KeyboardHookStruct));
                if (wParam == Win32HookAPI.WM_KEYDOWN || wParam == Win32HookAPI.WM_SYSKEYDOWN) // Key down
                {
                    if (FilterKeyDown(keyboardHookStruct.vkCode, keyboardHookStruct.scanCode, keyboardHookStruct.flags))
                    {
                        int interval = -1;
                        // Example: previous event at 1000 and this one at 1250 gives 250. With
                        // lastEventTime still -1 the interval is 0, and a negative difference,
                        // such as after the tick count wraps, is clamped to 0.
                        if (lastEventTime > 0)
                        {
                            interval = keyboardHookStruct.time - lastEventTime;
                        }
                        if (interval < 0)
                        {
                            interval = 0;
                        }

                        HookAware?.KeyDown(new HookKeyEventArgs
                        {
                            Interval = interval,
                            VkCode = keyboardHookStruct.vkCode,
                            ScanCode = keyboardHookStruct.scanCode,
                            Flags = keyboardHookStruct.flags,
                            Time = keyboardHookStruct.time,
                            ExtraInfo = keyboardHookStruct.dwExtraInfo
                        });
                        // Updated only for reported events, so dropped injected or repeated keys
                        // do not shorten the next interval.
                        lastEventTime = keyboardHookStruct.time;
                    }
                }
                if (wParam == Win32HookAPI.WM_KEYUP || wParam == Win32HookAPI.WM_SYSKEYUP) // Key up
                {
                    if (FilterKeyUp(keyboardHookStruct.vkCode, keyboardHookStruct.scanCode, keyboardHookStruct.flags))
                    {
                        // Same interval rule as key down.
                        int interval = -1;
                        if (lastEventTime > 0)
                        {
                            interval = keyboardHookStruct.time - lastEventTime;
                        }
                        if (interval < 0)
                        {
                            interval = 0;
                        }
                        HookAware?.KeyUp(new HookKeyEventArgs
                        {
                            Interval = interval,
                            VkCode = keyboardHookStruct.vkCode,
                            ScanCode = keyboardHookStruct.scanCode,
                            Flags = keyboardHookStruct.flags,
                            Time = keyboardHookStruct.time,
                            ExtraInfo = keyboardHookStruct.dwExtraInfo
                        });
                        lastEventTime = keyboardHookStruct.time;
                    }
                }
            }
            // Every event is passed on, reported or not, so recording never withholds input from
            // other hooks or applications.
            return Win32HookAPI.CallNextHookEx(keyboard_hook.Hook, nCode, wParam, lParam);
        }

        /// <summary>
        /// Mice the hook procedure.
        /// </summary>
        /// <param name="nCode">The n code.</param>
        /// <param name="wParam">The w param.</param>
        /// <param name="lParam">The l param.</param>
        /// <returns></returns>
        int MouseHookProc(int nCode, int wParam, IntPtr lParam)
        {
            if (!IsHookRunning)
            {
                return Win32HookAPI.CallNextHookEx(mouse_hook.Hook, nCode, wParam, lParam);
            }

            // This starts false and Start does not set it, so mouse events pass through unreported
            // until RunMouseHook is called.
            if (!IsMouseHookRunning)
            {
                return Win32HookAPI.CallNextHookEx(mouse_hook.Hook, nCode, wParam, lParam);
            }

            if (nCode >= 0)
            {
                var mouseHookStruct = (Win32HookAPI.MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(Win32HookAPI.MSLLHOOKSTRUCT));

                // Only button and vertical wheel messages are reported. WM_MOUSEMOVE,
                // WM_HORIZONTALDOWN and all others pass through.
                switch (wParam)
                {
                    case Win32HookAPI.WM_LBUTTONDOWN:
                    case Win32HookAPI.WM_RBUTTONDOWN:
                    case Win32HookAPI.WM_MBUTTONDOWN:
                    case Win32HookAPI.WM_LBUTTONUP:
                    case Win32HookAPI.WM_RBUTTONUP:
                    case Win32HookAPI.WM_MBUTTONUP:
                    case Win32HookAPI.WM_XBUTTONDOWN:
                    case Win32HookAPI.WM_XBUTTONUP:
                        if (!IsRecordMouseClick) break;

                        // Button downs and ups are all reported; there is no held-button filter
                        // like the one for keys.
                        ProcessMouseButtonEvent(wParam, lParam, mouseHookStruct);
                        break;
                    case Win32HookAPI.WM_MOUSEWHEEL:
                        if (!IsRecordMouseWheel) break;
                        ProcessMouseWheelEvent(wParam, lParam, mouseHookStruct);
                        break;
                }
            }

            return Win32HookAPI.CallNextHookEx(mouse_hook.Hook, nCode, wParam, lParam);
        }
        #endregion Events

        /// <summary>
        /// Processes the mouse wheel event.
        /// </summary>
        /// <param name="wParam">The w param.</param>
        /// <param name="lParam">The l param.</param>
        /// <param name="mouseHookStruct">The mouse hook struct.</param>
        private void ProcessMouseWheelEvent(int wParam, IntPtr lParam, Win32HookAPI.MSLLHOOKSTRUCT mouseHookStruct)
        {
            int interval = -1;
            // Unlike keys, lastEventTime is updated before the receiver is called. The same 0 rule
            // applies to the first event and to negative differences.
            if (lastEventTime > 0)
            {
                interval = mouseHookStruct.time - lastEventTime;
                lastEventTime = mouseHookStruct.time;
            }
            else
            {
                lastEventTime = mouseHookStruct.time;
            }
            // The high word of mouseData is read as a signed 16-bit value. Example: 0x00780000
            // gives 120 and is reported as up, while 0xFF880000 gives -120 and is reported as
            // down. A delta of 0 also counts as down.
            var wheelDelta = (short)((mouseHookStruct.mouseData >> 16) & 0xffff);
            if (interval < 0)
            {
                interval = 0;
            }

            if (wheelDelta > 0)
            {
                HookAware?.MouseRollerUp(new HookMouseEventArgs
                {
                    Interval = interval,
                    MouseData = mouseHookStruct.mouseData,
                    Flags = mouseHookStruct.flags,
                    Time = mouseHookStruct.time,
                    ExtraInfo = mouseHookStruct.dwExtraInfo,
                });
            }
            else
            {
                HookAware?.MouseRollerDown(new HookMouseEventArgs
                {
                    Interval = interval,
                    MouseData = mouseHookStruct.mouseData,
                    Flags = mouseHookStruct.flags,
                    Time = mouseHookStruct.time,
                    ExtraInfo = mouseHookStruct.dwExtraInfo,
                });
            }
        }

        /// <summary>
        /// Processes the mouse button event.
        /// </summary>
        /// <param name="wParam">The w param.</param>
        /// <param name="lParam">The l param.</param>
        /// <param name="mouseHookStruct">The mouse hook struct.</param>
        private void ProcessMouseButtonEvent(int wParam, IntPtr lParam, Win32HookAPI.MSLLHOOKSTRUCT mouseHookStruct)
        {
            // Message carries wParam so the receiver can tell the buttons apart. For X buttons,
            // which one was used is in the high word of mouseData.
            switch (wParam)
            {
                case Win32HookAPI.WM_LBUTTONUP:
                case Win32HookAPI.WM_RBUTTONUP:
                case Win32HookAPI.WM_MBUTTONUP:
                case Win32HookAPI.WM_XBUTTONUP:
                    // Interval is 0 for the first event and for a negative difference.
                    int interval = -1;
                    if (lastEventTime > 0)
                    {
                        interval = mouseHookStruct.time - lastEventTime;
                        lastEventTime = mouseHookStruct.time;
                    }
                    else
                    {
                        lastEventTime = mouseHookStruct.time;
                    }
                    if (interval < 0)
                    {
                        interval = 0;
                    }
                    HookAware?.MouseButtonUp(new HookMouseEventArgs
                    {
                        Interval = interval,
                        MouseData = mouseHookStruct.mouseData,
                        Flags = mouseHookStruct.flags,
                        Time = mouseHookStruct.time,
                        ExtraInfo = mouseHookStruct.dwExtraInfo,
                        Message = wParam,
                    });
                    break;
                case Win32HookAPI.WM_LBUTTONDOWN:
                case Win32HookAPI.WM_RBUTTONDOWN:
                case Win32HookAPI.WM_MBUTTONDOWN:
                case Win32HookAPI.WM_XBUTTONDOWN:
                    int interval2 = -1;
                    if (lastEventTime > 0)
                    {
                        interval2 = mouseHookStruct.time - lastEventTime;
                        lastEventTime = mouseHookStruct.time;
                    }
                    else
                    {
                        lastEventTime = mouseHookStruct.time;
                    }
                    if (interval2 < 0)
                    {
                        interval2 = 0;
                    }
                    HookAware?.MouseButtonDown(new HookMouseEventArgs
                    {
                        Interval = interval2,
                        MouseData = mouseHookStruct.mouseData,
                        Flags = mouseHookStruct.flags,
                        Time = mouseHookStruct.time,
                        ExtraInfo = mouseHookStruct.dwExtraInfo,
                        Message = wParam,
                    });
                    break;
            }
        }


    }

    /// <summary>
    /// Win32 Hook AP
    /// </summary>
    public class Win32HookAPI
    {
        /// <summary>
        /// Win32 constants compared against hook ids and message codes from user32; the numbers
        /// must stay exact.
        /// </summary>
        public const int WH_KEYBOARD_LL = 13;
        public const int WH_MOUSE_LL = 14;
        public const int WM_MOUSEMOVE = 0x0200;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_RBUTTONDOWN = 0x0204;
        public const int WM_MBUTTONDOWN = 0x0207;
        public const int WM_LBUTTONUP = 0x0202;
        public const int WM_RBUTTONUP = 0x0205;
        public const int WM_MBUTTONUP = 0x0208;
        public const int WM_XBUTTONDOWN = 0x020B;
        public const int WM_XBUTTONUP = 0x020C;
        public const int WM_MOUSEWHEEL = 0x020A;
        public const int WM_HORIZONTALDOWN = 0x020E;
        public const int WM_KEYDOWN = 0x0100;
        public const int WM_KEYUP = 0x0101;
        public const int WM_SYSKEYDOWN = 0x0104;
        public const int WM_SYSKEYUP = 0x0105;

        [DllImport("user32.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool UnhookWindowsHookEx(int idHook);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int CallNextHookEx(int idHook, int nCode, int wParam, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr GetModuleHandle(string name);

        [DllImport("user32", CharSet = CharSet.Unicode)]
        internal static extern int GetKeyboardState(byte[] pbKeyState);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern short GetKeyState(int vKey);

        #region API Definition
        /// <summary>
        /// Struct whose contents are identical to those of the hardware message's wParam and LParam sent via WH_KEYBOARD_LL
        /// This is the code which is responsible for the lpfn(HookProc) in the Win32 API
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class KeyboardHookStruct
        {
            /// <summary>
            /// Specifies a virtual-key code
            /// </summary>
            public int vkCode;

            /// <summary>
            /// Specifies a hardware scan code for the key
            /// </summary>
            public int scanCode;

            /// <summary>
            /// Specifies the extended-key flag.
            /// </summary>
            public int flags;

            /// <summary>
            /// Specifies the time stamp for this message
            /// </summary>
            public int time;

            /// <summary>
            /// Specifies extra information associated with the message
            /// </summary>
            public int dwExtraInfo;
        }

        /// <summary>
        /// Struct whose contents are identical to those of the MSLLHookStruct struct which contains information about a low-level mouse input event.
        /// 
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms644970(v=vs.85).aspx
        /// </summary>
        public struct MSLLHOOKSTRUCT
        {
            /// <summary>
            /// Cursor position
            /// </summary>
            public Point pt;
            /// <summary>
            /// 	If the message is WM_MOUSEWHEEL, the high-order word of this member is the wheel delta. The low-order word is reserved.
            /// </summary>
            public int mouseData;
            /// <summary>
            /// Event-injected flag
            /// </summary>
            public int flags;
            /// <summary>
            /// The time stamp for this message
            /// </summary>
            public int time;
            /// <summary>
            /// 	Additional information associated with the message
            /// </summary>
            public int dwExtraInfo;
        }

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/dd162805(v=vs.85).aspx
        /// </summary>
        public struct Point
        {
            /// <summary>
            /// LONG x
            /// The x-coordinate of the cursor, in screen coordinates.
            /// </summary>
            public int x;
            /// <summary>
            /// y
            /// The y-coordinate of the cursor, in screen coordinates.
            /// </summary>
            public int y;
        }

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms644990(v=vs.85).aspx
        /// </summary>
        /// <param name="nCode"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        internal delegate int HookProc(int nCode, int wParam, IntPtr lParam);
        #endregion
    }
}
