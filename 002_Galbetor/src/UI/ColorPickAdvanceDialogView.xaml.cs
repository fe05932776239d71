/*
 * Code-behind for a color picking dialog that paints a rainbow hue slider and binds the dialog's
 * controls to a ColorPickAdvanceDialogViewModel. On activation it records the starting RGB, then
 * links the preview, the hue slider, the shading rectangle, three channel text boxes and a hex box
 * to the view model's SelectedColor, ColorSpectrumIndex and HueColor. Clicks on the 2D canvas are
 * clamped, scaled to 0..1 and handed to UpdateBySpaceParameters. Changes to SelectedPosition move
 * the indicator back to the matching canvas point. OK and Cancel set DialogResult, and Dispose
 * sets false when neither did.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Galbetor.Utility;
using NLog;
using ReactiveUI;

namespace Galbetor.UI
{
    public partial class ColorPickAdvanceDialogView : Window, IViewFor<ColorPickAdvanceDialogViewModel>, IDisposable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Backing store for ViewModel, so the view model is a WPF dependency property that
        /// ReactiveUI bindings can observe.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(nameof(ViewModel), typeof(ColorPickAdvanceDialogViewModel), typeof(ColorPickAdvanceDialogView));

        /// <summary>
        /// RGB of the color at activation, used as the fallback when the hex box holds text that
        /// cannot be parsed.
        /// </summary>
        private int old_r;
        private int old_g;
        private int old_b;

        public ColorPickAdvanceDialogViewModel ViewModel
        {
            get => (ColorPickAdvanceDialogViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        // IViewFor explicit implementation
        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (ColorPickAdvanceDialogViewModel)value;
        }

        public ColorPickAdvanceDialogView()
        {
            InitializeComponent();
        }

        public ColorPickAdvanceDialogView(CompositeDisposable disposables_device) : this()
        {
            List<Color> color_spectrum_colors = new List<Color>();
            // Registers the window with the caller's CompositeDisposable, so disposing that group
            // runs Dispose below.
            _ = this.DisposeWith(disposables_device);

            // Hues 0, 12, 24 … 336 at full saturation and value, then hue 0 again, so the strip
            // ends on the color it starts with; 30 colors in all.
            for (int i = 0; i < 29; i++)
                color_spectrum_colors.Add(HsvColor.RGBFromHSV(new HsvColor(i * 12,1,1)));
            color_spectrum_colors.Add(HsvColor.RGBFromHSV(new HsvColor(0, 1, 1)));

            // With 30 colors each stop sits i/30 along the strip, so the last one would land at
            // 29/30.
            double step = 1.0 / color_spectrum_colors.Count;

            GradientStopCollection stops = new GradientStopCollection();
            for (int i = 0; i < color_spectrum_colors.Count; i++)
                stops.Add(new GradientStop(color_spectrum_colors[i], i * step));
            // Pushes the final red stop to offset 1, so the strip fills the full width and closes
            // the hue circle at the right edge.
            stops[color_spectrum_colors.Count - 1].Offset = 1;

            Point start_point = new Point(0, 0.5);
            Point end_point = new Point(1, 0.5);

            LinearGradientBrush brush = new LinearGradientBrush(stops, start_point, end_point)
            {
                ColorInterpolationMode = ColorInterpolationMode.SRgbLinearInterpolation
            };

            ColorSlider.Background = brush;

            // Bindings are made on activation, when ViewModel is set, and are disposed on
            // deactivation.
            _ = this.WhenActivated(
                disposables =>
                {
                    // Snapshot taken before any binding can change SelectedColor.
                    old_r = ViewModel.SelectedColor.R;
                    old_g = ViewModel.SelectedColor.G;
                    old_b = ViewModel.SelectedColor.B;

                    _ = this.OneWayBind(this.ViewModel, vm => vm.SelectedColor, v => v.ColorPreview.Background, (c) => ConvertToSolidColorBrush(c)).DisposeWith(disposables);

                    // Two-way: moving the slider sets ColorSpectrumIndex, which rebuilds
                    // SelectedColor in the view model.
                    _ = this.Bind(this.ViewModel, vm => vm.ColorSpectrumIndex, v => v.ColorSlider.Value).DisposeWith(disposables);
                    _ = this.OneWayBind(this.ViewModel, vm => vm.HueColor, v => v.ColorShadingRectangle.Fill, (c) => ConvertToSolidColorBrush(c)).DisposeWith(disposables);

                    // Each channel box shows one byte of SelectedColor, and edits come back as a
                    // whole color that keeps the other two channels.
                    _ = this.Bind(this.ViewModel, vm => vm.SelectedColor, v => v.TextBoxR.Text, (c) => ConvertColorRedToText(c), (s) => ConvertTextToColorRed(s)).DisposeWith(disposables);
                    _ = this.Bind(this.ViewModel, vm => vm.SelectedColor, v => v.TextBoxG.Text, (c) => ConvertColorGreenToText(c), (s) => ConvertTextToColorGreen(s)).DisposeWith(disposables);
                    _ = this.Bind(this.ViewModel, vm => vm.SelectedColor, v => v.TextBoxB.Text, (c) => ConvertColorBlueToText(c), (s) => ConvertTextToColorBlue(s)).DisposeWith(disposables);

                    _ = this.Bind(this.ViewModel, vm => vm.SelectedColor, v => v.TextBoxHex.Text, (c) => ConvertColorToHex(c), (s) => ConvertHexToColor(s)).DisposeWith(disposables);

                    // SelectedPosition is in 0..1 units, so it is scaled by the canvas's rendered
                    // size, and the indicator is shifted by the same 9.9999 offset that the click
                    // handler uses.
                    _ = this.WhenAnyValue(x => x.ViewModel.SelectedPosition).Subscribe(y =>
                    {
                        Logger.Trace("Position 1 ({0},{1})", y.X, y.Y);
                        Point v1 = new Point(y.X * Canvas2D.ActualWidth, y.Y * Canvas2D.ActualHeight);
                        Logger.Trace("Position 2 ({0},{1})", v1.X, v1.Y);
                        Canvas.SetLeft(Indicator, v1.X - 9.9999);
                        Canvas.SetTop(Indicator, v1.Y - 9.9999);
                    }).DisposeWith(disposables);
                });
        }

        /// <summary>
        /// Setting DialogResult closes a window opened with ShowDialog, so disposing an open dialog
        /// closes it as cancelled; a result already set by OK or Cancel is left as it is.
        /// </summary>
        public void Dispose()
        {
            if (!DialogResult.HasValue)
            {
                DialogResult = false;
            }
        }

        private Color ConvertHexToColor(string arg)
        {
            try
            {
                // Parses base 16 and reads the bytes of the value low byte first, on a
                // little-endian machine; "FF8000" gives bytes 00, 80, FF, so R=FF, G=80, B=00.
                byte[] tmp_RGB = BitConverter.GetBytes(Convert.ToUInt32(arg, 16));
                Color tmp_color = new Color();
                tmp_color.A = 255;
                tmp_color.R = tmp_RGB[2];
                tmp_color.G = tmp_RGB[1];
                tmp_color.B = tmp_RGB[0];
                return tmp_color;
            }
            catch (Exception)
            {
                // Empty, malformed or too-long text falls back to the color recorded at
                // activation.
                return new Color() { A = 255, R = (byte)old_r, G = (byte)old_g, B = (byte)old_b };
            }
        }

        private string ConvertColorToHex(Color arg)
        {
            // Packs R, G and B into one number, with B as the low byte, and formats it without
            // zero padding, so R=0, G=0x12, B=0x34 shows as "1234".
            uint tmp_16Bit = BitConverter.ToUInt32(new byte[] { arg.B, arg.G, arg.R, 0 }, 0);
            return string.Format("{0:X}", tmp_16Bit);
        }

        /// <summary>
        /// this function checks for parse errors and ensures that 0<=color<=255
        /// </summary>
        /// <param name="arg">the user entered color channel, unchecked</param>
        /// <returns>an acceptable color channel (integer)</returns>
        private int ParseColor(string arg)
        {
            if (int.TryParse(arg, out int color))
            {
                // good parse, ensure that 0<=color<=255
                if (color < 0) color = 0;
                // For example "300" becomes 255, and "" or "abc" becomes 0.
                if (color > 255) color = 255;
            }
            else
                // bad parse
                color = 0;
            return color;
        }

        private Color ConvertTextToColorBlue(string arg)
        {
            int color = ParseColor(arg);
            // Writes the clamped value back into the box, so typing 300 leaves 255 on screen.
            TextBoxB.SetValue(TextBox.TextProperty, color.ToString());
            return new Color() { A = 255, R = ViewModel.SelectedColor.R, G = ViewModel.SelectedColor.G, B = (byte)color };
        }

        private Color ConvertTextToColorGreen(string arg)
        {
            int color = ParseColor(arg);
            TextBoxG.SetValue(TextBox.TextProperty, color.ToString());
            return new Color() { A = 255, R = ViewModel.SelectedColor.R, G = (byte)color, B = ViewModel.SelectedColor.B };
        }

        private Color ConvertTextToColorRed(string arg)
        {
            int color = ParseColor(arg);
            TextBoxR.SetValue(TextBox.TextProperty, color.ToString());
            return new Color() { A = 255, R = (byte)color, G = ViewModel.SelectedColor.G, B = ViewModel.SelectedColor.B };
        }

        private string ConvertColorRedToText(Color arg)
        {
            return arg.R.ToString();
        }

        private string ConvertColorGreenToText(Color arg)
        {
            return arg.G.ToString();
        }

        private string ConvertColorBlueToText(Color arg)
        {
            return arg.B.ToString();
        }

        private Brush ConvertToSolidColorBrush(Color arg)
        {
            return new SolidColorBrush(arg);
        }

        /// <summary>
        /// Clamps the indicator so the point it marks stays on the canvas. The click itself is
        /// clamped to the canvas and divided by the rendered size, giving 0..1. On a 200-wide
        /// canvas, a click at x=250 puts the indicator at 190.0001 and sends x=1.
        /// </summary>
        private void Indicator_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point tmp_where = e.GetPosition(Canvas2D);
            double tmp_offsetX = 9.9999;
            double tmp_offsetY = 9.9999;
            double tmp_XIndicator = tmp_where.X - tmp_offsetX;
            double tmp_YIndicator = tmp_where.Y - tmp_offsetY;
            if (tmp_XIndicator < -tmp_offsetX)
                tmp_XIndicator = -tmp_offsetX;
            if (tmp_XIndicator > Canvas2D.Width - tmp_offsetX)
                tmp_XIndicator = Canvas2D.Width - tmp_offsetX;
            if (tmp_YIndicator < -tmp_offsetY)
                tmp_YIndicator = -tmp_offsetY;
            if (tmp_YIndicator > Canvas2D.Height - tmp_offsetY)
                tmp_YIndicator = Canvas2D.Height - tmp_offsetY;

            Canvas.SetLeft(Indicator, tmp_XIndicator);
            Canvas.SetTop(Indicator, tmp_YIndicator);

            // Stops the mouse event from routing any further.
            e.Handled = true;
            double tmp_zValueX = tmp_where.X;
            double tmp_zValueY = tmp_where.Y;
            if (tmp_zValueX < 0)
                tmp_zValueX = 0;
            if (tmp_zValueY < 0)
                tmp_zValueY = 0;
            if (tmp_zValueX > Canvas2D.Width)
                tmp_zValueX = Canvas2D.Width;
            if (tmp_zValueY > Canvas2D.Height)
                tmp_zValueY = Canvas2D.Height;
            Logger.Trace("Indicator A ({0},{1})", tmp_XIndicator, tmp_YIndicator);
            tmp_zValueX = tmp_zValueX / Canvas2D.ActualWidth;
            tmp_zValueY = tmp_zValueY / Canvas2D.ActualHeight;
            Logger.Trace("Indicator B({0},{1})", tmp_zValueX, tmp_zValueY);
            // The view model ignores a value of exactly 0 on either axis, so a click clamped to
            // the left or top edge does not change the color.
            ViewModel.UpdateBySpaceParameters(tmp_zValueX, tmp_zValueY);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
