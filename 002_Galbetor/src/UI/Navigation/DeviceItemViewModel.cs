/*
 * Represents one connected device in the navigation list, holding its profiles and the selected
 * profile, with commands that open modal dialogs to restore the device or to create, delete and
 * rename profiles. Each command shows its window owned by the main window. Only when the dialog
 * returns true does the command pass the change to the device client and mirror it in Profiles.
 * Selecting a profile writes it to the device, posts "OnSelectedDeviceByProfileClicked" on the
 * MessageBus and navigates to that profile's detail view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Media;
using Galbetor.Module.Interface;
using Galbetor.UI.Profile;
using NLog;
using ReactiveUI;
using Splat;

namespace Galbetor.UI.Navigation
{

    public class DeviceItemViewModel : ReactiveObject, IDisposable, IRoutableDeviceWithProfile
    {

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private string _Name;
        private Visibility _EditVisibility;
        private ObservableCollection<IRoutableDeviceProfile> _Profiles;
        private IRoutableDeviceProfile _SelectedProfile;
        protected CompositeDisposable Disposables;

        public ReactiveCommand<Unit, Unit> CommandRestore;
        public ReactiveCommand<Unit, Unit> CreateProfileCommand;

        private string _CreateProfileCommandTips;

        public string Name
        {
            get { return _Name; }
            set { this.RaiseAndSetIfChanged(ref _Name, value); }
        }

        public Visibility EditVisibility
        {
            get { return _EditVisibility; }
            set { this.RaiseAndSetIfChanged(ref _EditVisibility, value); }
        }

        public ObservableCollection<IRoutableDeviceProfile> Profiles
        {
            get { return _Profiles; }
            set { this.RaiseAndSetIfChanged(ref _Profiles, value); }
        }

        /// <summary>
        /// Does nothing when no profile is selected. Otherwise NavigateAndReset shows the detail
        /// view and clears the router's back stack. It then uses reflection to look for a public
        /// OnSelected method on the detail's runtime type and calls it with no arguments if one
        /// exists.
        /// </summary>
        public void RouteTo()
        {
            if (_SelectedProfile != null)
            {
                _SelectedProfile.Detail.HostScreen.Router.NavigateAndReset.Execute(_SelectedProfile.Detail);
                var method = _SelectedProfile.Detail.GetType().GetMethod("OnSelected");
                if (method != null)
                {
                    method.Invoke(_SelectedProfile.Detail, new object[] { });
                }
            }
        }

        public IRoutableDeviceProfile SelectedProfile
        {
            get { return _SelectedProfile; }
            // RaiseAndSetIfChanged skips only the field update, so the side effects run on every
            // assignment, even with the same value. A non-null profile is written to the device
            // and the message is sent. RouteTo runs for null too and returns without navigating.
            set
            {
                this.RaiseAndSetIfChanged(ref _SelectedProfile, value);
                if (_SelectedProfile != null)
                {
                    DisposeProfileView(_SelectedProfile);
                    CurrentDeviceClient.WriteCurrentProfileToDevice(_SelectedProfile);
                    MessageBus.Current.SendMessage(this, "OnSelectedDeviceByProfileClicked");
                }
                RouteTo();
            }
        }

        protected void DisposeProfileView(IRoutableDeviceProfile sp)
        {
            if (sp != null)
            {
                var d = _SelectedProfile.Detail as IDisposable;
            }
        }

        public IDeviceWithProfileClient CurrentDeviceClient { get; private set; }
        public ImageSource DeviceIcon { get; protected set; }

        public Service.PrimitiveDevice Device => CurrentDeviceClient.Device;

        public string CreateProfileCommandTips
        {
            get { return _CreateProfileCommandTips; }
            set { this.RaiseAndSetIfChanged(ref _CreateProfileCommandTips, value); }
        }

        public ReactiveCommand<IRoutableDeviceProfile, Unit> DeleteProfileCommand { get; protected set; }
        public ReactiveCommand<IRoutableDeviceProfile, Unit> RenameProfileCommand { get; protected set; }
        public ReactiveCommand<IRoutableDeviceProfile, Unit> SelectProfileCommand { get; protected set; }


        public DeviceItemViewModel(IDeviceWithProfileClient deviceClient, ImageSource deviceIcon)
        {
            DeviceIcon = deviceIcon;
            CurrentDeviceClient = deviceClient;

            Profiles = new ObservableCollection<IRoutableDeviceProfile>();

            // Re-evaluated each time Profiles raises a Count change, which enables or disables
            // CreateProfileCommand. With a limit of 3, counts 0 to 2 give true and 3 gives false.
            IObservable<bool> isMoreProfileCanBeCreated = this.WhenAnyValue(x => x.Profiles.Count, v => v < deviceClient.ProfileCountLimitation);
            if (Profiles.Count >= deviceClient.ProfileCountLimitation)
            {
                CreateProfileCommandTips = $"TODO: You have created {Profiles.Count} profile(s), and limitation is {deviceClient.ProfileCountLimitation}";
            }

            // Keeps the New Profile button hidden until ProfileLoadded shows it.
            EditVisibility = Visibility.Hidden;

            Disposables = new CompositeDisposable();

            Name = deviceClient.Device.ModelName;

            //如果单个profile就不能被删除（只有一个profile），按钮将会被禁用
            var canDelete = this.WhenAnyValue(x => x.Profiles.Count, (int c) => c > 1);

            CommandRestore = ReactiveCommand.Create(
            () =>
            {
                var restoreConfirmWindow = new RestoreConfirmWindow(deviceClient.Disposables);
                restoreConfirmWindow.Owner = Application.Current.MainWindow;
                restoreConfirmWindow.ShowDialog();
                if (restoreConfirmWindow.DialogResult == true)
                {
                    deviceClient.RestoreToFactory();
                    // Runs on the task pool so the two-second pause between the remove and load
                    // messages does not block the UI thread. The remove message goes first so
                    // listeners drop the device before it is loaded again.
                    RxApp.TaskpoolScheduler.Schedule(() =>
                    {
                        MessageBus.Current.SendMessage(deviceClient.Device, "RemoveDeviceManually");
                        System.Threading.Thread.Sleep(2000);
                        MessageBus.Current.SendMessage(deviceClient.Device, "LoadDeviceManually");
                    });
                }
            });

            CreateProfileCommand = ReactiveCommand.Create(
            () =>
            {
                // The window adds itself to the client's Disposables, and disposing them gives it
                // a false result if none was chosen.
                var newProfileWindow = new NewProfileWindow(deviceClient.Disposables);
                newProfileWindow.Owner = Application.Current.MainWindow;
                // Passes the existing names so the dialog can reject a duplicate before it closes.
                newProfileWindow.NameList = GetProfileNames();
                newProfileWindow.ShowDialog();
                if (newProfileWindow.DialogResult == true)
                {
                    IRoutableDeviceProfile rp = deviceClient.CreateProfile(newProfileWindow.TextProfileName.Text);
                    if (rp != null) Profiles.Add(rp);
                }
            }, isMoreProfileCanBeCreated);

            SelectProfileCommand = ReactiveCommand.Create<IRoutableDeviceProfile, Unit>(
            (IRoutableDeviceProfile p) =>
            {
                // The guard stops an unchanged selection from writing the profile to the device
                // again. The message below is sent either way.
                if (SelectedProfile != p) SelectedProfile = p;
                MessageBus.Current.SendMessage(this, "OnSelectedDeviceByProfileClicked");
                return Unit.Default;
            });

            DeleteProfileCommand = ReactiveCommand.Create<IRoutableDeviceProfile, Unit>(
            (IRoutableDeviceProfile p) =>
            {
                var deleteProfileConfirmWindow = new DeleteProfileConfirmWindow(deviceClient.Disposables);
                deleteProfileConfirmWindow.Owner = Application.Current.MainWindow;
                deleteProfileConfirmWindow.ShowDialog();
                if (deleteProfileConfirmWindow.DialogResult == true)
                {
                    // The client is updated first, then the local list, then the detail view is
                    // disposed if it is disposable. Because of canDelete, a lone remaining profile
                    // cannot be deleted.
                    deviceClient.DeleteProfile(p);
                    Profiles.Remove(p);
                    (p.Detail as IDisposable)?.Dispose();
                }
                return Unit.Default;
            }, canDelete);
            RenameProfileCommand = ReactiveCommand.Create<IRoutableDeviceProfile, Unit>(
            (IRoutableDeviceProfile p) =>
            {
                var changeProfileNameWindow = new ChangeProfileNameWindow(deviceClient.Disposables);
                changeProfileNameWindow.Owner = Application.Current.MainWindow;
                changeProfileNameWindow.NameList = GetProfileNames();
                // Removing the profile's own name lets the user keep it without it being reported
                // as a duplicate. GetProfileNames returns a new set, so this does not touch
                // Profiles.
                changeProfileNameWindow.NameList.Remove(p.ProfileName);
                changeProfileNameWindow.TextProfileName.Text = p.ProfileName;
                changeProfileNameWindow.MoveCaretEnd();
                changeProfileNameWindow.ShowDialog();
                // Nothing is sent when the dialog is cancelled or the name is unchanged. The local
                // name is set first, and the client then receives the new name.
                if (changeProfileNameWindow.DialogResult == true && p.ProfileName != changeProfileNameWindow.TextProfileName.Text)
                {
                    p.ProfileName = changeProfileNameWindow.TextProfileName.Text;
                    deviceClient.RenameProfile(p, p.ProfileName);
                }
                return Unit.Default;
            });
        }

        private ISet<string> GetProfileNames()
        {
            var list = new HashSet<string>();
            foreach (var item in Profiles)
            {
                list.Add(item.ProfileName);
            }
            return list;
        }

        /// <summary>
        /// Disposes this object's own disposables first and removes the MessageBus registrations
        /// keyed by the device path. It then disposes each disposable profile detail, and finally
        /// the device client if it is disposable.
        /// </summary>
        public void Dispose()
        {
            Disposables.Dispose();
            Locator.CurrentMutable.UnregisterAll<MessageBus>(CurrentDeviceClient.Device.DevicePath);

            foreach (var p in Profiles)
            {
                (p.Detail as IDisposable)?.Dispose();
            }
            (CurrentDeviceClient as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Sets the selection without the setter's side effects, so nothing is written to the
        /// device. It still raises the change notification, sends the selection message and
        /// navigates.
        /// </summary>
        public void SetCurrentProfile(IRoutableDeviceProfile p)
        {
            _SelectedProfile = p;
            this.RaisePropertyChanged(nameof(SelectedProfile));
            MessageBus.Current.SendMessage(this, "OnSelectedDeviceByProfileClicked");
            RouteTo();
        }

        public IRoutableDeviceProfile GetSelectedProfile()
        {
            return _SelectedProfile;
        }

        /// <summary>
        /// Switches to the main thread because EditVisibility drives a button's Visibility in the
        /// view.
        /// </summary>
        public void ProfileLoadded()
        {
            RxApp.MainThreadScheduler.Schedule(() =>
            {
                EditVisibility = Visibility.Visible;
            });
        }
    }

}
