/*
 * Builds the WPF context menus that assign macros to device buttons, and runs the dialog chain
 * that records, edits, renames and deletes macros stored in a LiteDB collection. Menu items lead
 * into CreateOrEdit, DoRename and the delete command. These change MacroModel records and then
 * send a MenuChangeObservable message on the device's MessageBus. MacroCount is recounted whenever
 * the library submenu is built and is changed by create and delete; it decides whether Record is
 * enabled through CanRecordNewToLibraryMacro. A macro is assigned to a device button by executing
 * the caller's command with the button and the chosen MacroAction.
 */
using LiteDB;
using Legion.Pelvevo;
using Galbetor.Database;
using Galbetor.Database.Macro;
using Galbetor.Database.Macro.Interface;
using Galbetor.Module.Common.KeyboardMouse;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.Macro.Actions;
using Galbetor.UI.Menu;
using NLog;
using ReactiveUI;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Brushes = System.Drawing.Brushes;

namespace Galbetor.UI.Macro
{
    public class MacroManager : ReactiveObject, IActionManager
    {
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Library store that the queries, Create and Restory work on; models read from it are
        /// bound to it with BaseModel.EnableOpeartion before they are offered for rename, edit or
        /// delete.
        /// </summary>
        protected ILiteCollection<MacroModel> CurrentMacroCollection;
        /// <summary>
        /// Shared by every library submenu built in CreateDatabaseMacroEditMenu; each menu item
        /// passes its own MacroAction as the parameter.
        /// </summary>
        protected ReactiveCommand<MacroAction, System.Reactive.Unit> RenameMacroCommand;
        protected ReactiveCommand<MacroAction, System.Reactive.Unit> DeleteMacroCommand;
        /// <summary>
        /// Derived from MacroCount in the constructor and used as the canExecute of the library
        /// Record item.
        /// </summary>
        protected IObservable<bool> CanRecordNewToLibraryMacro;

        public IDeviceProfileModelKeyboardMouseClient CurrentDeviceClient { get; }

        private int _MacroCount;

        /// <summary>
        /// Raises change notifications, so CanRecordNewToLibraryMacro is evaluated again whenever
        /// the count changes.
        /// </summary>
        protected int MacroCount
        {
            get => _MacroCount; set => this.RaiseAndSetIfChanged(ref _MacroCount, value);
        }

        private System.Collections.IEnumerable _MacroCollection;

        /// <summary>
        /// GetMacroInLibraryChangedObservable watches this property, so assigning a different
        /// reference produces a notification.
        /// </summary>
        protected System.Collections.IEnumerable MacroCollection
        {
            get => _MacroCollection; set => this.RaiseAndSetIfChanged(ref _MacroCollection, value);
        }

        /// <summary>
        /// These control whether the record-mouse-click and record-mouse-wheel options are visible
        /// in the new-macro dialog.
        /// </summary>
        protected bool EnableMouseClick;
        protected bool EnableMouseWheel;

        /// <summary>
        /// Create the context MenuItem for the add-to-Library button.
        /// It should contains action `Record` and all actions in Macro Library.
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public MenuItem GenerateMacroLibraryContextMenuItems(IDeviceButtonAction action, ReactiveCommand<(IDeviceButtonAction deviceButtonAction, IBareButtonAction bareAction), System.Reactive.Unit> command)
        {
            // Record starts the create flow with no command, so the recorded macro is saved to the
            // library but not assigned to the button; the item is disabled while
            // CanRecordNewToLibraryMacro yields false.
            var recorderAction = ReactiveCommand.Create(() => { CreateOrEdit(null, action); }, CanRecordNewToLibraryMacro);
            var subMenuItem = MenuUtility.Create(Internationalization.FindString("Legion.Macro.SelectMacro"));
            // Reset here and counted up in the loop below, so after each build MacroCount equals
            // the number of library records.
            MacroCount = 0;
            ObservableCollection<Control> items = new()
            {
                MenuUtility.Create(Internationalization.FindString("Legion.RecordMacro"), System.Reactive.Unit.Default,recorderAction)
            };

            // A separator is added only when at least one library macro follows the Record item.
            if (CurrentMacroCollection.Count() > 0)
            {
                items.Add(new Separator());
            }
            foreach (MacroModel macroModelSequence in CurrentMacroCollection.FindAll())
            {
                var action_inside = new MacroAction(this, null, macroModelSequence);
                // Binds the model to the collection before its submenu offers rename, edit and
                // delete, which call operations on MacroData.
                BaseModel.EnableOpeartion(CurrentMacroCollection, macroModelSequence);
                items.Add(CreateDatabaseMacroEditMenu(action, action_inside, command));
                MacroCount++;
            }

            subMenuItem.ItemsSource = items;
            return subMenuItem;
        }

