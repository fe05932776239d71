using Galbetor.UI.KeyAction.Interface;
using ReactiveUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Windows.Controls;

namespace Galbetor.UI.KeyAction
{
    /// <summary>
    /// Manages the macro library and builds the menu items for assigning macros to a button.
    /// </summary>
    public interface IActionManager
    {
        /// <summary>
        /// When macro data change,send IEnumerable to observer.
        /// </summary>
        ///
        /// <remarks>
        /// The contract: Observer must be in order.
        /// </remarks>
        ///
        /// <returns>IEnumerable</returns>
        IObservable<IEnumerable> GetMacroInLibraryChangedObservable();

        /// <summary>
        /// Each generated item runs the command with the pair of the target device action and the
        /// chosen bare action.
        /// </summary>
        ObservableCollection<Control> GenerateContextMenuItems(IDeviceButtonAction action, ReactiveCommand<(IDeviceButtonAction deviceButtonAction, IBareButtonAction bareAction), Unit> command);

        /// <summary>
        /// Restory library from database.
        /// </summary>
        ///
        /// <remarks>
        /// Restory action should:
        /// 1. Empty the observable list.
        /// 2. Remove all of listener commands.
        /// 3. Reset counter.
        /// </remarks>
        void Restory();
    }
}
