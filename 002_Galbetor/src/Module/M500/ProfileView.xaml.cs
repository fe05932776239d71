/*
 * Code-behind for a mouse profile page built with ReactiveUI. When the view activates, it hands
 * sub-view models to seven button indicators and fills three lighting effect pickers. It then
 * binds lighting colors, key actions, DPI stages, report rate and surface tuning to
 * ProfileViewModel. Every binding is added to the activation's disposable set, so all of them are
 * torn down on deactivation and rebuilt on the next activation. Several integer properties on the
 * view model are fanned out to groups of toggles through small converter pairs that map one index
 * to many booleans and back. Three pairs of mouse handlers light up lighting indicators on hover.
 */
#region

using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Legion.Pelvevo;
using Galbetor.Module.M500.Protocol;
using ReactiveUI;
using Color = System.Windows.Media.Color;

#endregion

namespace Galbetor.Module.M500
{
    public partial class ProfileView : ReactiveUserControl<ProfileViewModel>
    {
        public ProfileView()
        {
            InitializeComponent();
            // WhenActivated runs this block on each activation, and ViewModel must already be set
            // by then because the block dereferences it directly.
            this.WhenActivated(disposables =>
            {
                // ButtonIndicator is read by position 0 to 6, so the view model must expose at
                // least seven entries. The indicators are assigned here once per activation rather
                // than bound, so replacing those entries later does not reach them until the next
                // activation.
                ButtonIndicator1.ViewModel = ViewModel.ButtonIndicator[0];
                ButtonIndicator2.ViewModel = ViewModel.ButtonIndicator[1];
                ButtonIndicator3.ViewModel = ViewModel.ButtonIndicator[2];
                ButtonIndicator4.ViewModel = ViewModel.ButtonIndicator[3];

                ButtonIndicator5.ViewModel = ViewModel.ButtonIndicator[4];
                ButtonIndicator6.ViewModel = ViewModel.ButtonIndicator[5];
                ButtonIndicator7.ViewModel = ViewModel.ButtonIndicator[6];

                // All three pickers share the one EffectOptions list, and because the bindings
                // below use SelectedIndex, each LightingEffect property holds a position in that
                // list.
                lighting_effect_0.ItemsSource = Lighting.EffectOptions;
                lighting_effect_1.ItemsSource = Lighting.EffectOptions;
                lighting_effect_2.ItemsSource = Lighting.EffectOptions;

                // Zone numbers do not line up across names: view model zone 0 drives control 2,
                // zone 1 drives control 0 and zone 2 drives control 1. The color bindings below
                // follow the same mapping.
                this.Bind(ViewModel, m => m.LightingEffect0, v => v.lighting_effect_2.SelectedIndex)
                    .DisposeWith(disposables);
                this.Bind(ViewModel, m => m.LightingEffect1, v => v.lighting_effect_0.SelectedIndex)
                    .DisposeWith(disposables);
                this.Bind(ViewModel, m => m.LightingEffect2, v => v.lighting_effect_1.SelectedIndex)
                    .DisposeWith(disposables);

                // Each color swatch is a command button whose Background shows the bound color.
                // The converters wrap a Color in a SolidColorBrush toward the view and read the
                // Color back toward the view model.
                this.BindCommand(ViewModel, m => m.CommandColor0, v => v.lighting_color_2)
                    .DisposeWith(disposables);
                this.Bind(
                        ViewModel,
                        m => m.Color0,
                        v => v.lighting_color_2.Background,
                        ConvertToSolidColorBrush,
                        ConvertToColor)
                    .DisposeWith(disposables);
                this.OneWayBind(ViewModel, m => m.VisibilityColor0, v => v.lighting_color_2.Visibility)
                    .DisposeWith(disposables);

                // The Alt swatch of each zone has its own command, color and visibility, bound the
                // same way as the main swatch.
                this.BindCommand(ViewModel, m => m.CommandColor0Alt, v => v.lighting_color_2_alt)
                    .DisposeWith(disposables);
                this.Bind(
                        ViewModel,
                        m => m.Color0Alt,
                        v => v.lighting_color_2_alt.Background,
                        ConvertToSolidColorBrush,
                        ConvertToColor)
                    .DisposeWith(disposables);
                this.OneWayBind(ViewModel, m => m.VisibilityColor0Alt, v => v.lighting_color_2_alt.Visibility)
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel, m => m.CommandColor1, v => v.lighting_color_0)
                    .DisposeWith(disposables);
                this.Bind(
                        ViewModel,
                        m => m.Color1,
                        v => v.lighting_color_0.Background,
                        ConvertToSolidColorBrush,
                        ConvertToColor)
                    .DisposeWith(disposables);
                this.OneWayBind(ViewModel, m => m.VisibilityColor1, v => v.lighting_color_0.Visibility)
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel, m => m.CommandColor1Alt, v => v.lighting_color_0_alt)
                    .DisposeWith(disposables);
                this.Bind(
                        ViewModel,
                        m => m.Color1Alt,
                        v => v.lighting_color_0_alt.Background,
                        ConvertToSolidColorBrush,
                        ConvertToColor)
                    .DisposeWith(disposables);
                this.OneWayBind(ViewModel, m => m.VisibilityColor1Alt, v => v.lighting_color_0_alt.Visibility)
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel, m => m.CommandColor2, v => v.lighting_color_1)
                    .DisposeWith(disposables);
                this.Bind(
                        ViewModel,
                        m => m.Color2,
                        v => v.lighting_color_1.Background,
                        ConvertToSolidColorBrush,
                        ConvertToColor)
                    .DisposeWith(disposables);
                this.OneWayBind(ViewModel, m => m.VisibilityColor2, v => v.lighting_color_1.Visibility)
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel, m => m.CommandColor2Alt, v => v.lighting_color_1_alt)
                    .DisposeWith(disposables);
                this.Bind(
                        ViewModel,
                        m => m.Color2Alt,
                        v => v.lighting_color_1_alt.Background,
                        ConvertToSolidColorBrush,
                        ConvertToColor)
                    .DisposeWith(disposables);
                this.OneWayBind(ViewModel, m => m.VisibilityColor2Alt, v => v.lighting_color_1_alt.Visibility)
                    .DisposeWith(disposables);