        /// <summary>
        /// Create the context MenuItems for the device button.
        /// It should has an action list which contains two types:
        ///     hotkey - hard coded in device profile.
        ///     macro - a macro which has been recorded by user at MacroLibrary.
        /// </summary>
        /// <param name="command_origin"></param>
        /// <returns></returns>
        public ObservableCollection<Control> GenerateContextMenuItems(IDeviceButtonAction action, ReactiveCommand<(IDeviceButtonAction deviceButtonAction, IBareButtonAction bareAction), System.Reactive.Unit> command_origin)
        {
            // Wraps the caller's command. When a library macro is chosen, the button receives a
            // MacroAction over a new MacroModel with the same name and sequence, and that model is
            // not bound to the collection. Any other selection only returns Unit.
            var command = ReactiveCommand.Create<(IDeviceButtonAction deviceButtonAction, IBareButtonAction bareAction), System.Reactive.Unit>((c) =>
            {
                if (c.bareAction is MacroAction macro)
                {
                    var macroData = new MacroModel()
                    {
                        Name = macro.Name,
                        MacroActionSequence = (c.bareAction as MacroAction)!.MacroData.MacroActionSequence
                    };
                    // ReactiveCommand.Execute returns a cold observable, so subscribing is what
                    // actually runs command_origin.
                    ObservableExtensions.Subscribe(command_origin.Execute((c.deviceButtonAction, new MacroAction(this, null, macroData))));
                }
                return System.Reactive.Unit.Default;
            });
            var contextMenuItems = new ObservableCollection<Control>();
            contextMenuItems.Add(GenerateMacroLibraryContextMenuItems(action, command));
            contextMenuItems.Add(new Separator());

            // A button that already holds a macro gets an edit item; any other button gets a
            // record item labelled with its default action name.
            var interal_button = action.CurrentAction as MacroAction;
            if (interal_button != null)
            {
                // Passing the wrapped command means the edited sequence is assigned to the button
                // again after a confirmed edit.
                var editAction = ReactiveCommand.Create<MacroAction>(a => { CreateOrEdit(a, action, command); });
                contextMenuItems.Add(MenuUtility.Create(Internationalization.FindString("Legion.Macro.EditDeviceMacro"), interal_button, editAction));
            }
            else
            {
                var recorderAction = ReactiveCommand.Create<IDeviceButtonAction>(deviceButtonActionInside => { CreateOrEdit(null, action, command); });
                contextMenuItems.Add(MenuUtility.Create(string.Format(Internationalization.FindString("Legion.Macro.RecordFor"), action.DefaultAction.Name), action, recorderAction));
            }

            return contextMenuItems;
        }

        /// <summary>
        /// Returns the macro Library `MenuItem` observable.
        /// </summary>
        /// <returns></returns>
        public IObservable<System.Collections.IEnumerable> GetMacroInLibraryChangedObservable()
        {
            // WhenAnyValue emits the current value on subscription, then again each time
            // MacroCollection changes.
            return this.WhenAnyValue(m => m.MacroCollection);
        }

