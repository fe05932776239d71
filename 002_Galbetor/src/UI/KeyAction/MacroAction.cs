using Galbetor.Database.Macro;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.Macro;

namespace Galbetor.UI.KeyAction
{
    /// <summary>
    /// A button action that plays a macro. Raw is the matrix entry it was read from (null for a
    /// macro chosen in the menus).
    /// </summary>
    public class MacroAction : IBareButtonAction
    {
        /// <summary>
        /// Wraps a macro of the manager's library or of the device.
        /// </summary>
        public MacroAction(MacroManager manager, byte[] raw, MacroModel data, object extra = null)
        {
            Manager = manager;
            Raw = raw;
            MacroData = data;
            Name = data?.Name;
        }

        /// <summary>
        /// The manager that owns the macro library.
        /// </summary>
        public MacroManager Manager { get; }

        /// <summary>
        /// The macro.
        /// </summary>
        public MacroModel MacroData { get; }

        /// <summary>
        /// The device bytes the macro was read from.
        /// </summary>
        public byte[] Raw { get; }

        /// <summary>
        /// The macro's display name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Equal when the other is a macro with the same model or the same action sequence.
        /// </summary>
        public bool Equals(IBareButtonAction other)
        {
            if (!(other is MacroAction action))
            {
                return false;
            }
            if (ReferenceEquals(MacroData, action.MacroData))
            {
                return true;
            }
            return MacroData?.MacroActionSequence != null && action.MacroData?.MacroActionSequence != null
                && MacroData.Equals(action.MacroData.MacroActionSequence);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
