/*
 * Builds, once per process, the locations of an eight-key column. The static constructor fills
 * Locations on first use of Mouse8, with offsets 0 to 7 in top-to-bottom order. Every key is a
 * 240x40 rectangle at x 0 with centred content and a 10-unit gap below it.
 */
using CustomRoundedCornersPolygon;
using Galbetor.UI.KeyAction;
using System.Collections.Generic;

namespace Galbetor.UI.KeyLayout.Mutation
{
    public class Mouse8
    {
        /// <summary>
        /// A public static mutable list, shared by every user of Mouse8.
        /// </summary>
        public static List<IKeyLayoutLocation> Locations;
        static Mouse8()
        {
            Locations = new List<IKeyLayoutLocation>();
            GenerateLayout();
        }

        protected static void GenerateLayout()
        {
            double x = 0, y = 0;
            // Each step advances y by h + m = 50, so the keys start at y 0, 50, 100, 150, 200,
            // 250, 300 and 350. The last key ends at 390.
            double w = 240, h = 40, m = 10;
            // Incremented after each Add, so a key's offset equals its position in the list.
            int offset = 0;

            Locations.Add(new KeyLayoutRectLocation(offset++, x, y, w, h,
                System.Windows.VerticalAlignment.Center, System.Windows.HorizontalAlignment.Center));
            y += h;y += m;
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
