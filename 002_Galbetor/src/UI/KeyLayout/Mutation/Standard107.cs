/*
 * Builds, once, a fixed list of key outlines for a 107-key keyboard drawing, each with an index, a
 * position, a size, alignments and, for one key, a path geometry. The static constructor creates
 * the list and fills it by walking six rows from left to right. A running x cursor moves by key
 * widths and gaps, and y steps down once per row. Most indices come from a counter, but five keys
 * get fixed indices (50, 70, 104, 105, 106) and the counter skips 50 and 70, so indices 0 to 106
 * each appear exactly once while list order follows drawing order.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Galbetor.UI.KeyLayout.Mutation
{
    public class Standard107
    {
        /// <summary>
        /// Holds all 107 entries once the static constructor has run; a position in the list is
        /// drawing order, which differs from the key index for the fixed-index keys.
        /// </summary>
        public static List<IKeyLayoutLocation> Locations;

        static Standard107()
        {
            Locations = new List<IKeyLayoutLocation>();
            GenerateLayout();
        }

        /// <summary>
        /// Appends to Locations rather than replacing it, so a second call would add a duplicate
        /// set of entries on top of the first.
        /// </summary>
        protected static void GenerateLayout()
        {
            // A plain key is 28.8 square and is followed by a 5.2 gap, so each one advances x by
            // 34; wider keys pass their own width and advance x by that width.
            double x = 0, y = 0, width = 28.8, height = 28.8, marginSmall = 5.2, marginBig = 5.2;
            int i = 0;

            //FIRST LINE
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center)); //ESC
            x += width;
            // Worked example: after ESC, x = 28.8 + 26.2 = 55, and after the four keys of this
            // group x = 55 + 4 × 34 = 191.
            x += 26.2;
            for (int j = 0; j < 4; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
                x += width;
                x += marginSmall;
            }
            // Takes back the trailing gap so the next separation is exactly 26.2: x goes 191 →
            // 185.8 → 212 for the next group's first key.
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
            // Row two sits 28.8 + 19.2 = 48 below row one; each later row adds 28.8 + 5.2 = 34,
            // giving y = 82, 116, 150 and 184.
            y += height + 19.2;
            for (int j = 0; j < 13; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));

                x += width;
                x += marginSmall;
            }

            // The 56.6-wide key gets index 29; x moves by its width only, and the 18.2 gap follows
            // on the next line.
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
            // Row three's counter starts at 37 with this 42.7-wide key; the twelve keys after it
            // take 38 to 49.
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 42.7, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 42.7;

            x += marginSmall;
            for (int j = 0; j < 12; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));

                x += width;
                x += marginSmall;
            }

            // Skips index 50 because a key in row four takes 50 explicitly; without the skip, two
            // entries would share that index.
            i++;

            // Height of the shaped key, which spans rows three and four: 28.8 × 2 + 5.2 = 62.8.
            double t_height = height * 2 + marginBig;
            Geometry t_Return = null;
            // Invoke runs the lambda synchronously on the application's UI thread, so t_Return
            // already holds the geometry before the Add below; Application.Current must be set, so
            // the class can only be first touched while a WPF Application exists.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The outline covers the full 42.7 width over the top half and only the part from
                // x = 12.7 to 42.7 over the lower half, then closes back to the origin.
                var poly = new CustomRoundedCornersPolygon.RoundedCornersPolygon
                {
                    Points = new PointCollection
                    {
                        new Point(0, 0),
                        new Point(42.7, 0),
                        new Point(42.7, t_height),
                        new Point(12.7, t_height),
                        new Point(12.7, t_height / 2),
                        new Point(0, t_height / 2),
                    },
                    ArcRoundness = 3d,
                    IsClosed = true
                };
                t_Return = poly.Data;
            });
            // Takes fixed index 70 ahead of the counter, which is at 51 here; row four skips 70 so
            // that no other key reuses it, and this key is centred vertically.
            Locations.Add(new KeyLayoutPathLocation(70, x, y, 42.7, height * 2 + marginBig, t_Return, VerticalAlignment.Center, HorizontalAlignment.Center));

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
            // Unlike the tall keys in row five, this key has the plain 28.8 height; its index is
            // 57.
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));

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

            // Uses index 50, reserved by the skip in row three, while the counter stands at 70.
            Locations.Add(new KeyLayoutRectLocation(50, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += width;
            x += marginSmall;

            // Skips 70, which the shaped key in row three already holds.
            i++;

            x += width;
            // Worked example: x = 61.2 + 11 × 34 + 34 = 469.2; adding 28.8 and 133.4 places this
            // group's first key at x = 631.4.
            x += 133.4;
            for (int j = 0; j < 3; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
                x += width;
                x += marginSmall;
            }
            // Takes fixed index 106 at x = 631.4 + 3 × 34 = 733.4, after the group that takes
            // counter values 71 to 73.
            Locations.Add(new KeyLayoutRectLocation(106, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += width;
            x += marginSmall;

            //FIFTH LINE
            x = 0;
            y += height + marginBig;


            // Row five's counter starts at 74 with this 37.7-wide key.
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 37.7, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 37.7;
            x += marginSmall;

            // Takes fixed index 104 at x = 42.9; the counter never reaches 104 and resumes at 75
            // with the next key.
            Locations.Add(new KeyLayoutRectLocation(104, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += width;
            x += marginSmall;
            for (int j = 0; j < 10; j++)
            {
                Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
                x += width;
                x += marginSmall;
            }
            // Takes fixed index 105 at x = 76.9 + 10 × 34 = 416.9, after the ten counted keys 75
            // to 84.
            Locations.Add(new KeyLayoutRectLocation(105, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += width;
            x += marginSmall;


            // The 46-wide key at x = 450.9 takes index 85, and the single key between the two 52.6
            // gaps takes 86.
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 46, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 46;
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

            // This key is 62.5 tall, so from row five's y = 150 it reaches below row six's y =
            // 184; its index is 90.
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, 62.5, VerticalAlignment.Center, HorizontalAlignment.Center));


            x += 42.7;
            x += 18.2;

            //SIXTH LINE
            x = 0;
            y += height + marginBig;
            // Row six takes counter values 91 to 98 for its eight bottom-row keys, with no skips.
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 37.7, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 37.7;
            x += marginSmall;

            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 37.7, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 37.7;
            x += marginSmall;


            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 37.7, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 37.7;
            x += marginSmall;

            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 194.6, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 197.6;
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

            // The 62.5-wide key takes index 102 and the last key takes 103, so every index from 0
            // to 106 is now present exactly once.
            Locations.Add(new KeyLayoutRectLocation(i++, x, y, 62.5, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += 62.5;
            x += marginSmall;

            Locations.Add(new KeyLayoutRectLocation(i++, x, y, width, height, VerticalAlignment.Center, HorizontalAlignment.Center));
            x += width;
            x += marginSmall;
        }
    }
}
