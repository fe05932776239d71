namespace Galbetor.UI.Macro.Hook
{
    /// <summary>
    /// A reported key event of the low-level keyboard hook. Interval is the milliseconds since
    /// the previous reported event.
    /// </summary>
    public class HookKeyEventArgs
    {
        public int Interval { get; set; }
        public int VkCode { get; set; }
        public int ScanCode { get; set; }
        public int Flags { get; set; }
        public int Time { get; set; }
        public int ExtraInfo { get; set; }
    }

    /// <summary>
    /// A reported button or wheel event of the low-level mouse hook. Message is the window
    /// message (WM_LBUTTONDOWN, …) for button events.
    /// </summary>
    public class HookMouseEventArgs
    {
        public int Interval { get; set; }
        public int MouseData { get; set; }
        public int Flags { get; set; }
        public int Time { get; set; }
        public int ExtraInfo { get; set; }
        public int Message { get; set; }
    }
}