        /// <summary>
        /// Create new macro at library by calling `Recorder View`.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="deviceButtonAction"></param>
        /// <param name="command"></param>
        protected void CreateOrEdit(MacroAction? action = null, IDeviceButtonAction deviceButtonAction = null, ReactiveCommand<(IDeviceButtonAction deviceButtonAction, IBareButtonAction bareAction), System.Reactive.Unit> command = null)
        {
            // The flow runs in order: the name dialog, then a loop of recording (or loading the
            // existing sequence) followed by editing. On confirm, the sequence is stored as a new
            // library macro or written back to the existing one, and it is assigned to
            // deviceButtonAction when a command is given. Cancelling the name dialog ends the flow
            // with no change.
            var newDialogView = new NewMacroDialogView(CurrentDeviceClient.Disposables) { Owner = Application.Current.MainWindow };

            newDialogView.RecordMouseClick.Visibility = EnableMouseClick ? Visibility.Visible : Visibility.Collapsed;
            newDialogView.RecordMouseWheel.Visibility = EnableMouseWheel ? Visibility.Visible : Visibility.Collapsed;

            // The names already in the library feed the dialog's duplicate check.
            newDialogView.NameList = GetMacroNames();
            if (action != null)
            {
                newDialogView.TextMacroName.IsReadOnly = true;
                // A MacroData with no Delete operation is shown with the device-macro label
                // instead of its own name.
                if (action.MacroData.Delete == null)
                {
                    newDialogView.TextMacroName.Text = Internationalization.FindString("Legion.Macro.DeviceMacro");
                }
                else
                {
                    newDialogView.TextMacroName.Text = action.Name;
                }
                newDialogView.TitleTextBlock.Text = Internationalization.FindString("Legion.Macro.Edit");
                newDialogView.ConfirmTextBlock.Text = Internationalization.FindString("Legion.Common.Edit");
                // Removing the macro's own name lets an unchanged name pass the duplicate check.
                newDialogView.NameList.Remove(action.Name);
            }
            if ((bool)newDialogView.ShowDialog())
            {
                var needRerecord = false;
                // An edit skips recording on the first pass and reuses the stored sequence.
                var needShowNewMacro = action == null;
                do
                {
                    needRerecord = false;
                    bool? res = null;
                    var macroListBoxViewModel = new MacroListBoxViewModel(CurrentDeviceClient.Disposables, 0, null)
                    {
                        PreviewMode = true,
                        IsRecordMouse = newDialogView.RecordMouseClick.IsChecked == true,
                        IsRecordWheel = newDialogView.RecordMouseWheel.IsChecked == true,
                    };

                    if (needShowNewMacro)
                    {
                        var recorderDialogView = new RecordMacroDialogView(CurrentDeviceClient.Disposables, 0)
                        {
                            Owner = Application.Current.MainWindow,
                            MacroListView = { ViewModel = macroListBoxViewModel }
                        };
                        // Recording and the mouse hook start before the modal dialog blocks, and
                        // recording is stopped once the dialog closes, whatever its result.
                        macroListBoxViewModel.StartRecord(null);
                        macroListBoxViewModel.RunMouseHook();
                        res = recorderDialogView.ShowDialog();
                        recorderDialogView.MacroListView.ViewModel.StopRecord();
                    }
                    else
                    {
                        res = true;
                        // Set so that a later record-again pass opens the recorder instead of
                        // reloading the old sequence.
                        needShowNewMacro = true;
                        MessageBus.Current.SendMessage((Internationalization.FindString("Legion.Macro.EditInformation"), 4000), "NotifyStatusAutomatically");
                        var viewModels = MacroConvertor.ConvertToUIMacroData(action.MacroData.MacroActionSequence, macroListBoxViewModel);
                        macroListBoxViewModel.MacroItems = new ObservableCollection<MacroItemBaseViewModel>(viewModels);
                    }
                    if (res == true)
                    {
                        var EditMacro = new EditMacroDialogView(CurrentDeviceClient.Disposables)
                        {
                            Owner = Application.Current.MainWindow
                        };

                        // Preview mode is turned off so the list can be edited in EditMacro.
                        macroListBoxViewModel.PreviewMode = false;
                        EditMacro.TextBlockMacroName.Text = newDialogView.TextMacroName.Text;
                        EditMacro.MacroListView.ViewModel = macroListBoxViewModel;
                        // Sets the first state of the item-limit tip: 118 items hide it and 119 or
                        // more show it.
                        if (macroListBoxViewModel.MacroItems.Count >= 119)
                        {
                            EditMacro.ShowMaxMacroTip();
                        }
                        else
                        {
                            EditMacro.HideMaxMacroTip();
                        }

                        // Keeps the tip in step with the item count while the edit dialog is open;
                        // the subscription is disposed as soon as ShowDialog returns.
                        var events = EditMacro.MacroListView.ViewModel.WhenAnyValue(x => x.MacroItems.Count)
                            .ObserveOn(RxApp.MainThreadScheduler)
                            .Subscribe((c) =>
                            {
                                if (c >= 119)
                                {
                                    EditMacro.ShowMaxMacroTip();
                                }
                                else
                                {
                                    EditMacro.HideMaxMacroTip();
                                }
                            });
                        res = EditMacro.ShowDialog();
                        events.Dispose();
                        if (res == true)
                        {
                            // Converts the edited UI items back into the stored action sequence.
                            var macroSequence = MacroConvertor.ConvertToDatebase(macroListBoxViewModel.MacroItems).ToList();

                            if (action == null)
                            {
                                // A new library record is created, and the MacroCount increment
                                // that follows keeps the count in step with it.
                                action = Create(newDialogView.TextMacroName.Text, macroSequence);
                                MacroCount++;
                            }
                            else
                            {
                                // For an existing macro the sequence is replaced in place and
                                // Updata persists it; when Updata is null, only the in-memory
                                // model changes here.
                                action.MacroData.MacroActionSequence = macroSequence;
                                action.MacroData.Updata?.Invoke();
                                NotifyMenuChangeObservable();
                            }

                            // The macro is assigned to the button only when a command was passed,
                            // and subscribing is what makes Execute run.
                            if(command != null)
                                ObservableExtensions.Subscribe(command.Execute((deviceButtonAction, action)));
                        }
                        else if (res == false)
                        {
                            // A false result starts another pass only when the user asked to
                            // record again; a null result ends the loop.
                            needRerecord = EditMacro.Again == true;
                        }
                    }
                } while (needRerecord);
            }
        }

