using System;
using System.Windows.Media;

namespace Galbetor.Utility
{
    /// <summary>
    /// A colour as hue (degrees, 0 to 360), saturation and value (0 to 1).
    /// </summary>
    public class HsvColor
    {
        public double Hue { get; }
        public double Saturation { get; }
        public double Value { get; }

        public HsvColor(double hue, double saturation, double value)
        {
            Hue = hue;
            Saturation = saturation;
            Value = value;
        }

        /// <summary>
        /// Opaque RGB colour of <paramref name="hsv"/>.
        /// </summary>
        public static Color RGBFromHSV(HsvColor hsv)
        {
            double hue = hsv.Hue % 360;
            if (hue < 0)
            {
                hue += 360;
            }
            double chroma = hsv.Value * hsv.Saturation;
            double x = chroma * (1 - Math.Abs(hue / 60 % 2 - 1));
            double m = hsv.Value - chroma;
            double r, g, b;
            switch ((int)(hue / 60))
            {
                case 0: r = chroma; g = x; b = 0; break;
                case 1: r = x; g = chroma; b = 0; break;
                case 2: r = 0; g = chroma; b = x; break;
                case 3: r = 0; g = x; b = chroma; break;
                case 4: r = x; g = 0; b = chroma; break;
                default: r = chroma; g = 0; b = x; break;
            }
            return Color.FromArgb(255, ToByte(r + m), ToByte(g + m), ToByte(b + m));
        }

        /// <summary>
        /// Hue, saturation and value of <paramref name="color"/>; alpha is ignored.
        /// </summary>
        public static HsvColor RGBToHSV(Color color)
        {
            double r = color.R / 255.0, g = color.G / 255.0, b = color.B / 255.0;
            double max = Math.Max(r, Math.Max(g, b));
            double min = Math.Min(r, Math.Min(g, b));
            double delta = max - min;
            double hue = 0;
            if (delta > 0)
            {
                if (max == r)
                {
                    hue = 60 * ((g - b) / delta % 6);
                }
                else if (max == g)
                {
                    hue = 60 * ((b - r) / delta + 2);
                }
                else
                {
                    hue = 60 * ((r - g) / delta + 4);
                }
            }
            if (hue < 0)
            {
                hue += 360;
            }
            return new HsvColor(hue, max == 0 ? 0 : delta / max, max);
        }

        private static byte ToByte(double channel)
        {
            return (byte)Math.Round(Math.Clamp(channel, 0, 1) * 255);
        }
    }
}
