using Galbetor.UI.KeyAction.Interface;
using System.Linq;

namespace Galbetor.UI.KeyAction.Keyboard
{
    /// <summary>
    /// A key action given by its firmware code (media and special keys), or the base of a plain
    /// key. Two actions are equal when they are of the same type and hold the same bytes.
    /// </summary>
    public class KBBaseAction : IBareButtonAction
    {
        /// <summary>
        /// The bytes the action was built from.
        /// </summary>
        public byte[] Raw { get; }

        protected string name;

        /// <summary>
        /// Creates an action from its code bytes and display name.
        /// </summary>
        public KBBaseAction(byte[] raw, string name)
        {
            Raw = raw ?? new byte[0];
            this.name = name;
        }

        /// <summary>
        /// The display name. It can be replaced (e.g. "Fn").
        /// </summary>
        public virtual string Name
        {
            get => name;
            set => name = value;
        }

        /// <summary>
        /// Same type and the same bytes.
        /// </summary>
        public virtual bool Equals(IBareButtonAction other)
        {
            return other is KBBaseAction action && action.GetType() == GetType() && action.Raw.SequenceEqual(Raw);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
