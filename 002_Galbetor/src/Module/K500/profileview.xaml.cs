/*
 * Connects a K500 profile editing control to its ProfileViewModel with ReactiveUI bindings. The
 * bindings are created each time the control is activated and are added to the disposables
 * collection, which releases them on deactivation. The two nested layout views receive child view
 * models from the profile. Checkboxes, the effect list and the frequency slider bind both ways,
 * and visibility properties drive their panels one way. The two color buttons bind both a command
 * and a background color, with conversion between Color and SolidColorBrush.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;
using Galbetor.Module.K500.Protocol;
using ReactiveUI;

namespace Galbetor.Module.K500 {
    public partial class ProfileView : ReactiveUserControl<ProfileViewModel> {
        public ProfileView() {
            InitializeComponent();
            
            this.WhenActivated(disposables => {
                // The SelectedIndex bound below is a position in this list, so the list is
                // assigned before that binding is created.
                lighting_effect.ItemsSource = Lighting.EffectOptions;

                this.Bind(ViewModel, m => m.LightingLayoutViewModel, v => v.LayoutViewLighting.ViewModel)
                    .DisposeWith(disposables);
                this.Bind(ViewModel, m => m.KeyActionViewModel, v => v.LayoutViewAction.ViewModel)
                    .DisposeWith(disposables);
                
                // Disable Win
                this.Bind(ViewModel, m => m.DisableWin, v => v.CheckBoxWin.IsChecked)
                    .DisposeWith(disposables);
                this.Bind(ViewModel, m => m.DisableShiftTab, v => v.CheckBoxShiftTab.IsChecked)
                    .DisposeWith(disposables);
                this.Bind(ViewModel, m => m.DisableAltTab, v => v.CheckBoxAltTab.IsChecked)
                    .DisposeWith(disposables);
                this.Bind(ViewModel, m => m.DisableAltF4, v => v.CheckBoxAltF4.IsChecked)
                    .DisposeWith(disposables);
                
                
                // lighting_effect
                this.Bind(ViewModel, m => m.LightingEffect, v => v.lighting_effect.SelectedIndex)
                    .DisposeWith(disposables);
                // The frequency panel's visibility is bound one way only, so only the view model
                // shows or hides it.
                this
                    .OneWayBind(ViewModel, m => m.VisibilityFrequency, v => v.FrequencyPanel.Visibility)
                    .DisposeWith(disposables);

                // frequency
                this.Bind(ViewModel, m => m.Frequency, v => v.SliderFreq.Value)
                    .DisposeWith(disposables);

                // Bind color button interactions
                this.BindCommand(ViewModel, m => m.CommandColor, v => v.lighting_color)
                    .DisposeWith(disposables);
                this.BindCommand(ViewModel, m => m.CommandCustomLightingClearAll, v => v.ButtonClearAllLighting)
                    .DisposeWith(disposables);
                this
                    .OneWayBind(ViewModel, m => m.VisibilityColor, v => v.lighting_color.Visibility)
                    .DisposeWith(disposables);
                // Each ColorPrimary change becomes a new SolidColorBrush on the button, and a
                // Background change is read back into a Color through ConvertToColor.
                this.Bind(ViewModel, m => m.ColorPrimary, v => v.lighting_color.Background, ConvertToSolidColorBrush, ConvertToColor)
                    .DisposeWith(disposables);
                
                // Bind colorAlt button interactions
                this.BindCommand(ViewModel, m => m.CommandColorAlt, v => v.lighting_color_alt)
                    .DisposeWith(disposables);
                // This works like the primary color binding but targets the alternate color
                // button.
                this.Bind(ViewModel, m => m.ColorAlt, v => v.lighting_color_alt.Background, ConvertToSolidColorBrush,
                        ConvertToColor)
                    .DisposeWith(disposables);
                this
                    .OneWayBind(ViewModel, m => m.VisibilityColorAlt, v => v.lighting_color_alt.Visibility)
                    .DisposeWith(disposables);
                
                
                this.OneWayBind(ViewModel, m => m.VisibilityLayout, v => v.CustomPanel.Visibility)
                    .DisposeWith(disposables);
            });
        }


        /// <summary>
        /// This expects the brush to be a SolidColorBrush, such as one made by
        /// ConvertToSolidColorBrush.
        /// </summary>
        Color ConvertToColor(Brush b) => (b as SolidColorBrush).Color;
        /// <summary>
        /// A new brush is created on every call, so each color update replaces the button's brush.
        /// </summary>
        Brush ConvertToSolidColorBrush(Color c) => new SolidColorBrush(c);
    }
}