                // Two-way binding of the nested action view model lets a replacement assigned on
                // either side reach the other.
                this.Bind(ViewModel, m => m.KeyActionViewModel, v => v.LayoutViewAction.ViewModel)
                    .DisposeWith(disposables);

                // Titles are built from a localized DPI label plus a one-based stage number, so
                // DPI0 is shown as stage 1.
                DPI0.Title.Text = $"{Internationalization.FindString("Legion.Mouse.DPIText")} 1";
                DPI1.Title.Text = $"{Internationalization.FindString("Legion.Mouse.DPIText")} 2";
                DPI2.Title.Text = $"{Internationalization.FindString("Legion.Mouse.DPIText")} 3";
                DPI3.Title.Text = $"{Internationalization.FindString("Legion.Mouse.DPIText")} 4";
                DPI4.Title.Text = $"{Internationalization.FindString("Legion.Mouse.DPIText")} 5";

                this.Bind(ViewModel, m => m.DPI0, v => v.DPI0.Value)
                    .DisposeWith(disposables);
                this.Bind(ViewModel, m => m.DPI1, v => v.DPI1.Value)
                    .DisposeWith(disposables);
                this.Bind(ViewModel, m => m.DPI2, v => v.DPI2.Value)
                    .DisposeWith(disposables);
                this.Bind(ViewModel, m => m.DPI3, v => v.DPI3.Value)
                    .DisposeWith(disposables);
                this.Bind(ViewModel, m => m.DPI4, v => v.DPI4.Value)
                    .DisposeWith(disposables);