        protected void DoRename(IBareButtonAction action)
        {
            // Prompts for a new name with the current name left out of the duplicate set. The bare
            // action's Name is changed for any confirmed new name, but the stored model is updated
            // and the menu notified only when the action is a MacroAction.
            MacroRenameDialogView dialog = new MacroRenameDialogView(CurrentDeviceClient.Disposables) { Owner = Application.Current.MainWindow };
            dialog.NameList = GetMacroNames();
            var oldName = action.Name;
            dialog.NameList.Remove(oldName);
            dialog.TextMacroName.Text = oldName;
            dialog.MoveCaretEnd();
            dialog.ShowDialog();
            // A confirmed but unchanged name does nothing.
            if (dialog.DialogResult == true && oldName != dialog.TextMacroName.Text)
            {
                oldName = dialog.TextMacroName.Text;
                action.Name = oldName;
                if (action is MacroAction macroAction)
                {
                    macroAction.MacroData.Name = oldName;
                    macroAction.MacroData.Updata();
                    NotifyMenuChangeObservable();
                }
            }
        }

        public MacroManager(IDeviceProfileModelKeyboardMouseClient deviceClient, ILiteCollection<MacroModel> MacroCollection, bool enableMouseClick = true, bool enableMouseWheel = true)
        {
            // Stores the device client, the collection and the mouse options, then builds the
            // commands shared by every library submenu.
            CurrentDeviceClient = deviceClient;
            CurrentMacroCollection = MacroCollection;
            EnableMouseClick = enableMouseClick;
            EnableMouseWheel = enableMouseWheel;

            // Record stays enabled while MacroCount is below this bound.
            CanRecordNewToLibraryMacro = this.WhenAnyValue(m => m.MacroCount, b => b < 268435455);

            MacroCount = 0;
            // Delete asks for confirmation, removes the stored record through MacroData.Delete,
            // decrements MacroCount and notifies menu listeners.
            DeleteMacroCommand = ReactiveCommand.Create<MacroAction>(action =>
            {
                DeleteMacroView deleteMacroView = new DeleteMacroView(deviceClient.Disposables) { Owner = Application.Current.MainWindow };
                if (deleteMacroView.ShowDialog() == true)
                {
                    action.MacroData.Delete();
                    MacroCount--;
                    NotifyMenuChangeObservable();
                }
            });

            RenameMacroCommand = ReactiveCommand.Create<MacroAction>(action =>
            {
                DoRename(action);
            });
        }

