using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Windows.Controls;
using Galbetor.UI.Menu;
using Legion.Pelvevo;
using ReactiveUI;

namespace Galbetor.UI.Navigation
{
    /// <summary>
    /// A profile entry: its name, a click to select it, and a context menu to rename or delete it when the profile allows.
    /// </summary>
    public partial class DeviceProfileItemView : ReactiveUserControl<DeviceProfileItemViewModel>
    {
        public DeviceProfileItemView()
        {
            InitializeComponent();

            // A click selects the profile and, through SelectCommand, its device, also when the list already has it selected.
            MouseLeftButtonUp += (s, e) => ViewModel?.SelectCommand?.Execute(ViewModel).Subscribe();

            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel, vm => vm.ProfileName, v => v.TextProfileName.Text).DisposeWith(disposables);

                var menu = new ContextMenu();
                if (ViewModel?.RenameCommand != null)
                {
                    menu.Items.Add(MenuUtility.Create<IRoutableDeviceProfile, Unit>(Internationalization.FindString("Legion.Rename"), ViewModel, ViewModel.RenameCommand));
                }
                if (ViewModel?.DeleteCommand != null)
                {
                    menu.Items.Add(MenuUtility.Create<IRoutableDeviceProfile, Unit>(Internationalization.FindString("Legion.Delete"), ViewModel, ViewModel.DeleteCommand));
                }
                ContextMenu = menu.Items.Count > 0 ? menu : null;
            });
        }
    }
}
