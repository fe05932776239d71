using System.Collections.Generic;
using System.Windows;

namespace Galbetor.UI.KeyLayout.Mutation
{
    /// <summary>
    /// The ANSI 104-key map: Standard105 without the ISO key 104, with key 50 (backslash) at the
    /// end of the Tab row and Enter (70) a one-row wide key. Built once, in row order.
    /// </summary>
    public class Standard104
    {
        /// <summary>
        /// Filled when the type is first used. Key indices 0 to 103 each appear exactly once.
        /// </summary>
        public static List<IKeyLayoutLocation> Locations;

        static Standard104()
        {
            Locations = new List<IKeyLayoutLocation>();
            GenerateLayout();
        }

        /// <summary>
        /// Appends and never clears, so a second call would duplicate every key. Key pitch is 28.8
        /// + 5.2 = 34.0. x resets per row and y steps down one row at a time.
        /// </summary>
        protected static void GenerateLayout()
        {
            double x = 0, y = 0, width = 28.8, height = 28.8, marginSmall = 5.2, marginBig = 5.2;
            int i = 0;

            //FIRST LINE
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center)); //ESC
            x += width;
            x += 26.2;
            for (int j = 0; j < 4; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
                x += width;
                x += marginSmall;
            }
            // Removes the margin left after the last key, so the group gap is 26.2, not 31.4.
            x -= marginSmall;
            x += 26.2;
            for (int j = 0; j < 4; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
                x += width;
                x += marginSmall;
            }
            x -= marginSmall;
            x += 26.2;
            for (int j = 0; j < 4; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
                x += width;
                x += marginSmall;
            }
            x -= marginSmall;

            x += 18.2;
            for (int j = 0; j < 3; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
                x += width;
                x += marginSmall;
            }

            //SECOND LINE
            x = 0;
            // 19.2 under the top row and 5.2 elsewhere, giving rows at y = 0, 48.0, 82.0, 116.0,
            // 150.0 and 184.0.
            y += height + 19.2;
            for (int j = 0; j < 13; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));

                x += width;
                x += marginSmall;
            }

            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 56.6, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 56.6;

            x += 18.2;
            for (int j = 0; j < 3; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
                x += width;
                x += marginSmall;
            }
            x -= marginSmall;

            x += 18.2;
            for (int j = 0; j < 4; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
                x += width;
                x += marginSmall;
            }

            //THIRD LINE
            x = 0;
            y += height + marginBig;
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 42.7, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 42.7;

            x += marginSmall;
            for (int j = 0; j < 12; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));

                x += width;
                x += marginSmall;
            }

            // Backslash ends the Tab row, as wide as the ISO Enter top.
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 42.7, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 42.7;

            x += 18.2;
            for (int j = 0; j < 3; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
                x += width;
                x += marginSmall;
            }
            x -= marginSmall;

            x += 18.2;
            for (int j = 0; j < 3; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
                x += width;
                x += marginSmall;
            }
            // 62.5 tall, so this key also covers the spot below it in the next row. That row adds
            // nothing after its three-key group.
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, 62.5, VerticalAlignment.Center, HorizontalAlignment.Center));

            x += 42.7;
            x += 18.2;

            //FOURTH LINE
            x = 0;
            y += height + marginBig;
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 56, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 56;
            x += marginSmall;

            for (int j = 0; j < 11; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
                x += width;
                x += marginSmall;
            }

            // Enter reaches the right edge of the backslash key above (455.9 + 42.7 = 498.6).
            i++;
            Locations.Add(new KeyLayoutRectLocation(70, x, y, 498.6 - x, height, VerticalAlignment.Center, HorizontalAlignment.Center));

            // The right-hand block starts at 632.6, as in the ISO layout.
            x = 632.6;
            for (int j = 0; j < 3; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
                x += width;
                x += marginSmall;
            }

            //FIFTH LINE
            x = 0;
            y += height + marginBig;


            // The ANSI left Shift also covers the place of the ISO key 104.
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 37.7 + marginSmall + width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 37.7 + marginSmall + width;
            x += marginSmall;
            for (int j = 0; j < 10; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
                x += width;
                x += marginSmall;
            }
            // 80.4 wide, so with the 52.6 gap the next key starts at x = 549.9.
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 80.4, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 80.4;

            x += 52.6;
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += width;
            x += 52.6;
            for (int j = 0; j < 3; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
                x += width;
                x += marginSmall;
            }

            // 62.5 tall, reaching into the sixth row. That row's last key ends at 726.6, left of
            // this key at 733.3.
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, 62.5, VerticalAlignment.Center, HorizontalAlignment.Center));


            x += 42.7;
            x += 18.2;

            //SIXTH LINE
            x = 0;
            y += height + marginBig;
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 37.7, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 37.7;
            x += marginSmall;

            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 37.7, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 37.7;
            x += marginSmall;


            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 37.7, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 37.7;
            x += marginSmall;

            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 200.6, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 196.6;
            x += marginSmall;

            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 37.7, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 37.7;
            x += marginSmall;

            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 37.7, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 37.7;
            x += marginSmall;

            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 37.7, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 37.7;
            x += marginSmall;

            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 37.7, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 37.7;

            x += 18.2;
            for (int j = 0; j < 3; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
                x += width;
                x += marginSmall;
            }
            x -= marginSmall;

            x += 18.2;

            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 62.5, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 62.5;
            x += marginSmall;

            Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += width;
            x += marginSmall;
        }
    }
}
