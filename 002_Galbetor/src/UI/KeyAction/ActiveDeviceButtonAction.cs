namespace Galbetor.UI.KeyAction
{
    /// <summary>
    /// The per-device holder of the button being edited; the mouse clients register one under
    /// their DevicePath and remove it on dispose.
    /// </summary>
    public class ActiveDeviceButtonAction
    {
    }
}