                // All five toggles share DPIActiveIndex. Toward the view, only the toggle whose
                // index equals it is checked. Toward the view model, checking toggle 3 writes 3,
                // while an unchecked toggle writes back the current value and so leaves it as it
                // is.
                this.Bind(ViewModel, m => m.DPIActiveIndex, v => v.DPI0.IsChecked,
                    a => ConvertActiveIndexVM2V(0, a),
                    a => ConvertActiveIndexV2VM(0, a)).DisposeWith(disposables);
                this.Bind(ViewModel, m => m.DPIActiveIndex, v => v.DPI1.IsChecked,
                    a => ConvertActiveIndexVM2V(1, a),
                    a => ConvertActiveIndexV2VM(1, a)).DisposeWith(disposables);
                this.Bind(ViewModel, m => m.DPIActiveIndex, v => v.DPI2.IsChecked,
                    a => ConvertActiveIndexVM2V(2, a),
                    a => ConvertActiveIndexV2VM(2, a)).DisposeWith(disposables);
                this.Bind(ViewModel, m => m.DPIActiveIndex, v => v.DPI3.IsChecked,
                    a => ConvertActiveIndexVM2V(3, a),
                    a => ConvertActiveIndexV2VM(3, a)).DisposeWith(disposables);
                this.Bind(ViewModel, m => m.DPIActiveIndex, v => v.DPI4.IsChecked,
                    a => ConvertActiveIndexVM2V(4, a),
                    a => ConvertActiveIndexV2VM(4, a)).DisposeWith(disposables);

                // Containers 1 to 4 appear only while their index is below DPILevel, so changing
                // the level through the add and remove commands shows or hides stages. With
                // DPILevel 3, containers 1 and 2 are visible and 3 and 4 are collapsed.
                this.OneWayBind(ViewModel, m => m.DPILevel, v => v.DPIContainer1.Visibility,
                        a => ConvertDPIVisibilityVM2V(1, a))
                    .DisposeWith(disposables);
                this.OneWayBind(ViewModel, m => m.DPILevel, v => v.DPIContainer2.Visibility,
                        a => ConvertDPIVisibilityVM2V(2, a))
                    .DisposeWith(disposables);
                this.OneWayBind(ViewModel, m => m.DPILevel, v => v.DPIContainer3.Visibility,
                        a => ConvertDPIVisibilityVM2V(3, a))
                    .DisposeWith(disposables);
                this.OneWayBind(ViewModel, m => m.DPILevel, v => v.DPIContainer4.Visibility,
                        a => ConvertDPIVisibilityVM2V(4, a))
                    .DisposeWith(disposables);