        private ISet<string> GetMacroNames()
        {
            // A set, so duplicate stored names collapse into one entry; a new set is built on each
            // call, so callers can remove names from it.
            var nameList = new HashSet<string>();
            foreach (MacroModel macroModel in CurrentMacroCollection.FindAll())
            {
                nameList.Add(macroModel.Name);
            }

            return nameList;
        }

        protected MenuItem CreateDatabaseMacroEditMenu(IDeviceButtonAction deviceButtonAction, MacroAction macroAction, ReactiveCommand<(IDeviceButtonAction deviceButtonAction, IBareButtonAction bareAction), System.Reactive.Unit> command)
        {
            // Edit passes no command, so editing from the library submenu updates the stored macro
            // without assigning it to the button.
            var editCommand = ReactiveCommand.Create<MacroAction>((m) =>
            {
                CreateOrEdit(m, deviceButtonAction);
            }, null);

            ObservableCollection<Control> items = new()
            {
                MenuUtility.Create(Internationalization.FindString("Legion.Rename"), macroAction, RenameMacroCommand),
                MenuUtility.Create(Internationalization.FindString("Legion.Edit"), macroAction, editCommand),
                MenuUtility.Create(Internationalization.FindString("Legion.Delete"), macroAction, DeleteMacroCommand)
            };

            return MenuUtility.CreateSubmenuFromAction(deviceButtonAction, macroAction, items, command);
        }

        protected void NotifyMenuChangeObservable()
        {
            // The MessageBus is resolved from Splat with the device path as the contract, so the
            // message goes to that device's bus.
            Locator.Current.GetService<MessageBus>(CurrentDeviceClient.Device.DevicePath)!.SendMessage(System.Reactive.Unit.Default, "MenuChangeObservable");
        }

        public MacroAction? Create(string name, object param)
        {
            // Only a List<IMacroAction> is accepted; any other param, including null, returns null
            // without touching the collection.
            if (param is List<IMacroAction> macroActionSequence)
            {
                var macroModel = new MacroModel()
                {
                    Name = name,
                    MacroActionSequence = macroActionSequence
                };
                // The model is bound before Upsert so that Upsert writes it into
                // CurrentMacroCollection.
                BaseModel.EnableOpeartion(CurrentMacroCollection, macroModel);
                macroModel.Upsert();
                NotifyMenuChangeObservable();
                return new MacroAction(this, null, macroModel);
            }

            return null;
        }

        public void Restory()
        {
            // The always-true predicate deletes every library record before menu listeners are
            // notified.
            CurrentMacroCollection.DeleteMany(_ => true);
            NotifyMenuChangeObservable();
        }

        internal string RefreshName(MacroAction m)
        {
            // Takes the first library record whose Equals accepts this macro's sequence; with no
            // match, it falls back to the localized device-macro label.
            var macroModel = CurrentMacroCollection.FindAll().Where(obj => obj.Equals(m.MacroData.MacroActionSequence)).FirstOrDefault();
            if (macroModel != null)
            {
                return macroModel.Name;
            }
            else
            {
                return Internationalization.FindString("Legion.Macro.DeviceMacro")!;
            }
        }
        internal MacroModel FindByMacroActionSequence(List<IMacroAction> actions)
        {
            // Always returns a new, unbound MacroModel over actions, named after the first
            // matching library record or else the device-macro label.
            var name = Internationalization.FindString("Legion.Macro.DeviceMacro")!;
            var macroModel = CurrentMacroCollection.FindAll().Where(obj => obj.Equals(actions)).FirstOrDefault();
            if (macroModel != null)
            {
                name = macroModel.Name;
            }
            macroModel = new MacroModel()
            {
                Name = name,
                MacroActionSequence = actions
            };
            return macroModel;
        }
    }
}
