using Galbetor.Service;
using ReactiveUI;
using Splat;
using System.Collections.ObjectModel;
using System.Reactive;

namespace Galbetor.UI.Navigation
{
    /// <summary>
    /// Device located in navigation bar.
    /// </summary>
    ///
    /// <remarks>
    /// Clicked on device navigation button
    /// 1.Update profiles in navigation bar
    /// 2.Detail view become device detail
    ///
    /// This event be listened
    /// 1.When device plugin
    /// 2.When profile deleted from device
    /// 3.When profile renamed on navigation bar
    ///
    /// </remarks>

    public interface IRoutableDeviceWithProfile : IReactiveObject, Splat.IEnableLogger
    {
        //当节点被点击到时的响应函数
        void RouteTo();

        /// <summary>
        /// The device this navigation entry stands for.
        /// </summary>
        PrimitiveDevice Device { get; }

        #region Profile

        // 记是profile信息
        ObservableCollection<IRoutableDeviceProfile> Profiles { get; }


        /// <summary>
        /// Each command takes the profile it acts on as its parameter.
        /// </summary>
        ReactiveCommand<IRoutableDeviceProfile, Unit> DeleteProfileCommand { get; }
        ReactiveCommand<IRoutableDeviceProfile, Unit> RenameProfileCommand { get; }
        ReactiveCommand<IRoutableDeviceProfile, Unit> SelectProfileCommand { get; }

        /// <summary>
        /// Load all profiles from device,and init view model.
        /// </summary>
        /// This method just call once for a device.
        void ProfileLoadded();

        /// <summary>
        /// The profile currently selected in the navigation bar.
        /// </summary>
        IRoutableDeviceProfile GetSelectedProfile();

        /// <summary>
        /// Changes the selected profile directly, without going through SelectProfileCommand.
        /// </summary>
        void SetCurrentProfile(IRoutableDeviceProfile p);
        #endregion
    }
}
