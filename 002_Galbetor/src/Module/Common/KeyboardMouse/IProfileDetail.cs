using ReactiveUI;
using System;

namespace Galbetor.Module.Common.KeyboardMouse
{
    /// <summary>
    /// The page shown in the router when a profile is selected.
    /// </summary>
    public interface IProfileDetail : IRoutableViewModel, IDisposable
    {
    }
}
