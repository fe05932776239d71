/*
 * Builds, once per process, the locations of a seven-key column. The static constructor fills
 * Locations on first use of Mouse7, with offsets 0 to 6 in top-to-bottom order. Every key is a
 * 240x40 rectangle at x 0 with centred content, and consecutive keys sit 10 units apart.
 */
using CustomRoundedCornersPolygon;
using Galbetor.UI.KeyAction;
using System.Collections.Generic;

namespace Galbetor.UI.KeyLayout.Mutation
{
    public class Mouse7
    {
        /// <summary>
        /// A public static mutable list, shared by every user of Mouse7.
        /// </summary>
        public static List<IKeyLayoutLocation> Locations;
        static Mouse7()
        {
            Locations = new List<IKeyLayoutLocation>();
            GenerateLayout();
        }

        protected static void GenerateLayout()
        {
            double x = 0, y = 0;
            // Each step advances y by h + m = 50, so the keys start at y 0, 50, 100, 150, 200, 250
            // and 300. The column is 340 tall in total.
            double w = 240, h = 40, m = 10;
            int offset = 0;

            Locations.Add(new KeyLayoutRectLocation(offset++, x, y, w, h,
                System.Windows.VerticalAlignment.Center, System.Windows.HorizontalAlignment.Center));
            y += h; y += m;
            Locations.Add(new KeyLayoutRectLocation(offset++, x, y, w, h,
                System.Windows.VerticalAlignment.Center, System.Windows.HorizontalAlignment.Center));
            y += h; y += m;
            Locations.Add(new KeyLayoutRectLocation(offset++, x, y, w, h,
                System.Windows.VerticalAlignment.Center, System.Windows.HorizontalAlignment.Center));
            y += h; y += m;
            Locations.Add(new KeyLayoutRectLocation(offset++, x, y, w, h,
                System.Windows.VerticalAlignment.Center, System.Windows.HorizontalAlignment.Center));
            y += h; y += m;
            Locations.Add(new KeyLayoutRectLocation(offset++, x, y, w, h,
                System.Windows.VerticalAlignment.Center, System.Windows.HorizontalAlignment.Center));
            y += h; y += m;
            Locations.Add(new KeyLayoutRectLocation(offset++, x, y, w, h,
                System.Windows.VerticalAlignment.Center, System.Windows.HorizontalAlignment.Center));
            y += h; y += m;
            Locations.Add(new KeyLayoutRectLocation(offset++, x, y, w, h,
                System.Windows.VerticalAlignment.Center, System.Windows.HorizontalAlignment.Center));
            // This last advance is not used by any key.
            y += h; y += m;
        }
    }
}
