using Galbetor.Scancode;

namespace Galbetor.UI.KeyAction.Keyboard
{
    /// <summary>
    /// A plain key. The tables pass the key's USB-HID usage; with mutation (the default) it is
    /// turned into its PS/2 set-1 scancode, which Scancode holds and the key name is read from.
    /// Without mutation the bytes are taken as set 1 already.
    /// </summary>
    public class KBAction : KBBaseAction
    {
        /// <summary>
        /// The PS/2 set-1 scancode of the key ({0xE0, code} for extended keys).
        /// </summary>
        public byte[] Scancode { get; }

        /// <summary>
        /// Creates a key action from a USB-HID usage (mutation true) or a PS/2 set-1 scancode.
        /// </summary>
        public KBAction(byte[] scancode, bool mutation = true) : base(scancode, null)
        {
            Scancode = mutation ? (Galbetor.Scancode.Table.Scancode.ConvertToPS2Set1(scancode) ?? scancode) : scancode;
        }

        /// <summary>
        /// The key's name from the keyboard layout, read on first use unless it was set.
        /// </summary>
        public override string Name
        {
            get => name ??= KeyNameUtil.GetKeyNameByScancodePS2Set1(Scancode);
            set => name = value;
        }
    }
}
