using System;

namespace Galbetor.Database.Macro.Interface
{
    /// <summary>
    /// One step of a macro; steps compare through <see cref="IEquatable{IMacroAction}"/>.
    /// </summary>
    public interface IMacroAction : IEquatable<IMacroAction>
    {
    }
}
