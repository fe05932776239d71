/*
 * Binds the K300 profile view to its ProfileViewModel, and previews lighting zones on the keyboard
 * layout while the pointer is over a color button. On activation, ReactiveUI bindings connect the
 * view-model properties and commands to the two layout sub-views, the key-blocking check boxes,
 * the effect list, the frequency slider and the color buttons. Entering a button whose Tag is 1 to
 * 5 picks the matching list of key offset indices for the current K300Extra.Layout_Type. It then
 * marks those layout keys selected and records in ZoneShown only the keys it changed. Leaving
 * deselects exactly those recorded keys, so a key that was selected before the hover keeps its
 * state.
 */
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Galbetor.Module.K300.Protocol;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyLayout;

namespace Galbetor.Module.K300
{
    /// <summary>
    /// ProfileView.xaml 的交互逻辑
    /// </summary>
    public partial class ProfileView: ReactiveUserControl<ProfileViewModel>
    {
        public ProfileView()
        {
            InitializeComponent();
            // Bindings are created on each activation and registered with disposables, so they are
            // torn down when the view deactivates and built again if it is shown again.
            this.WhenActivated(disposables =>
            {
                // The items are assigned before the SelectedIndex binding below, so the view
                // model's LightingEffect value is read as a position in Lighting.EffectOptions.
                lighting_effect.ItemsSource = Lighting.EffectOptions;

                // Both layout sub-views get their view models from this view model through these
                // bindings; the hover handlers below work on the lighting one.
                this.Bind(this.ViewModel, m => m.LightingLayoutViewModel, v => v.LayoutViewLighting.ViewModel).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.KeyActionViewModel, v => v.LayoutViewAction.ViewModel).DisposeWith(disposables);

                // Each check box's IsChecked is bound two-way to one Disable flag on the view
                // model.
                this.Bind(this.ViewModel, m => m.DisableWin, v => v.CheckBoxWin.IsChecked).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.DisableShiftTab, v => v.CheckBoxShiftTab.IsChecked).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.DisableAltTab, v => v.CheckBoxAltTab.IsChecked).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.DisableAltF4, v => v.CheckBoxAltF4.IsChecked).DisposeWith(disposables);

