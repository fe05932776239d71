using System;

namespace Galbetor.UI.KeyAction.Interface
{
    /// <summary>
    /// Button action
    /// </summary>
    /// <remarks>
    /// Button action always normal if this interface didn't inherited.
    /// Should populuate to IDeviceProfileButtonAction contract with actions.
    /// </remarks>
    public interface IBareButtonAction: IEquatable<IBareButtonAction>
    {
        /// <summary>
        /// Settable. Equality comes from IEquatable, so it does not depend on reference identity.
        /// </summary>
        string Name { get; set; }
    }
}
