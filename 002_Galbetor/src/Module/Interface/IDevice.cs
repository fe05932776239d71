using Galbetor.Service;
using Galbetor.UI.Navigation;
using System.Reactive.Disposables;

namespace Galbetor.Module.Interface
{
    /// <summary>
    /// The minimum contract every device client meets: connection callback, factory reset and Rx
    /// cleanup.
    /// </summary>
    public interface IDeviceClient
    {
        /// <summary>
        /// Trigger when device open override.
        /// </summary>
        void OnDeviceConnected();

        /// <summary>
        /// A device in legion system.
        /// </summary>
        ///
        /// <remarks>
        /// All of device supported in Legion system.
        /// </remarks>
        PrimitiveDevice Device { get; }

        /// <summary>
        /// Restore device to factory for reset.
        /// </summary>
        void RestoreToFactory();

        /// <summary>
        /// Disposables for RX.
        /// </summary>
        CompositeDisposable Disposables { get; }


    }

    /// <summary>
    /// A device client that also keeps profiles. Creating, writing, renaming and deleting profiles
    /// go through this interface. ProfileCountLimitation caps how many profiles can be created.
    /// </summary>
    public interface IDeviceWithProfileClient : IDeviceClient
    {
        /// <summary>
        /// Write profile and update information on device.
        /// </summary>
        /// <param name="profile">Target profile</param>
        void WriteCurrentProfileToDevice(IRoutableDeviceProfile profile);

        /// <summary>
        /// Maximal profile that device can support.
        /// <br />
        /// How many profile you can create for current device.
        /// </summary>
        int ProfileCountLimitation { get; }

        //创建Profile
        IRoutableDeviceProfile CreateProfile(string name);

        //删除Profile
        void DeleteProfile(IRoutableDeviceProfile profile);

        // 重命名Profile
        void RenameProfile(IRoutableDeviceProfile profile, string name);

    }
}
