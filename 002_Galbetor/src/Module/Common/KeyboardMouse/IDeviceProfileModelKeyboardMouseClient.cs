using Galbetor.Module.Interface;
using Galbetor.UI.KeyAction;
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Windows.Controls;

namespace Galbetor.Module.Common.KeyboardMouse
{
    /// <summary>
    /// A profile-capable device client that also exposes macro and key-action menu support.
    /// </summary>
    public interface IDeviceProfileModelKeyboardMouseClient : IDeviceWithProfileClient
    {
        /// <summary>
        /// Used to build the context menu entries for remapped actions.
        /// </summary>
        IActionManager CurrentMacroManager { get; }
        /// <summary>
        /// Emits a Unit with no data each time the key-action menu has to be rebuilt.
        /// </summary>
        IObservable<Unit> KeyActionContextMenuChangeObservable { get; }

        /// <summary>
        /// Generate Menu when mouse right click key action.
        /// </summary>
        /// <param name="action">Device action</param>
        ObservableCollection<Control> GenerateKeyActionContextMenu(IDeviceButtonAction action);
    }
}
