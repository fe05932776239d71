/*
 * Connects DeviceItemView to its DeviceItemViewModel. Once the view is activated with a view
 * model, it binds the name, icon, profile list and edit visibility one way. It binds the selected
 * profile both ways and wires the restore and new-profile buttons to their commands.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Controls;
using ReactiveUI;

namespace Galbetor.UI.Navigation
{
    /// <summary>
    ///  Interaction logic for DeviceItemView.xaml
    /// </summary>

    public partial class DeviceItemView : ReactiveUserControl<DeviceItemViewModel>
    {

        public DeviceItemView()
        {
            InitializeComponent();

            //以下Binding相关的初始化将在ViewModel被设置进来之后被触发

            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel, x => x.Name, x => x.TextBlock_Name.Text).DisposeWith(disposables);
                this.OneWayBind(ViewModel, x => x.Profiles, x => x.ProfilesNavi.ItemsSource).DisposeWith(disposables);
                // Because this binding is two-way, choosing an item in ProfilesNavi runs the
                // SelectedProfile setter, which writes that profile to the device and navigates to
                // it.
                this.Bind(ViewModel, x => x.SelectedProfile, x => x.ProfilesNavi.SelectedItem).DisposeWith(disposables);
                this.OneWayBind(ViewModel, x => x.DeviceIcon, x => x.DeviceIcon.Source).DisposeWith(disposables);

                this.OneWayBind(ViewModel, x => x.EditVisibility, x => x.ButtonNewProfile.Visibility).DisposeWith(disposables);
                this.BindCommand(ViewModel, x => x.CommandRestore, x => x.ButtonRestore).DisposeWith(disposables);
                this.BindCommand(ViewModel, x => x.CreateProfileCommand, x => x.ButtonNewProfile).DisposeWith(disposables);
            });
        }


    }

}
