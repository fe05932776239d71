/*
 * View model for the color picker, holding the color together with its hue, the pure hue color and
 * a 0..1 point whose x is saturation and whose y is 1 minus value. Each setter that changes the
 * color or hue writes the other backing fields directly and raises their change events itself.
 * That way the SelectedColor and ColorSpectrumIndex setters never call each other.
 */
using System.Windows;
using System.Windows.Media;
using Galbetor.Utility;
using ReactiveUI;

namespace Galbetor.UI
{
    public class ColorPickAdvanceDialogViewModel : ReactiveObject
    {
        private Color _SelectedColor;
        private Point _SelectedPosition;
        private double _ColorSpectrumIndex;
        private Color _HueColor;

        public Color SelectedColor
        {
            get => _SelectedColor;
            // The derived values are recomputed even when the color is unchanged, but their change
            // events are always raised.
            set
            {
                _ = this.RaiseAndSetIfChanged(ref _SelectedColor, value);
                HsvColor hsv = HsvColor.RGBToHSV(_SelectedColor);
                double x = hsv.Saturation;
                // Y counts down from the top, so full value sits at y=0.
                double y = 1.0 - hsv.Value;
                _ColorSpectrumIndex = hsv.Hue;
                _HueColor = HsvColor.RGBFromHSV(new HsvColor(hsv.Hue, 1, 1));
                _SelectedPosition = new Point(x, y);
                this.RaisePropertyChanged(nameof(ColorSpectrumIndex));
                this.RaisePropertyChanged(nameof(HueColor));
                this.RaisePropertyChanged(nameof(SelectedPosition));
            }
        }

        public Point SelectedPosition
        {
            get => _SelectedPosition;
            set => _ = this.RaiseAndSetIfChanged(ref _SelectedPosition, value);
        }

        public double ColorSpectrumIndex
        {
            get => _ColorSpectrumIndex;
            // Keeps the current saturation and value from the position and swaps in the new hue to
            // rebuild the selected color.
            set
            {
                _ = this.RaiseAndSetIfChanged(ref _ColorSpectrumIndex, value);
                double x = _SelectedPosition.X;
                double y = _SelectedPosition.Y;
                Color c = HsvColor.RGBFromHSV(new HsvColor(_ColorSpectrumIndex, x, 1 - y));
                Color c1 = HsvColor.RGBFromHSV(new HsvColor(_ColorSpectrumIndex, 1, 1));
                _SelectedColor = c;
                _HueColor = c1;
                this.RaisePropertyChanged(nameof(SelectedColor));
                this.RaisePropertyChanged(nameof(HueColor));
            }
        }

        public Color HueColor
        {
            get => _HueColor;
            set => _ = this.RaiseAndSetIfChanged(ref _HueColor, value);
        }

        public ColorPickAdvanceDialogViewModel(Color color)
        {
            _SelectedColor = color;
            HsvColor hsv = HsvColor.RGBToHSV(_SelectedColor);
            _ColorSpectrumIndex = hsv.Hue;
            _HueColor = HsvColor.RGBFromHSV(new HsvColor(hsv.Hue, 1, 1));
            _SelectedPosition = new Point(hsv.Saturation, 1.0 - hsv.Value);
        }

        /// <summary>
        /// Uses the public setters, so SelectedColor's setter also refreshes the hue index and
        /// position from the new color.
        /// </summary>
        protected void UpdateByIndexParameter(double v)
        {
            double x = _SelectedPosition.X;
            double y = _SelectedPosition.Y;
            SelectedColor = HsvColor.RGBFromHSV(new HsvColor(v, x, 1 - y));
            HueColor = HsvColor.RGBFromHSV(new HsvColor(v, 1, 1));
        }

        /// <summary>
        /// X is saturation and y is measured from the top, so the value is 1 - y. The SelectedColor
        /// setter then recomputes the position from the resulting color's saturation and value,
        /// after RGB rounding.
        /// </summary>
        public void UpdateBySpaceParameters(double x, double y)
        {
            // A value of 0 on either axis is ignored, and nothing changes.
            if (x > 0 && y > 0)
            {
                _SelectedPosition = new Point(x, 1 - y);
                SelectedColor = HsvColor.RGBFromHSV(new HsvColor(ColorSpectrumIndex, x, 1 - y));
            }
        }
    }
}
