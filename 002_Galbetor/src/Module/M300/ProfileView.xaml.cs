/*
 * Provides the interaction logic for the mouse profile page, binding a ProfileViewModel to the
 * page's controls: button indicators, one lighting effect with two colors, up to three DPI slots,
 * and four report rate options. All bindings are created when the view activates and are released
 * through that activation's CompositeDisposable. Single integer settings such as the active DPI
 * slot and the report rate are split across several checkable controls. Pairs of converters map
 * the integer to each control's checked state and back.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NLog;
using ReactiveUI;
using Galbetor;
using Galbetor.Module.M300.Protocol;
using Legion.Pelvevo;

namespace Galbetor.Module.M300
{
    /// <summary>
    /// ProfileView.xaml 的交互逻辑
    /// </summary>
    public partial class ProfileView : ReactiveUserControl<ProfileViewModel>
    {
        public ProfileView()
        {
            InitializeComponent();

            // ViewModel is read directly here, so it must be set before activation. Each binding
            // is disposed on deactivation, so activating again does not stack duplicate bindings.
            this.WhenActivated((CompositeDisposable disposables) =>
            {

                // Needs at least eight ButtonIndicator entries. The seventh and eighth controls
                // take entries 7 and 6 in that order, so list index does not follow control
                // numbering for those two.
                this.ButtonIndicator1.ViewModel = this.ViewModel.ButtonIndicator[0];
                this.ButtonIndicator2.ViewModel = this.ViewModel.ButtonIndicator[1];
                this.ButtonIndicator3.ViewModel = this.ViewModel.ButtonIndicator[2];
                this.ButtonIndicator4.ViewModel = this.ViewModel.ButtonIndicator[3];
                this.ButtonIndicator5.ViewModel = this.ViewModel.ButtonIndicator[4];
                this.ButtonIndicator6.ViewModel = this.ViewModel.ButtonIndicator[5];
                this.ButtonIndicator7.ViewModel = this.ViewModel.ButtonIndicator[7];
                this.ButtonIndicator8.ViewModel = this.ViewModel.ButtonIndicator[6];

                // Supplies the list whose positions LightingEffect0 stores as SelectedIndex.
                this.lighting_effect_0.ItemsSource = Lighting.EffectOptions;
                this.Bind(this.ViewModel, m => m.LightingEffect0, v => v.lighting_effect_0.SelectedIndex).DisposeWith(disposables);
                this.BindCommand(this.ViewModel, m => m.CommandColor0, v => v.lighting_color_0).DisposeWith(disposables);
                // Colors travel as Color in the view model and as a new SolidColorBrush on the
                // button background.
                this.Bind(this.ViewModel, m => m.Color0, v => v.lighting_color_0.Background, ConvertToSolidColorBrush, ConvertToColor).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, m => m.VisibilityColor0, v => v.lighting_color_0.Visibility).DisposeWith(disposables);
                this.BindCommand(this.ViewModel, m => m.CommandColor0Alt, v => v.lighting_color_0_alt).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.Color0Alt, v => v.lighting_color_0_alt.Background, ConvertToSolidColorBrush, ConvertToColor).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, m => m.VisibilityColor0Alt, v => v.lighting_color_0_alt.Visibility).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.KeyActionViewModel, v => v.LayoutViewAction.ViewModel).DisposeWith(disposables);

                // Slot titles are numbered from 1 while the controls and properties are numbered
                // from 0.
                this.DPI0.Title.Text = $"{Internationalization.FindString("Legion.Mouse.DPIText")} 1";
                this.DPI1.Title.Text = $"{Internationalization.FindString("Legion.Mouse.DPIText")} 2";
                this.DPI2.Title.Text = $"{Internationalization.FindString("Legion.Mouse.DPIText")} 3";
                this.DPI0.SliderDPI.Maximum = 8000;
                this.DPI1.SliderDPI.Maximum = 8000;
                this.DPI2.SliderDPI.Maximum = 8000;
                this.Bind(this.ViewModel, m => m.DPI0, v => v.DPI0.Value).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.DPI1, v => v.DPI1.Value).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.DPI2, v => v.DPI2.Value).DisposeWith(disposables);
                // Each slot is checked only when DPIActiveIndex equals its own index.
                this.Bind(this.ViewModel, m => m.DPIActiveIndex, v => v.DPI0.IsChecked, a=>ConvertActiveIndexVM2V(0, a), a => ConvertActiveIndexV2VM(0, a)).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.DPIActiveIndex, v => v.DPI1.IsChecked, a => ConvertActiveIndexVM2V(1, a), a => ConvertActiveIndexV2VM(1, a)).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.DPIActiveIndex, v => v.DPI2.IsChecked, a => ConvertActiveIndexVM2V(2, a), a => ConvertActiveIndexV2VM(2, a)).DisposeWith(disposables);

                // Slot 0 has no visibility binding; slots 1 and 2 follow DPILevel through
                // ConvertDPIVisibilityVM2V.
                this.OneWayBind(this.ViewModel, m => m.DPILevel, v => v.DPIContainer1.Visibility, a => ConvertDPIVisibilityVM2V(1, a)).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, m => m.DPILevel, v => v.DPIContainer2.Visibility, a => ConvertDPIVisibilityVM2V(2, a)).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, m => m.DPILevel, v => v.DPILevel.Text, i => $"{i}").DisposeWith(disposables);
                this.BindCommand(this.ViewModel, m => m.CommandPerformanceAddLevel, v => v.ButtonAdd).DisposeWith(disposables);
                this.BindCommand(this.ViewModel, m => m.CommandPerformanceRemoveLevel, v => v.ButtonRemove).DisposeWith(disposables);

                this.Bind(this.ViewModel, m => m.ReportRate, v => v.RadioReportRate0.IsChecked, a=>ConvertReportRateVM2V(0, a), a=> ConvertReportRateV2VM(0, a)).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.ReportRate, v => v.RadioReportRate1.IsChecked, a => ConvertReportRateVM2V(1, a), a => ConvertReportRateV2VM(1, a)).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.ReportRate, v => v.RadioReportRate2.IsChecked, a => ConvertReportRateVM2V(2, a), a => ConvertReportRateV2VM(2, a)).DisposeWith(disposables);
                this.Bind(this.ViewModel, m => m.ReportRate, v => v.RadioReportRate3.IsChecked, a => ConvertReportRateVM2V(3, a), a => ConvertReportRateV2VM(3, a)).DisposeWith(disposables);

            });
        }

        /// <summary>
        /// Only a radio that becomes checked writes its index. An unchecked or null state returns
        /// the current ReportRate, so leaving a radio changes nothing. For example, going from rate
        /// 1 to 3, radio 3 writes 3, and radio 1 writes back whatever ReportRate already is. Either
        /// order ends at 3.
        /// </summary>
        private int ConvertReportRateV2VM(int v, bool? a)
        {
            if (a == true) return v;
            return ViewModel.ReportRate;
        }

        private bool? ConvertReportRateVM2V(int v, int a)
        {
            return v == a;
        }

        /// <summary>
        /// Same pattern as ConvertReportRateV2VM: a cleared slot keeps the current DPIActiveIndex
        /// instead of resetting it.
        /// </summary>
        private int ConvertActiveIndexV2VM(int index, bool arg)
        {
            if (arg) return index;
            return ViewModel.DPIActiveIndex;
        }

        private bool ConvertActiveIndexVM2V(int index, int arg)
        {
            return index == arg;
        }

        private int ConvertDPIVisibilityV2VM(int index, Visibility arg)
        {
            if (arg == Visibility.Visible) return index;
            return ViewModel.DPILevel;
        }

        /// <summary>
        /// A container is shown when its index is below DPILevel. At level 2, container 1 is
        /// visible (1 &lt; 2) and container 2 is collapsed (2 &lt; 2 is false).
        /// </summary>
        private Visibility ConvertDPIVisibilityVM2V(int index, int arg)
        {
            if (index < arg) return Visibility.Visible;
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Expects the background to be a SolidColorBrush, as ConvertToSolidColorBrush sets it.
        /// </summary>
        private Color ConvertToColor(Brush b) => (b as SolidColorBrush).Color;

        private Brush ConvertToSolidColorBrush(Color c) => new SolidColorBrush(c);

        /// <summary>
        /// Highlights the first lighting indicator while the pointer is over its stack; the
        /// MouseLeave handler clears it.
        /// </summary>
        private void LightingStack1_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.LightingIndicator1.IsHighlight = true;
        }

        private void LightingStack1_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.LightingIndicator1.IsHighlight = false;
        }
    }
}
