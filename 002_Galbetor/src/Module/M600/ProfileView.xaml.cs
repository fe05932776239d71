/*
 * Connects the profile view model to the controls of a mouse profile page through ReactiveUI
 * bindings, all made when the view activates and disposed with that activation: button indicators,
 * two lighting zones with colors, the key action layout, four DPI slots, report-rate radios and
 * the battery display. Paired converter methods turn one view-model integer into a checked or
 * visible state for each of several controls, and back. Firmware status comes from running an
 * external version checker and reading bits of its exit code. CheckStatus runs once on activation
 * and again whenever MainWindow.Fw_Msg fires. Click handlers start separate update and pairing
 * programs.
 */
using Legion.Pelvevo;
using Galbetor.UI.Indicator;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using NLog;
using System.Security.Principal;
using Galbetor.UI.Mouse;
using System.Windows.Interop;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using Galbetor.Module.M600.Protocol;
using Newtonsoft.Json.Linq;
using System.Configuration;

namespace Galbetor.Module.M600
{
    /// <summary>
    /// ProfileView.xaml 的交互逻辑
    /// </summary>
    public partial class ProfileView : ReactiveUserControl<ProfileViewModel>
    {
        public enum EventType
        {
            Inserted = 2,
            Removed = 3,
        }

        DispatcherTimer timer;
        public ProfileView()
        {
            InitializeComponent();

            this.WhenActivated(disposables =>
            {
                //bind
                ButtonIndicator1.ViewModel = ViewModel.ButtonIndicator[0];
                // The view model's ButtonIndicator list must hold at least eight entries, because
                // each indicator control takes the entry at its own position, here index 1, and a
                // shorter list throws during activation.
                ButtonIndicator2.ViewModel = ViewModel.ButtonIndicator[1];
                ButtonIndicator3.ViewModel = ViewModel.ButtonIndicator[2];
                ButtonIndicator4.ViewModel = ViewModel.ButtonIndicator[3];
                ButtonIndicator5.ViewModel = ViewModel.ButtonIndicator[4];
                ButtonIndicator6.ViewModel = ViewModel.ButtonIndicator[5];
                ButtonIndicator7.ViewModel = ViewModel.ButtonIndicator[6];
                ButtonIndicator8.ViewModel = ViewModel.ButtonIndicator[7];

                //lighting
                lighting_effect_0.ItemsSource = Lighting.EffectOptions;
                lighting_effect_1.ItemsSource = Lighting.EffectOptions;
                // A missing battery_verbose key makes bool.Parse throw on null, and a value other
                // than true or false throws a format error; both are swallowed, so the battery
                // text blocks keep the visibility set in XAML.
                try
                {
                    if (bool.Parse(ConfigurationManager.AppSettings.Get("battery_verbose")))
                    {
                        BatteryDebugTextBlock.Visibility = Visibility.Visible;
                        BatteryTextBlock.Visibility = Visibility.Visible;
                    }
                }catch(Exception)
                {

                }
                this.Bind(ViewModel, vm => vm.LightingEffect0, v => v.lighting_effect_0.SelectedIndex).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.LightingEffect1, v => v.lighting_effect_1.SelectedIndex).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.VisibilityLightControlPanel, v => v.LightingControlPanel.Visibility).DisposeWith(disposables);
                // The stealth indicator takes the opposite state of the lighting panel through
                // NotVisibility: a Visible panel hides it, and a Hidden or Collapsed panel shows
                // it.
                this.OneWayBind(ViewModel, vm => vm.VisibilityLightControlPanel, v => v.StealthButtonIndicator.Visibility, NotVisibility).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.VisibilityLightControlPanel, v => v.LightingIndicator1.Visibility).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.VisibilityLightControlPanel, v => v.LightingIndicator2.Visibility).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.LightingTip, v => v.LightingTipTextBlock.Text).DisposeWith(disposables);

                this.BindCommand(ViewModel, vm => vm.CommandColor0, v => v.lighting_color_0).DisposeWith(disposables);
                // Color0 binds both ways through a brush: a new SolidColorBrush is built on each
                // view-model change, and the Background is read back as a solid brush's Color.
                this.Bind(ViewModel, vm => vm.Color0, v => v.lighting_color_0.Background, ConvertToSolidColorBrush, ConvertToColor).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.VisibilityColor0, v => v.lighting_color_0.Visibility).DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.CommandColor0Alt, v => v.lighting_color_0_alt).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.Color0Alt, v => v.lighting_color_0_alt.Background, ConvertToSolidColorBrush, ConvertToColor).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.VisibilityColor0Alt, v => v.lighting_color_0_alt.Visibility).DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.CommandColor1, v => v.lighting_color_1).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.Color1, v => v.lighting_color_1.Background, ConvertToSolidColorBrush, ConvertToColor).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.VisibilityColor1, v => v.lighting_color_1.Visibility).DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.CommandColor1Alt, v => v.lighting_color_1_alt).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.Color1Alt, v => v.lighting_color_1_alt.Background, ConvertToSolidColorBrush, ConvertToColor).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.VisibilityColor1Alt, v => v.lighting_color_1_alt.Visibility).DisposeWith(disposables);

                //action
                this.Bind(ViewModel, vm => vm.KeyActionViewModel, v => v.LayoutViewAction.ViewModel).DisposeWith(disposables);

                //performance
                DPI0.Title.Text = $"{Internationalization.FindString("Legion.Mouse.DPIText")} 1";
                // Titles are numbered 1 to 4 for display, while the controls and view-model
                // properties are numbered 0 to 3.
                DPI1.Title.Text = $"{Internationalization.FindString("Legion.Mouse.DPIText")} 2";
                DPI2.Title.Text = $"{Internationalization.FindString("Legion.Mouse.DPIText")} 3";
                DPI3.Title.Text = $"{Internationalization.FindString("Legion.Mouse.DPIText")} 4";


                this.Bind(ViewModel, vm => vm.DPI0, v => v.DPI0.Value).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.DPI1, v => v.DPI1.Value).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.DPI2, v => v.DPI2.Value).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.DPI3, v => v.DPI3.Value).DisposeWith(disposables);
                // One DPIActiveIndex drives four toggles: a toggle is checked when the index
                // equals its position, checking it writes that position, and unchecking writes
                // back the current index. Example: with index 2, checking DPI0 sets 0, and DPI2's
                // uncheck then leaves 0 in place.
                this.Bind(ViewModel, vm => vm.DPIActiveIndex, v => v.DPI0.IsChecked, a => ConvertActiveIndexVM2V(0, a), a => ConvertActiveIndexV2VM(0, a)).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.DPIActiveIndex, v => v.DPI1.IsChecked, a => ConvertActiveIndexVM2V(1, a), a => ConvertActiveIndexV2VM(1, a)).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.DPIActiveIndex, v => v.DPI2.IsChecked, a => ConvertActiveIndexVM2V(2, a), a => ConvertActiveIndexV2VM(2, a)).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.DPIActiveIndex, v => v.DPI3.IsChecked, a => ConvertActiveIndexVM2V(3, a), a => ConvertActiveIndexV2VM(3, a)).DisposeWith(disposables);
                // Container n is visible only while n is less than DPILevel. Example: DPILevel 2
                // shows container 1 (1 < 2) and collapses containers 2 and 3. The first slot has
                // no visibility binding here.
                this.OneWayBind(ViewModel, vm => vm.DPILevel, v => v.DPIContainer1.Visibility, a => ConvertDPIVisibilityVM2V(1, a)).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.DPILevel, v => v.DPIContainer2.Visibility, a => ConvertDPIVisibilityVM2V(2, a)).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.DPILevel, v => v.DPIContainer3.Visibility, a => ConvertDPIVisibilityVM2V(3, a)).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.DPILevel, v => v.DPILevel.Text, i => $"{i}").DisposeWith(disposables);

                this.BindCommand(ViewModel, vm => vm.CommandPerformanceAddLevel, v => v.ButtonAdd).DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.CommandPerformanceRemoveLevel, v => v.ButtonRemove).DisposeWith(disposables);
                //report rate
                this.Bind(ViewModel, vm => vm.ReportRate, v => v.RadioReportRate0.IsChecked, a => ConvertReportRateVM2V(0, a), a => ConvertReportRateV2VM(0, a)).DisposeWith(disposables);
                // Report rate follows the same fan-out as the DPI index, but with nullable checks:
                // only true selects the radio's position, while false or null keeps the current
                // ReportRate.
                this.Bind(ViewModel, vm => vm.ReportRate, v => v.RadioReportRate1.IsChecked, a => ConvertReportRateVM2V(1, a), a => ConvertReportRateV2VM(1, a)).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.ReportRate, v => v.RadioReportRate2.IsChecked, a => ConvertReportRateVM2V(2, a), a => ConvertReportRateV2VM(2, a)).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.ReportRate, v => v.RadioReportRate3.IsChecked, a => ConvertReportRateVM2V(3, a), a => ConvertReportRateV2VM(3, a)).DisposeWith(disposables);
                // The wired and wireless report-rate panels are enabled separately from the two
                // mode flags.
                this.OneWayBind(ViewModel, vm => vm.IsWireMode, v => v.WireReportRatePanel.IsEnabled).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.IsWirelessMode, v => v.WirelessReportRatePanel.IsEnabled).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.Battery, v => v.BatteryTextBlock.Text).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.BatteryDebug, v => v.BatteryDebugTextBlock.Text).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.BatteryIcon, v => v.BatteryImage.Source).DisposeWith(disposables);
                // A null BatteryIcon shows one animation chosen by mode: the plain one when
                // wireless, the charging one when wired. Any non-null icon collapses both. The
                // mode is read only when the icon changes.
                this.OneWayBind(ViewModel, vm => vm.BatteryIcon, v => v.BatteryGifImage.Visibility, (w) => ConvertVisbility(w)).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.BatteryIcon, v => v.BatteryChargingGifImage.Visibility, (w) => ConvertVisbilityWire(w)).DisposeWith(disposables);

                //firmware
                MainWindow.Fw_Msg -= ViewModel_Fw_Msg;
                // Removing the handler before adding it keeps repeated activations from attaching
                // it more than once.
                MainWindow.Fw_Msg += ViewModel_Fw_Msg;
                // Runs the checker synchronously, so the view waits until the external program
                // exits.
                CheckStatus();
            });
        }

        private void ViewModel_Fw_Msg()
        {
            CheckStatus();
        }

        /// <summary>
        /// Tick handler that refreshes firmware status through CheckStatus.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            CheckStatus();
        }

        Visibility ConvertVisbilityWire(ImageSource arg)
        {
            if (arg == null && !ViewModel.IsWirelessMode)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }
        Visibility ConvertVisbility(ImageSource arg)
        {
            if (arg == null && ViewModel.IsWirelessMode)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Maps false to Hidden rather than Collapsed, so the element keeps its layout space.
        /// </summary>
        Visibility BoolVisibility(bool arg)
        {
            return arg ? Visibility.Visible : Visibility.Hidden;
        }
        Visibility NotVisibility(Visibility arg)
        {
            return arg == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
        }

        #region type converters
        /// <summary>
        /// Inverse of ConvertReportRateVM2V for radio v. Only a true check writes v, so an uncheck
        /// does not overwrite the value another radio has just set.
        /// </summary>
        int ConvertReportRateV2VM(int v, bool? a)
        {
            return a == true ? v : ViewModel.ReportRate;
        }

        bool? ConvertReportRateVM2V(int v, int a)
        {
            return v == a;
        }

        int ConvertActiveIndexV2VM(int index, bool arg)
        {
            return arg ? index : ViewModel.DPIActiveIndex;
        }

        bool ConvertActiveIndexVM2V(int index, int arg)
        {
            return index == arg;
        }

        /// <summary>
        /// Reverse mapping for DPI visibility: Visible yields index, and anything else keeps the
        /// current DPILevel.
        /// </summary>
        int ConvertDPIVisibilityV2VM(int index, Visibility arg)
        {
            return arg == Visibility.Visible ? index : ViewModel.DPILevel;
        }
        Visibility ConvertDPIVisibilityVM2V(int index, int arg)
        {
            return index < arg ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Expects a SolidColorBrush. Any other brush makes the as-cast null, and reading Color
        /// then throws.
        /// </summary>
        Color ConvertToColor(Brush b)
        {
            return (b as SolidColorBrush).Color;
        }
        Brush ConvertToSolidColorBrush(Color c)
        {
            return new SolidColorBrush(c);
        }




        /// <summary>
        /// Hover over a lighting stack highlights the matching indicator, and leaving clears it.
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

        /// <summary>
        /// Runs DeviceUpdate\DeviceVersion.exe, resolved against the working directory, with no
        /// window, and waits for it. Bit 0 of the exit code marks the update branch. Inside it, bit
        /// 6 or 7 wins over bit 5, and bit 5 over bit 4. Example: exit code 0x21 (bits 0 and 5)
        /// gives the missing-dongle message and false, and 0x51 gives the unnecessary message
        /// despite bit 4. Only bit 0 set alone returns true.
        /// </summary>
        public static bool CheckFw_Update(String param,ref String msg)
        {
            try
            {
                Process constTask = CreateProcessTasks("DeviceUpdate\\DeviceVersion.exe", param,true);
                constTask.Start();
                constTask.WaitForExit();

                if (GetBitValue(constTask.ExitCode, 0))
                {
                    if (GetBitValue(constTask.ExitCode, 6) || GetBitValue(constTask.ExitCode, 7))
                    {
                        msg = Internationalization.FindString("Legion.Firmware.M600Unnecessary_Text");
                        return false;
                    }
                    else if (GetBitValue(constTask.ExitCode, 5))
                    {
                        msg = Internationalization.FindString("Legion.Firmware.Lack_M600Dongle_Text");
                        return false;
                    }
                    else if (GetBitValue(constTask.ExitCode, 4))
                    {
                        msg = Internationalization.FindString("Legion.Firmware.Lack_M600Mouse_Text");
                        return false;
                    }
                    else
                    {
                        msg = Internationalization.FindString("Legion.Firmware.New_firmware");
                        return true;
                    }
                }
                else
                {
                    // With bit 0 clear, the device is reported as already on the latest version.
                    if(GetBitValue(constTask.ExitCode, 0) == false)
                    {
                        msg = Internationalization.FindString("Legion.Firmware.Latest_version");
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                
            }
            // Reached after an exception, such as the executable not being found; msg then keeps
            // the caller's value.
            return false;
        }

        /// <summary>
        /// Only the low byte of value is examined, so index must be 0 to 7, and a larger index
        /// throws. Example: 0x1A1 has low byte 0xA1, so bits 0, 5 and 7 are true and bit 8 of the
        /// full value is ignored.
        /// </summary>
        public static bool GetBitValue(Int32 value, UInt16 index)
        {
            byte low_byte=(byte)value;
            bool[] bits = { false, false, false, false, false, false, false ,false};
            int bit = 0;
            for (int mask = 1; bit < 8; ++bit)
            {
                bits[bit] = (low_byte & mask) == 0 ? false : true;
                mask = mask << 1;
            }

            return bits[index];
        }

        /// <summary>
        /// Builds the process without starting it. Redirecting the three standard streams requires
        /// UseShellExecute false. The flag feeds CreateNoWindow directly, so true suppresses the
        /// console window.
        /// </summary>
        static public Process CreateProcessTasks(string exe_path, string str_arguments, bool b_create_win = false)
        {
            Process proc_use = new Process()
            {
                StartInfo = new ProcessStartInfo()
                {
                    FileName = exe_path,
                    Arguments = str_arguments,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = b_create_win
                },
                EnableRaisingEvents = true
            };
            return proc_use;
        }

        /// <summary>
        /// Starts the updater through the shell with the same device, path and mode arguments the
        /// checker gets, without waiting. Any failure, such as a null Device_Path or a missing
        /// executable, is swallowed.
        /// </summary>
        private void Update_fw_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process process;
            System.Diagnostics.ProcessStartInfo parameter;
            try
            {
                // Produces, for example, device=M600 device_path=<path> extra=wired. The path is
                // inserted unquoted, so one with spaces would split into more arguments.
                string param_use = $"device={"M600"} device_path={ViewModel.Device_Path.DevicePath} extra={(ViewModel.IsWireMode ? "wired" : "wireless")}";
                process = new System.Diagnostics.Process();
                parameter = new System.Diagnostics.ProcessStartInfo(@"DeviceUpdate\EvritraUpdate_Fw.exe", param_use);
                process.StartInfo = parameter;
                process.StartInfo.UseShellExecute = true;
                process.Start();

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Dispatcher.Invoke runs the check on the UI thread and blocks the caller until it
        /// finishes. This lets a Fw_Msg event from any thread update btn_update_fw and tbl_msg.
        /// Exceptions, including a null view model, are swallowed.
        /// </summary>
        public void CheckStatus()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    String strRet = "";
                    string param_use = $"device={"M600"} device_path={ViewModel.Device_Path.DevicePath} extra={(ViewModel.IsWireMode ? "wired" : "wireless")}";
                    // The update button is enabled only when the checker reports new firmware.
                    // Every other outcome, including a failed check, disables it.
                    if (CheckFw_Update(param_use, ref strRet))
                    {
                        btn_update_fw.IsEnabled = true;
                    }
                    else
                    {
                        btn_update_fw.IsEnabled = false;
                    }
                    // The message is shown even when the check failed, in which case it stays
                    // empty.
                    tbl_msg.Text = strRet;

                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Starts the pairing program directly, without the shell and without waiting. It has no
        /// try block, so a launch failure propagates out of the click handler.
        /// </summary>
        private void Btn_pair_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process p;
            System.Diagnostics.ProcessStartInfo parameter;

            p = new System.Diagnostics.Process();
            parameter = new System.Diagnostics.ProcessStartInfo(@"DeviceUpdate\M600\M600Pair.exe");
            p.StartInfo = parameter;

            p.StartInfo.UseShellExecute = false;
            p.Start();
        }
        #endregion
    }
}