                // DPILevel is also shown as plain text through string interpolation, which formats
                // with the current culture.
                this.OneWayBind(ViewModel, m => m.DPILevel, v => v.DPILevel.Text, i => $"{i}")
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel, m => m.CommandPerformanceAddLevel, v => v.ButtonAdd)
                    .DisposeWith(disposables);
                this.BindCommand(ViewModel, m => m.CommandPerformanceRemoveLevel, v => v.ButtonRemove)
                    .DisposeWith(disposables);

                // Report rate radios follow the same one-of-many scheme as the DPI toggles, with
                // positions 0 to 2 compared against ReportRate.
                this.Bind(ViewModel, m => m.ReportRate, v => v.RadioReportRate0.IsChecked,
                    (a) => ConvertReportRateVM2V(0, a),
                    (a) => ConvertReportRateV2VM(0, a)).DisposeWith(disposables);
                this.Bind(ViewModel, m => m.ReportRate, v => v.RadioReportRate1.IsChecked,
                    (a) => ConvertReportRateVM2V(1, a),
                    (a) => ConvertReportRateV2VM(1, a)).DisposeWith(disposables);
                this.Bind(ViewModel, m => m.ReportRate, v => v.RadioReportRate2.IsChecked,
                    (a) => ConvertReportRateVM2V(2, a),
                    (a) => ConvertReportRateV2VM(2, a)).DisposeWith(disposables);

                this.BindCommand(ViewModel, m => m.CommandStartTuning, v => v.ButtonSurfaceTuning)
                    .DisposeWith(disposables);

                // One-way only: the surface value is shown as text and is not written back from
                // this control.
                this.OneWayBind(ViewModel, m => m.SurfaceValue, v => v.TextSurfaceValue.Text, i => $"{i}")
                    .DisposeWith(disposables);
            });
        }

        #region Color Convert

        /// <summary>
        /// A true check returns the radio's position. False or null, the indeterminate state of the
        /// nullable IsChecked, returns the current ReportRate, so clearing a radio never changes
        /// the stored rate.
        /// </summary>
        private int ConvertReportRateV2VM(int v, bool? a)
        {
            if (a == true)
                return v;
            else return ViewModel.ReportRate;
        }

        /// <summary>
        /// Returns a non-null bool, so radios are never made indeterminate from the view model
        /// side; for ReportRate 1, only radio 1 is checked.
        /// </summary>
        private bool? ConvertReportRateVM2V(int v, int a)
        {
            return (v == a);
        }

        /// <summary>
        /// Same rule as ConvertReportRateV2VM for a non-nullable flag: only a checked toggle
        /// supplies a new index, and an unchecked one returns the current DPIActiveIndex.
        /// </summary>
        private int ConvertActiveIndexV2VM(int index, bool arg)
        {
            if (arg) return index;
            else return ViewModel.DPIActiveIndex;
        }

        /// <summary>
        /// With DPIActiveIndex 4, only the call for DPI4 returns true and the other four return
        /// false.
        /// </summary>
        private bool ConvertActiveIndexVM2V(int index, int arg)
        {
            return index == arg;
        }

        private int ConvertDPIVisibilityV2VM(int index, Visibility arg)
        {
            if (arg == Visibility.Visible)
            {
                return index;
            }

            return ViewModel.DPILevel;
        }

        /// <summary>
        /// Index is compared with greater-or-equal, so container n is visible only when DPILevel is
        /// at least n plus one. DPILevel 1 collapses all four bound containers, and DPILevel 5
        /// shows them all.
        /// </summary>
        private Visibility ConvertDPIVisibilityVM2V(int index, int arg)
        {
            if (index >= arg)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        /// <summary>
        /// Background must hold a SolidColorBrush, which ConvertToSolidColorBrush supplies in the
        /// other direction of the same binding.
        /// </summary>
        private Color ConvertToColor(Brush b)
        {
            return (b as SolidColorBrush).Color;
        }

        private Brush ConvertToSolidColorBrush(Color c)
        {
            // A new brush is created for each color change rather than changing the color of the
            // existing one.
            return new SolidColorBrush(c);
        }

        #endregion

        /// <summary>
        /// Entering a lighting stack highlights its matching indicator and leaving clears it. Stack
        /// 1 pairs with indicator 1, and the same holds for 2 and 3.
        /// </summary>
        private void LightingStack1_MouseEnter(object sender, MouseEventArgs e)
        {
            LightingIndicator1.IsHighlight = true;
        }

        private void LightingStack1_MouseLeave(object sender, MouseEventArgs e)
        {
            LightingIndicator1.IsHighlight = false;
        }

        private void LightingStack2_MouseEnter(object sender, MouseEventArgs e)
        {
            LightingIndicator2.IsHighlight = true;
        }

        private void LightingStack2_MouseLeave(object sender, MouseEventArgs e)
        {
            LightingIndicator2.IsHighlight = false;
        }

        private void LightingStack3_MouseEnter(object sender, MouseEventArgs e)
        {
            LightingIndicator3.IsHighlight = true;
        }

        private void LightingStack3_MouseLeave(object sender, MouseEventArgs e)
        {
            LightingIndicator3.IsHighlight = false;
        }
    }
}