                this.Bind(this.ViewModel, m => m.LightingEffect, v => v.lighting_effect.SelectedIndex).DisposeWith(disposables);
                // VisibilityFrequency only shows or hides the slider panel, while the slider value
                // itself is bound two-way to Frequency.
                this.OneWayBind(this.ViewModel, m => m.VisibilityFrequency, v => v.FrequencyPanel.Visibility).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.Frequency, v => v.SliderFreq.Value).DisposeWith(disposables);

                // 颜色选择重构
                this.BindCommand(ViewModel, m => m.CommandColor, v => v.lighting_color).DisposeWith(disposables);
                this.BindCommand(ViewModel, m => m.CommandCustomLightingClearAll, v => v.ButtonClearAllLighting).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, m => m.VisibilityColor, v => v.lighting_color.Visibility).DisposeWith(disposables);
                // Colors travel as brushes: ConvertToSolidColorBrush maps the view model's Color
                // onto the button Background, and ConvertToColor maps a Background change back to
                // the view model.
                this.Bind(this.ViewModel, m => m.ColorPrimary, v => v.lighting_color.Background,
                    ConvertToSolidColorBrush, ConvertToColor).DisposeWith(disposables);
                this.BindCommand(ViewModel, m => m.CommandColorAlt, v => v.lighting_color_alt).DisposeWith(disposables);
                this.BindCommand(ViewModel, m => m.CommandColor_3, v => v.lighting_color_3).DisposeWith(disposables);
                this.BindCommand(ViewModel, m => m.CommandColor_4, v => v.lighting_color_4).DisposeWith(disposables);
                this.BindCommand(ViewModel, m => m.CommandColor_5, v => v.lighting_color_5).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.Color_3, v => v.lighting_color_3.Background,
                    ConvertToSolidColorBrush, ConvertToColor).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.Color_4, v => v.lighting_color_4.Background,
                    ConvertToSolidColorBrush, ConvertToColor).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.Color_5, v => v.lighting_color_5.Background,
                    ConvertToSolidColorBrush, ConvertToColor).DisposeWith(disposables);
                // A single VisibilityColorAlt value shows or hides the alt button and buttons 3 to
                // 5 together, while the primary button follows VisibilityColor alone.
                this.OneWayBind(this.ViewModel, m => m.VisibilityColorAlt, v => v.lighting_color_3.Visibility).DisposeWith(
                    disposables);
                this.OneWayBind(this.ViewModel, m => m.VisibilityColorAlt, v => v.lighting_color_4.Visibility).DisposeWith(
                    disposables);
                this.OneWayBind(this.ViewModel, m => m.VisibilityColorAlt, v => v.lighting_color_5.Visibility).DisposeWith(
                    disposables);
                this.Bind(this.ViewModel, m => m.ColorAlt, v => v.lighting_color_alt.Background,
                    ConvertToSolidColorBrush, ConvertToColor).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, m => m.VisibilityColorAlt, v => v.lighting_color_alt.Visibility).DisposeWith(
                    disposables);

                this.OneWayBind(this.ViewModel, m => m.VisibilityLayout, v => v.CustomPanel.Visibility).DisposeWith(
                    disposables);
            });
        }

        /// <summary>
        /// Back-converter for the color bindings; it reads the Color of a SolidColorBrush, which is
        /// the brush type ConvertToSolidColorBrush produces.
        /// </summary>
        private Color ConvertToColor(Brush b)
        {
            return (b as SolidColorBrush).Color;
        }

        /// <summary>
        /// A new brush is built for every view-model change, so the button Background is replaced
        /// rather than modified in place.
        /// </summary>
        private Brush ConvertToSolidColorBrush(Color c)
        {
            return new SolidColorBrush(c);
        }

        private void lighting_color_MouseEnter(object sender, MouseEventArgs e)
        {
            // The layout is read once on each enter, so a layout change affects the next hover,
            // not one already shown.
            var layout = K300Extra.Layout_Type;
            var bt = (Button)sender;
            // All five lists start empty, so for a layout that matches none of the branches below
            // every zone stays empty and the hover lights nothing.
            var Eare_1 = new List<int>();
            var Eare_2 = new List<int>();
            var Eare_3 = new List<int>();
            var Eare_4 = new List<int>();
            var Eare_5 = new List<int>();
            {
                // Each branch fills the five zones with OffsetIndex values, and the branches
                // differ only in where indices above 103 go. For example, Standard105 adds 104 to
                // Eare_1, while Standard108 puts 105 in Eare_1, 106 in Eare_2, and 107 and 104 in
                // Eare_3.
                if (layout == KeyboardLayout.Standard104)
                {
                    Eare_1 = new List<int>
                        { 0, 1, 2, 3, 16, 17, 18, 19, 20, 37, 38, 39, 40, 58, 59, 60, 61, 74, 75, 76, 77, 91, 92, 93 };
                    Eare_2 = new List<int>
                    {
                        4, 5, 6, 7, 8, 21, 22, 23, 24, 25, 26, 41, 42, 43, 44, 45, 46, 62, 63, 64, 65, 66, 67, 78, 79,
                        80, 81, 82, 94
                    };
                    // 98 appears twice; on its second lookup the key is already selected, so it is
                    // lit and recorded in ZoneShown only once.
                    Eare_3 = new List<int>
                    {
                        9, 10, 11, 12, 27, 28, 29, 47, 48, 49, 50, 68, 69, 70, 83, 84, 85, 98, 96, 97, 98, 95
                    };
                    Eare_4 = new List<int> { 13, 14, 15, 30, 31, 32, 51, 52, 53, 86, 99, 100, 101 };
                    Eare_5 = new List<int>
                    {
                        33, 54, 71, 87, 102, 34, 55, 72, 88, 35, 56, 73, 89, 103, 36, 57, 90
                    };
                }
                else if (layout == KeyboardLayout.Standard105)
                {
                    Eare_1 = new List<int>
                    {
                        0, 1, 2, 3, 16, 17, 18, 19, 20, 37, 38, 39, 40, 104, 58, 59, 60, 61, 74, 75, 76, 77, 91, 92, 93
                    };
                    Eare_2 = new List<int>
                    {
                        4, 5, 6, 7, 8, 21, 22, 23, 24, 25, 26, 41, 42, 43, 44, 45, 46, 62, 63, 64, 65, 66, 67, 78, 79,
                        80, 81, 82, 94
                    };
                    Eare_3 = new List<int>
                    {
                        9, 10, 11, 12, 27, 28, 29, 47, 48, 49, 50, 68, 69, 70, 83, 84, 85, 98, 96, 97, 98, 95
                    };
                    Eare_4 = new List<int> { 13, 14, 15, 30, 31, 32, 51, 52, 53, 86, 99, 100, 101 };
                    Eare_5 = new List<int>
                    {
                        33, 54, 71, 87, 102, 34, 55, 72, 88, 35, 56, 73, 89, 103, 36, 57, 90
                    };

                }
                else if (layout == KeyboardLayout.Standard106)
                {
                    Eare_1 = new List<int>
                    {
                        0, 1, 2, 3, 16, 17, 18, 19, 20, 37, 38, 39, 40, 58, 59, 60, 61, 74, 75, 76, 77, 91, 92, 93, 104
                    };
                    Eare_2 = new List<int>
                    {
                        4, 5, 6, 7, 8, 21, 22, 23, 24, 25, 26, 41, 42, 43, 44, 45, 46, 62, 63, 64, 65, 66, 67, 78, 79,
                        80, 81, 82, 94, 105
                    };

                    Eare_3 = new List<int>
                    {
                        9, 10, 11, 12, 27, 28, 29, 47, 48, 49, 50, 68, 69, 70, 83, 84, 85, 98, 96, 97, 98, 95
                    };

                    Eare_4 = new List<int> { 13, 14, 15, 30, 31, 32, 51, 52, 53, 86, 99, 100, 101 };

                    Eare_5 = new List<int>
                    {
                        33, 54, 71, 87, 102, 34, 55, 72, 88, 35, 56, 73, 89, 103, 36, 57, 90
                    };
                }
                else if (layout == KeyboardLayout.Standard107)
                {
                    Eare_1 = new List<int>
                    {
                        0, 1, 2, 3, 16, 17, 18, 19, 20, 37, 38, 39, 40, 58, 59, 60, 61, 74, 75, 76, 77, 91, 92, 93, 104
                    };
                    Eare_2 = new List<int>
                    {
                        4, 5, 6, 7, 8, 21, 22, 23, 24, 25, 26, 41, 42, 43, 44, 45, 46, 62, 63, 64, 65, 66, 67, 78, 79,
                        80, 81, 82, 94
                    };
                    Eare_3 = new List<int>
                    {
                        9, 10, 11, 12, 27, 28, 29, 47, 48, 49, 50, 68, 69, 70, 83, 84, 85, 98, 96, 97, 98, 95, 105
                    };
                    Eare_4 = new List<int> { 13, 14, 15, 30, 31, 32, 51, 52, 53, 86, 99, 100, 101 };
                    Eare_5 = new List<int>
                    {
                        33, 54, 71, 87, 102, 34, 55, 72, 88, 35, 56, 73, 89, 103, 36, 57, 90, 106
                    };
                }
                else if (layout == KeyboardLayout.Standard108)
                {
                    Eare_1 = new List<int>
                    {
                        0, 1, 2, 3, 16, 17, 18, 19, 20, 37, 38, 39, 40, 58, 59, 60, 61, 74, 75, 76, 77, 91, 92, 93, 105
                    };
                    Eare_2 = new List<int>
                    {
                        4, 5, 6, 7, 8, 21, 22, 23, 24, 25, 26, 41, 42, 43, 44, 45, 46, 62, 63, 64, 65, 66, 67, 78, 79,
                        80, 81, 82, 94, 106
                    };
                    Eare_3 = new List<int>
                    {
                        9, 10, 11, 12, 27, 28, 29, 47, 48, 49, 50, 68, 69, 70, 83, 84, 85, 98, 96, 97, 98, 95, 107, 104
                    };
                    Eare_4 = new List<int> { 13, 14, 15, 30, 31, 32, 51, 52, 53, 86, 99, 100, 101 };
                    Eare_5 = new List<int>
                    {
                        33, 54, 71, 87, 102, 34, 55, 72, 88, 35, 56, 73, 89, 103, 36, 57, 90
                    };
                }
            }

            // Dispatcher.Invoke runs the delegate synchronously on the UI thread, so ZoneShown is
            // complete before this handler returns and before a MouseLeave can run.
            this.Dispatcher.Invoke(() =>
            {
                var layoutModel = ViewModel.LightingLayoutViewModel.KeyLayoutButtonViewModels[0];
                Dispatcher.Invoke(() =>
                {
                    var cur = new List<int>();
                    // The Tag is converted through its string form, so a Tag of 1 and a Tag of "1"
                    // both pick the first zone; any number outside 1 to 5 leaves cur empty and
                    // nothing is lit.
                    switch (Convert.ToInt32(bt.Tag.ToString()))
                    {
                        case 1:
                            cur = Eare_1;
                            break;
                        case 2:
                            cur = Eare_2;
                            break;
                        case 3:
                            cur = Eare_3;
                            break;
                        case 4:
                            cur = Eare_4;
                            break;
                        case 5:
                            cur = Eare_5;
                            break;
                    }
                    for (int i = 0; i < cur.Count; i++)
                    {
                        // Each zone entry is matched to the layout key whose OffsetIndex equals
                        // it, with a linear scan of the key list for every entry.
                        var key = ViewModel.LightingLayoutViewModel.KeyLayoutButtonViewModels.FirstOrDefault(x =>
                        {
                            if (x.OffsetIndex == cur[i]) return true;
                            return false;
                        });
                        // Shown only: inside a transaction the layout keeps its custom-lighting
                        // selection, and the keys lit here are turned off again on leave.
                        if (!key.IsSelected)
                        {
                            // The flag is raised only for the length of this one assignment, so
                            // later selection changes made by the user happen outside the
                            // transaction.
                            key.InTranscation = true;
                            key.IsSelected = true;
                            key.InTranscation = false;
                            // Only keys this hover switched on are recorded; keys that were
                            // already selected stay out of ZoneShown, and the leave handler does
                            // not touch them.
                            ZoneShown.Add(key);
                        }
                    }
                });
            });
        }

        /// <summary>
        /// The keys the hovered zone lit that were not selected before.
        /// </summary>
        private readonly List<KeyLayoutButtonViewModel> ZoneShown = new List<KeyLayoutButtonViewModel>();

        /// <summary>
        /// Turns off the keys the hover lit; the custom-lighting selection stays as it was.
        /// </summary>
        private void lighting_color_MouseLeave(object sender, MouseEventArgs e)
        {
            // ZoneShown collects keys from every enter since the last leave, so one leave turns
            // off all of them even if several enters came in between.
            this.Dispatcher.Invoke(() =>
            {
                var layoutModel = ViewModel.LightingLayoutViewModel.KeyLayoutButtonViewModels[0];
                Dispatcher.Invoke(() =>
                {
                    foreach (var key in ZoneShown)
                    {
                        // Uses the same bracket around IsSelected as the enter handler, so turning
                        // the preview off goes through the same transaction path as turning it on.
                        key.InTranscation = true;
                        key.IsSelected = false;
                        key.InTranscation = false;
                    }
                    // Emptying the record after the loop lets the next hover start fresh; a key
                    // turned off here can be lit and recorded again by a later enter.
                    ZoneShown.Clear();
                });
            });
        }

        private void SliderFreq_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
