/*
 * Builds a static list of key positions for a 106-entry keyboard drawing, in which each id from 0
 * to 105 appears exactly once. The static constructor creates Locations and fills it through
 * GenerateLayout. GenerateLayout walks six rows left to right with a running cursor (baseX,
 * baseY): it adds each key at the cursor, then moves the cursor by the key width plus a gap. A
 * counter supplies most ids in the order keys are added, and ids 50, 70, 104 and 105 are written
 * out directly. The counter is bumped past 50 and 70 so that neither is issued twice. One key
 * spanning two rows is an L-shaped path built on the application dispatcher; every other key is a
 * rectangle.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Galbetor.UI.KeyLayout.Mutation
{
	public class Standard106
	{
		/// <summary>
		/// Filled by the static constructor; entries are in drawing order, not id order (id 50 is
		/// added right after id 28, for example).
		/// </summary>
		public static List<IKeyLayoutLocation> Locations;
		static Standard106()
		{
			// The list must exist before GenerateLayout runs, because the generator only appends
			// to it.
			Locations = new List<IKeyLayoutLocation>();
			GenerateLayout();
		}

		/// <summary>
		/// Standard keys are 28.8 by 28.8 with 5.2 between neighbours, so one key step is 34; wider
		/// fixed gaps (26.2, 18.2, 52.6, 173.4) separate key groups. Rows land at y = 0, 48, 82,
		/// 116, 150 and 184: the first row step adds a 19.2 gap, the others the standard 5.2.
		/// </summary>
		protected static void GenerateLayout()
		{
			double baseX = 0;
			double baseY = 0;

			double std_xw = 28.8;
			double std_yw = 28.8;

			double std_xm = 5.2;
			double std_ym = 5.2;

			// Counter for the ids of keys added in sequence; after the last key it stands at 104,
			// the first of the fixed ids used in the bottom row.
			int ledId = 0;
			// ESC-ROW
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += std_xw;

			//BEFORE BLOCK 1
			baseX += 26.2d;

			// BLOCK 1
			for (int i = 0; i < 4; i++)
			{
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}
			// Each loop leaves a trailing 5.2 gap after its last key; removing it makes the next
			// group gap start at the key's right edge. Traced: block 1 starts at 55 (28.8 + 26.2)
			// and ends at 191, drops to 185.8, and block 2 starts at 212.
			baseX -= std_xm;

			//BEFORE BLOCK 2
			baseX += 26.2d;

			// BLOCK 2
			for (int i = 0; i < 4; i++)
			{
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}
			baseX -= std_xm;

			//BEFORE BLOCK 3
			baseX += 26.2d;

			// BLOCK 3
			for (int i = 0; i < 4; i++)
			{
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}
			baseX -= std_xm;

			//BEFORE BLOCK 4
			baseX += 18.2d;
			// BLOCK 4
			for (int i = 0; i < 3; i++)
			{
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}

			//NEW LINE 2
			baseX = 0d; baseY += std_yw + 19.2d;
			// ROW 2
			for (int i = 0; i < 13; i++)
			{
				// Ids 16 to 28 at x = 0, 34, … 408, leaving the cursor at 442.
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}
			//backslash ansi
			Locations.Add(new KeyLayoutRectLocation(50, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			// The key above uses the fixed id 50 without advancing the counter; the counter steps
			// over 50 later, at the first phantom bump.
			baseX += std_xw;
			baseX += std_xm;

			// BEFORE DEL
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			// Key width plus an 18.2 group gap, so the next group starts at 476 + 47 = 523.
			baseX += std_xw + 18.2d;

			// BEFORE BLOCK 4
			for (int i = 0; i < 3; i++)
			{
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}
			baseX -= std_xm;
			baseX += 18.2d;
			//NUMPAD ROW
			for (int i = 0; i < 4; i++)
			{
				// Ids 33 to 36 at x = 638, 672, 706 and 740.
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}

			//NEW LINE 3
			baseX = 0d; baseY += std_yw + std_ym;
			//CAPSLOCK
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, 42.7d, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			// The 42.7-wide key shifts the row: the 12 keys that follow (ids 38 to 49) start at
			// 47.9 and leave the cursor at 455.9.
			baseX += 42.7d; baseX += std_xm;
			// ROW 3
			for (int i = 0; i < 12; i++)
			{
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}

			// ENTER
			ledId++; // enter phantom
			{
				// The counter was just moved from 50 to 51 because id 50 is taken in row 2; this
				// two-row key takes the fixed id 70 instead. ay = 2 × 28.8 + 5.2 = 62.8, two key
				// heights plus the gap between rows.
				double ay = std_yw * 2 + std_ym;
				Geometry path1 = null;
				// Dispatcher.Invoke runs the delegate on the application's dispatcher thread and
				// returns only after it finishes, so path1 is set before the location below is
				// built.
				Application.Current.Dispatcher.Invoke(delegate
				{
					var geometry = new CustomRoundedCornersPolygon.RoundedCornersPolygon
					{
						Points = new PointCollection { new Point(19.7, 0), new Point(68.7, 0), new Point(68.7, ay), new Point(0, ay), new Point(0, ay / 2), new Point(19.7, ay / 2) },
						ArcRoundness = 3.0,
						IsClosed = true
					};
					// The outline is a 49-wide upper half from x 19.7 to 68.7 over a full
					// 68.7-wide lower half; only the resulting Data geometry is kept.
					path1 = geometry.Data;
				});


				// The box is shifted left by 19.7 so that the narrow upper half starts at the
				// cursor (455.9) and the wider lower half reaches back to 436.2 in the row below.
				var keyLayoutPathLocation = new KeyLayoutPathLocation(70, baseX - 19.7, baseY, 68.7, (std_yw * 2) + std_ym, path1, VerticalAlignment.Center, HorizontalAlignment.Center);




				Locations.Add(keyLayoutPathLocation);
			}

			// Advance by the 49 width of the upper half plus the 18.2 group gap: 455.9 + 67.2 =
			// 523.1.
			baseX += 49;
			baseX += 18.2;
			// BEFORE BLOCK 5
			for (int i = 0; i < 3; i++)
			{
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}
			baseX -= std_xm;
			baseX += 18.2d;
			// BEFORE BLOCK 6
			for (int i = 0; i < 3; i++)
			{
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}
			// This key is 62.5 high and covers the next row too; row 4's last block ends at 734.2,
			// before this key's x of 740.1.
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, 62.5, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += 42.7; baseX += 18.2d;

			//NEW LINE 4
			baseX = 0d; baseY += std_yw + std_ym;

			//LSHFT
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, 56d, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += 56d; baseX += std_xm;

			//BEFORE ARROW UP
			for (int i = 0; i < 11; i++) // low 11
			{
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}

			// Skips id 70, which the two-row key already holds, so the block below gets 71 to 73.
			ledId++; // enter phantom

			baseX += std_xw;
			// One key width plus 173.4 of empty space: 435.2 + 28.8 + 173.4 = 637.4.
			baseX += 173.4d;

			// BEFORE BLOCK 7
			for (int i = 0; i < 3; i++)
			{
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}

			//NEW LINE 5
			baseX = 0d; baseY += std_yw + std_ym;
			//LEFT CTRL
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, 76.4d, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			// Ids 75 to 84 follow from x 81.6, leaving the cursor at 421.6.
			baseX += 76.4d; baseX += std_xm;

			//BEFORE WINDOWS LEFT
			for (int i = 0; i < 10; i++) // low 10
			{
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}

			// ALT GR
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, 81.4d, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			// Fixed 52.6 gaps on both sides of the next key (id 86) replace the standard 5.2; that
			// key lands at 555.6.
			baseX += 81.4d; baseX += 52.6d;
			// Keyboard key
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += std_xw; baseX += 52.6d;
			// BEFORE ARROW LEFT
			for (int i = 0; i < 3; i++) // low 10
			{
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}

			// ENTER

			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, 62.5, VerticalAlignment.Center, HorizontalAlignment.Center));
			// The key above is the second 62.5-high key, at x 739, and reaches into the bottom
			// row.
			baseX += 42.7; baseX += 18.2d;


			//NEW LINE 6
			baseX = 0d; baseY += std_yw + std_ym;
			//LEFT CTRL
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, 37.7, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			// The bottom row opens with three 37.7-wide keys (ids 91 to 93), then fixed id 104,
			// the space bar and fixed id 105.
			baseX += 37.7d; baseX += std_xm;
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, 37.7, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += 37.7d; baseX += std_xm;
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, 37.7, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += 37.7d; baseX += std_xm;
			Locations.Add(new KeyLayoutRectLocation(104, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			// Fixed id 104 does not advance the counter, so the space bar gets 94.
			baseX += std_xw; baseX += std_xm;
			// Sized so that key 104, the space bar and key 105 with their gaps cover 202.6: 202.6
			// − 57.6 − 10.4 = 134.6, and 28.8 + 5.2 + 134.6 + 5.2 + 28.8 = 202.6.
			double space_length = 202.6d - (std_xw * 2) - (2 * std_xm);

			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, space_length, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += space_length; baseX += std_xm;


			// Fixed id 105 sits at 302.5; the four 37.7-wide keys after it take ids 95 to 98.
			Locations.Add(new KeyLayoutRectLocation(105, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += std_xw; baseX += std_xm;

			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, 37.7, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += 37.7d; baseX += std_xm;
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, 37.7, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += 37.7d; baseX += std_xm;
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, 37.7, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += 37.7d; baseX += std_xm;
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, 37.7, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += 37.7d; baseX += 18.2d;

			for (int i = 0; i < 3; i++)
			{
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}
			baseX -= std_xm;
			baseX += 18.2d;
			//LEFT ARROW BOT
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, 62.5d, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			// The 62.5-wide key above starts at 636.1 with id 102; the last key, id 103, follows
			// at 703.8.
			baseX += 62.5d; baseX += std_xm;
			//ARROW DOWN
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += std_xw; baseX += std_xm;
		}
	}
}
