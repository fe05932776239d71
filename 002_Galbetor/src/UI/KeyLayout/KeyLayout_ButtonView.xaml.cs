/*
 * Code-behind for a single key button on the keyboard layout. It mirrors the view model's
 * selection and key name onto the button while the view is active. A click either toggles
 * selection or builds and opens a context menu of key actions. Commands on the menu's header
 * buttons are wrapped so the menu closes before the original command runs. Mouse enter and leave
 * are forwarded to the view model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Galbetor.UI.KeyAction.Interface;
using NLog;
using ReactiveUI;
using Button = System.Windows.Controls.Button;

namespace Galbetor.UI.KeyLayout
{
    /// <summary>
    /// Disposable that closes the button's context menu. It is added to the activation disposables,
    /// so the menu does not stay open after the view is deactivated.
    /// </summary>
    internal class CloseMenu : IDisposable
    {
        protected Button button;

        public CloseMenu(Button b)
        {
            button = b;
        }

        /// <summary>
        /// Nothing happens when the button is null or has no context menu.
        /// </summary>
        public void Dispose()
        {
            if (button == null)
            {
                return;
            }
            if (button.ContextMenu is { } menu)
            {
                menu.IsOpen = false;
            }

        }
    }

    /// <summary>
    /// KeyLayoutButtonView.xaml 的交互逻辑
    /// </summary>
    public partial class KeyLayoutButtonView
    {
        public KeyLayoutButtonView()
        {
            InitializeComponent();

            this.WhenActivated(disposables =>
            {
                // Copies each new IsSelected value onto the IsChecked attached property, which the
                // button template can use for its checked look.
                this.WhenAnyValue(v => v.ViewModel.IsSelected)
                    .Subscribe(x =>
                    {
                        ButtonIsCheckedExtension.SetIsChecked(KeyButton, x);
                    })
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                                    vm => vm.KeyName,
                                    v => v.KeyButton.Content)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                                    vm => vm.KeyName,
                                    v => v.KeyButton.ToolTip)
                    .DisposeWith(disposables);

                // Disposed along with the bindings when the view deactivates, and that closes any
                // open menu.
                disposables.Add(new CloseMenu(KeyButton));
            });
        }

        /// <summary>
        /// Recursively process commands for all child options in the context menu of the key bank button.
        /// </summary>
        /// <param name="ItemsSource">ItemsSource of ContextMenu or MenuItem</param>
        private void ProcessButtonCommand(IEnumerable ItemsSource)
        {
            if (ItemsSource == null)
            {
                return;
            }

            // Only MenuItem entries are processed; any other item in the source is skipped.
            foreach (var v in ItemsSource)
            {
                if (v is MenuItem menu)
                {
                    if (menu.Header is Button button && button.Command != null)
                    {
                        ICommand cmd = button.Command;

                        // Each header button's command is replaced by a wrapper. The wrapper first
                        // closes KeyContextMenu, then runs the captured original command, but only
                        // when that command is a ReactiveCommand<Unit, Unit>.
                        var NewCommand = ReactiveCommand.Create(() =>
                                                                {
                                                                    KeyContextMenu.IsOpen = false;

                                                                    if (cmd is ReactiveCommand<Unit, Unit> rc)
                                                                    {
                                                                        rc.Execute().Subscribe();
                                                                    }
                                                                });

                        button.Command = NewCommand;
                    }
                    // Recurses into submenus so nested header buttons are wrapped too. A null
                    // ItemsSource ends the recursion through the guard at the top.
                    ProcessButtonCommand(menu.ItemsSource);
                }
            }
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// A click does nothing unless the button has a ContextMenu. Which path runs depends on the
        /// EnableToggle attached property.
        /// </summary>
        private void KeyButton_Click(object sender, RoutedEventArgs e)
        {
            if (KeyButton.ContextMenu != null)
            {
                if (!ButtonIsCheckedExtension.GetEnableToggle(KeyButton))
                {
                    // The menu is regenerated by the view model on every click. A null result
                    // leaves the menu closed and the click unhandled.
                    IEnumerable menu_source = ViewModel.DynamicGenerateKeyActionContextMenu();

                    if (menu_source != null)
                    {
                        KeyButton.ContextMenu.PlacementTarget = sender as UIElement;
                        KeyButton.ContextMenu.Placement = PlacementMode.Bottom;
                        KeyButton.ContextMenu.IsOpen = true;
                        // The items are assigned after the menu is opened, and the header commands
                        // are wrapped only after that assignment, so the wrapping applies to the
                        // new items.
                        KeyButton.ContextMenu.ItemsSource = menu_source;
                        ProcessButtonCommand(KeyButton.ContextMenu.ItemsSource);
                        // Marking the event handled stops the click from routing any further once
                        // the menu has been shown.
                        e.Handled = true;
                    }

                }
                else
                {
                    // In toggle mode the view model's selection is flipped, and the IsSelected
                    // subscription set up in the constructor then updates IsChecked.
                    bool current_v = ViewModel.IsSelected;
                    ViewModel.IsSelected = !current_v;
                }
            }
        }

        private void KeyButton_MouseEnter(object sender, MouseEventArgs e)
        {
            ViewModel.KeyButton_MouseEnter();
        }

        private void KeyButton_MouseLeave(object sender, MouseEventArgs e)
        {
            ViewModel.KeyButton_MouseLeave();
        }
    }
}
