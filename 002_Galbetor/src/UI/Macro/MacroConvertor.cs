/*
 * Converts macro steps in both directions, keeping their order, between the list-box item view
 * models and the database action objects. Each item is matched by its runtime type. A key or mouse
 * item becomes a press or release action according to its status, and a roller item becomes a
 * wheel up or wheel down action. Items of any other type are dropped.
 */
using System.Collections.Generic;

namespace Galbetor.UI.Macro {
	using Galbetor.Database.Macro;


	using Galbetor.Database.Macro.Interface;

	using System = global::System;

	public static class MacroConvertor {


		/// <summary>
		/// Example: [key press s, interval 50, key release s] becomes [MacroPressKeyboardAction s,
		/// MacroIntervalAction 50, MacroReleaseKeyboardAction s]. The result is a new list, and an
		/// empty input gives an empty list.
		/// </summary>
		public static IList<IMacroAction> ConvertToDatebase(IEnumerable<Actions.MacroItemBaseViewModel> MacroViewModel) {
			List <IMacroAction> actions = new List<IMacroAction>();
			foreach(var item in MacroViewModel) {
				if(item is Actions.MacroKeyItemViewModel KeyAction) {
					// A status that is neither Press nor Release adds no action, so the output can
					// be shorter than the input.
					if (KeyAction.KeyStatus== Actions.MacroKeyItemViewModel.KeyStatusEnum.Status_Press) {
						actions.Add(new MacroPressKeyboardAction() {Scancode= KeyAction.Scancode});
					}else if (KeyAction.KeyStatus==Actions.MacroKeyItemViewModel.KeyStatusEnum.Status_Release) {
						actions.Add(new MacroReleaseKeyboardAction() { Scancode=KeyAction.Scancode });
					}
				} else if(item is Actions.MacroIntervalItemViewModel IntervalAction) {
					actions.Add(new MacroIntervalAction() {Interval=IntervalAction.Interval});
				} else if (item is Actions.MacroMouseItemViewModel MouseClickAction) {
					if(MouseClickAction.KeyStatus== Actions.MacroMouseItemViewModel.MouseStatusEnum.Status_Press) {
						actions.Add(new MacroPressMouseButtonAction() { Scancode=MouseClickAction.Scancode });
					}else if(MouseClickAction.KeyStatus== Actions.MacroMouseItemViewModel.MouseStatusEnum.Status_Release) {
						actions.Add(new MacroReleaseMouseButtonAction() { Scancode=MouseClickAction.Scancode });
					}
				} else if(item is Actions.MacroMouseRollerItemViewModel MouseRollerAction) {
					// Only IsUp decides the direction, so false always gives wheel down;
					// ConvertToUIMacroData maps these back to true and false.
					if (MouseRollerAction.IsUp) {
						actions.Add(new MacroMouseWheelUpAction());
					} else {
						actions.Add(new MacroMouseWheelDownAction());
					}
				}
			}
			return actions;
		}

		/// <summary>
		/// The reverse of ConvertToDatebase. The vm argument supplies the delete, insert, move-up
		/// and move-down commands, and these are copied onto each rebuilt key, mouse and roller
		/// item so its item buttons act on that list.
		/// </summary>
		public static IList<Actions.MacroItemBaseViewModel> ConvertToUIMacroData(IEnumerable<Galbetor.Database.Macro.Interface.IMacroAction> MacroViewModel,Actions.MacroListBoxViewModel vm) {
			List<Actions.MacroItemBaseViewModel> actions = new List<Actions.MacroItemBaseViewModel>();
			foreach (var item in MacroViewModel) {
				if (item is MacroPressKeyboardAction KeyAction) {
					actions.Add(new Actions.MacroKeyItemViewModel(Actions.MacroKeyItemViewModel.KeyStatusEnum.Status_Press,KeyAction.Scancode) {
						CommandDelete = vm.CommandDelete,
						CommandInsertMacro = vm.CommandInsertMacro,
						CommandMoveDown = vm.CommandMoveDown,
						CommandMoveUp = vm.CommandMoveUp
					});
				} else if (item is MacroReleaseKeyboardAction ReleaseKeyAction) {
					actions.Add(new Actions.MacroKeyItemViewModel(Actions.MacroKeyItemViewModel.KeyStatusEnum.Status_Release,ReleaseKeyAction.Scancode) {
						CommandDelete = vm.CommandDelete,
						CommandInsertMacro = vm.CommandInsertMacro,
						CommandMoveDown = vm.CommandMoveDown,
						CommandMoveUp = vm.CommandMoveUp
					});
				} else if (item is MacroIntervalAction IntervalAction) {
					// Interval items get only their interval here; none of vm's four commands is
					// assigned to them in this method.
					actions.Add(new Actions.MacroIntervalItemViewModel(IntervalAction.Interval));
				} else if (item is MacroPressMouseButtonAction MouseClickAction) {

					actions.Add(new Actions.MacroMouseItemViewModel(Actions.MacroMouseItemViewModel.MouseStatusEnum.Status_Press,MouseClickAction.Scancode) {
						CommandDelete = vm.CommandDelete,
						CommandInsertMacro = vm.CommandInsertMacro,
						CommandMoveDown = vm.CommandMoveDown,
						CommandMoveUp = vm.CommandMoveUp
					});

				} else if (item is MacroReleaseMouseButtonAction ReleaseMouseClickAction) {
					actions.Add(new Actions.MacroMouseItemViewModel(Actions.MacroMouseItemViewModel.MouseStatusEnum.Status_Release,ReleaseMouseClickAction.Scancode) {
						CommandDelete = vm.CommandDelete,
						CommandInsertMacro = vm.CommandInsertMacro,
						CommandMoveDown = vm.CommandMoveDown,
						CommandMoveUp = vm.CommandMoveUp
					});

				} else if (item is MacroMouseWheelUpAction) {
					actions.Add(new Actions.MacroMouseRollerItemViewModel(true) {
						CommandDelete = vm.CommandDelete,
						CommandInsertMacro = vm.CommandInsertMacro,
						CommandMoveDown = vm.CommandMoveDown,
						CommandMoveUp = vm.CommandMoveUp
					});
				} else if (item is MacroMouseWheelDownAction) {
					actions.Add(new Actions.MacroMouseRollerItemViewModel(false) {
						CommandDelete = vm.CommandDelete,
						CommandInsertMacro = vm.CommandInsertMacro,
						CommandMoveDown = vm.CommandMoveDown,
						CommandMoveUp = vm.CommandMoveUp
					});
				}
			}
			return actions;

		}
	}
}
