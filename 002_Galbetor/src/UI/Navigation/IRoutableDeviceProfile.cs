/*
 * Declares a device profile with an editable name and a read-only detail object.
 */
using Galbetor.Module.Common.KeyboardMouse;

namespace Galbetor.UI.Navigation
{
    /// <summary>
    /// Profil from device
    /// </summary>
    public interface IRoutableDeviceProfile
    {
        IProfileDetail Detail { get; }
        string ProfileName { get; set; }
    }
}
