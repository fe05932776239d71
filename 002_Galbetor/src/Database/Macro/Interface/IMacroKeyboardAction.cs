/*
 * Declares a macro action whose data is a scancode held as a byte array.
 */
using System;

namespace Galbetor.Database.Macro.Interface
{
    interface IMacroKeyboardAction : IMacroAction, IEquatable<IMacroAction>
    {
        byte[] Scancode { get; set; }
    }

 }
