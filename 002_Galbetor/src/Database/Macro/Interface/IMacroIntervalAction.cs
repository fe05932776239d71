/*
 * Declares a macro action that also carries an unsigned 32-bit interval.
 */
using System;

namespace Galbetor.Database.Macro.Interface
{
    interface IMacroIntervalAction : IMacroAction,IEquatable<IMacroAction>
    {
        UInt32 Interval { get; set; }
    }
}
