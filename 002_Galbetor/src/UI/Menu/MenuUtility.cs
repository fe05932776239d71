/*
 * Builds WPF menu items for context menus. Every header is a TextBlock styled with the application
 * resource NormalTextBlockOnDark. The command overloads wrap a parameterised ReactiveCommand in a
 * parameterless one that runs it with a fixed argument. The FromAction variants pass a (device
 * action, button action) tuple as that argument and use the button action's Name as the label.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Interface;
using ReactiveUI;

namespace Galbetor.UI.Menu {
	public static class MenuUtility {
		public static MenuItem Create( string text) {
			return new MenuItem() {
				Header =new TextBlock(){
						Text=text,Style=Application.Current.FindResource("NormalTextBlockOnDark") as Style
					},
				
				IsEnabled=true
			};
		}

		public static MenuItem Create<TParam,TResult>(string text,TParam dataContext,ReactiveCommand<TParam,TResult> command) {
			// Subscribe is needed for Execute to actually run the command. Passing
			// command.CanExecute keeps the menu item enabled only while the wrapped command can
			// run.
			var realCommand = ReactiveCommand.Create((() =>{ command.Execute(dataContext).Subscribe();}), command.CanExecute);
			return new MenuItem() {
				Header =new TextBlock(){
					Text=text,Style=Application.Current.FindResource("NormalTextBlockOnDark") as Style
				},
				Command= realCommand,
				DataContext = dataContext
			};
			
		}

		public static MenuItem CreateFromAction<TResult>(IDeviceButtonAction deviceButtonAction,IBareButtonAction buttonAction,ReactiveCommand<(IDeviceButtonAction DeviceButtonAction, IBareButtonAction Action),TResult> command) {
			// The tuple is both the command argument and the item's DataContext.
			return  Create(buttonAction.Name,(deviceButtonAction,buttonAction),command);
		}
		
		public static MenuItem CreateSubmenu(string text, IEnumerable ItemsSource) {
			return new MenuItem() {
				Header =new TextBlock(){
					Text=text,Style=Application.Current.FindResource("NormalTextBlockOnDark") as Style
				},
				
				ItemsSource = ItemsSource
				
			};
		}

		public static MenuItem CreateButtonSubmenu<TParam,TResult>(string text,ObservableCollection<Control> Submenu,TParam param,ReactiveCommand<TParam,TResult> command) {
			
			MenuItem submenu = new MenuItem() {ItemsSource = Submenu };
			// No canExecute observable is given here, so the header button stays enabled whatever
			// the wrapped command's state.
			var realCommand = ReactiveCommand.Create((() =>{ command.Execute(param).Subscribe();}));
			var button = new Button() {
				Content = new TextBlock() {
					Text=text,Style=Application.Current.FindResource("NormalTextBlockOnDark") as Style
				},
				Style=Application.Current.FindResource("MenuButtonStyle") as Style,
				Command=realCommand
			};
			// The header is a button, so clicking the label runs the command, while the submenu
			// entries come from the Submenu collection and update as it changes.
			submenu.Header = button;
			return submenu;

		}

		public static MenuItem CreateSubmenuFromAction<TResult>(IDeviceButtonAction deviceButtonAction,IBareButtonAction buttonAction,ObservableCollection<Control> Submenu,ReactiveCommand<(IDeviceButtonAction DeviceButtonAction, IBareButtonAction Action),TResult> command) {

			// Same tuple argument as CreateFromAction, but the action gets a clickable header with
			// a submenu.
			return CreateButtonSubmenu(buttonAction.Name, Submenu, (deviceButtonAction, buttonAction), command);
			
		}


	}
}
