using Galbetor.Database.Macro;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.Macro;

namespace Galbetor.UI.KeyAction
{
    /// <summary>
    /// A button action that plays a macro.
    /// </summary>
    public class MacroAction : IBareButtonAction
    {
        /// <summary>
        /// Wraps a macro of the manager's library or of the device.
        /// </summary>
        public MacroAction(MacroManager manager, byte[] raw, MacroModel data, object extra = null)
        {
            Manager = manager;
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
