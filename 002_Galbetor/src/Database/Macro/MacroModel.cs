/*
 * Defines a stored macro as a name with an ordered list of recorded input actions, along with the
 * action kinds: interval actions, key presses and releases, mouse button presses and releases, and
 * wheel steps. Each action kind overrides Equals(IMacroAction) so that two recordings can be
 * compared, and MacroModel.Equals matches a whole action list, in order, against its own sequence.
 * Matching goes by concrete type plus payload, so a press never equals a release of the same key,
 * while intervals match loosely.
 */
using Galbetor.Database.Macro.Interface;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galbetor.Database.Macro
{
    public class MacroModel : BaseModel, IEquatable<IList<IMacroAction>>
    {
        public string Name { get; set; }
        public List<IMacroAction> MacroActionSequence { get; set; }

        public bool Equals(IList<IMacroAction> other)
        {
            // SequenceEqual needs the same count and pairwise equal elements in the same order; it
            // throws if either list is null.
            return MacroActionSequence.SequenceEqual(other);
        }
    }

    public class MacroIntervalAction : IMacroIntervalAction
    {
        public uint Interval { get; set; }

        public bool Equals(IMacroAction other)
        {
            if (other is IMacroIntervalAction action)
            {
                // The cast to long keeps the uint subtraction from wrapping; intervals within 10
                // of each other count as equal, e.g. 100 and 110 match but 100 and 111 do not.
                return Math.Abs((long)Interval - action.Interval) < 11;
            }
            return false;
        }
    }

    public abstract class MacroKeyboardAction : IMacroKeyboardAction
    {
        public byte[] Scancode { get; set; }

        public abstract bool Equals(IMacroAction other);
    }

    public class MacroPressKeyboardAction : MacroKeyboardAction
    {
        public override bool Equals(IMacroAction other)
        {
            if (other is MacroPressKeyboardAction action)
            {
                // The scancode bytes are compared in order, so a prefixed two-byte code never
                // matches its one-byte form.
                return action.Scancode.SequenceEqual(Scancode);
            }
            return false;
        }
    }

    public class MacroReleaseKeyboardAction : MacroKeyboardAction
    {
        public override bool Equals(IMacroAction other)
        {
            if (other is MacroReleaseKeyboardAction action)
            {
                return action.Scancode.SequenceEqual(Scancode);
            }
            return false;
        }
    }

    public abstract class MacroMouseButtonAction : IMacroAction
    {
        public System.Windows.Input.MouseButton Scancode { get; set; }

        public abstract bool Equals(IMacroAction other);
    }

    public class MacroPressMouseButtonAction : MacroMouseButtonAction
    {
        public override bool Equals(IMacroAction other)
        {
            if (other is MacroPressMouseButtonAction action)
            {
                return action.Scancode == Scancode;
            }
            return false;
        }
    }

    public class MacroReleaseMouseButtonAction : MacroMouseButtonAction
    {
        public override bool Equals(IMacroAction other)
        {
            if (other is MacroReleaseMouseButtonAction action)
            {
                return action.Scancode == Scancode;
            }
            return false;
        }
    }

    public abstract class MacroMouseWheelAction : IMacroAction
    {
        public abstract bool Equals(IMacroAction other);
    }

    public class MacroMouseWheelUpAction : MacroMouseButtonAction
    {
        public override bool Equals(IMacroAction other)
        {
            return other is MacroMouseWheelUpAction;
        }
    }

    public class MacroMouseWheelDownAction : MacroMouseButtonAction
    {
        public override bool Equals(IMacroAction other)
        {
            return other is MacroMouseWheelDownAction;
        }
    }
}
