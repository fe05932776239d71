/*
 * Builds a static list of key positions for a 108-entry keyboard drawing, in which each id from 0
 * to 107 appears exactly once. The static constructor creates Locations and fills it through
 * GenerateLayout. GenerateLayout walks six rows with a running cursor, adding each key at the
 * cursor and then moving by the key width plus a gap. A counter supplies most ids in add order;
 * ids 50, 70 and 104 to 107 are written out directly, and the counter is bumped past 50 and 70.
 * Compared with Standard106, the two-row key has another outline, row 4 gains key 104, and row 5
 * gains key 107 beside a narrower 48-wide key. The bottom row places 105 and 106 around the space
 * bar.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Galbetor.UI.KeyLayout.Mutation
{
	public class Standard108
	{
		/// <summary>
		/// Filled by the static constructor in drawing order; ids are not sorted (fixed id 104 is
		/// added in row 4, before the counter reaches 71).
		/// </summary>
		public static List<IKeyLayoutLocation> Locations;
		static Standard108()
		{
			// Created first because GenerateLayout only appends.
			Locations = new List<IKeyLayoutLocation>();
			GenerateLayout();
		}

		/// <summary>
		/// Standard keys are 28.8 square with 5.2 between them (a 34 step); groups are separated by
		/// wider fixed gaps. Rows sit at y = 0, 48, 82, 116, 150 and 184, the first row step
		/// including a 19.2 gap instead of 5.2.
		/// </summary>
		protected static void GenerateLayout()
		{
			double baseX = 0;
			double baseY = 0;

			double std_xw = 28.8;
			double std_yw = 28.8;

			double std_xm = 5.2;
			double std_ym = 5.2;

			// Sequential id counter; it finishes at 104 after the last key, while ids 104 to 107
			// are placed directly elsewhere.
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
			// Undo the 5.2 gap the loop leaves after its last key, so the 26.2 group gap is
			// measured from the key edge: 191 − 5.2 + 26.2 = 212 for block 2.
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
				// Ids 16 to 28 across x = 0 to 408.
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}
			//backslash ansi
			Locations.Add(new KeyLayoutRectLocation(50, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			// The key above carries fixed id 50, which the counter skips later at the first
			// phantom bump.
			baseX += std_xw;
			baseX += std_xm;

			// BEFORE DEL
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			// Width plus an 18.2 group gap: 476 + 47 = 523.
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
				// Ids 33 to 36 from x 638.
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}

			//NEW LINE 3
			baseX = 0d; baseY += std_yw + std_ym;
			//CAPSLOCK
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, 42.7d, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			// After the 42.7-wide key, the 12 keys with ids 38 to 49 start at 47.9 and end with
			// the cursor at 455.9.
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
				// The counter has just skipped 50 (taken in row 2), and this two-row key uses the
				// fixed id 70. ay = 2 × 28.8 + 5.2 = 62.8.
				double ay = std_yw * 2 + std_ym;
				Geometry path1 = null;
				// Invoke blocks until the delegate has run on the dispatcher thread, so path1
				// holds the geometry when the location is constructed.
				Application.Current.Dispatcher.Invoke(delegate
				{
					var geometry = new CustomRoundedCornersPolygon.RoundedCornersPolygon
					{
						Points = new PointCollection { new Point(0, 0), new Point(47.7, 0), new Point(47.7, ay), new Point(12.7, ay), new Point(12.7, ay / 2), new Point(0, ay / 2) },
						ArcRoundness = 3.0,
						IsClosed = true
					};
					// The outline is a 47.7-wide upper half over a lower half that runs only from
					// x 12.7 to 47.7 (35 wide); only its Data geometry is used.
					path1 = geometry.Data;
				});


				// Unlike the 106 layout, there is no left shift: the box starts at the cursor,
				// 455.9, and is 49.7 wide, 2 more than the polygon.
				var keyLayoutPathLocation = new KeyLayoutPathLocation(70, baseX, baseY, 49.7d, std_yw * 2 + std_ym, path1, VerticalAlignment.Center, HorizontalAlignment.Center);




				Locations.Add(keyLayoutPathLocation);
			}

			// The cursor moves by the box width plus the group gap: 455.9 + 49.7 + 18.2 = 523.8.
			baseX += 49.7;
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
			// This key is 62.5 high and spans into row 4, at x 740.8, right of row 4's last block.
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


			// works right shift higher part
			Locations.Add(new KeyLayoutRectLocation(104, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			// The key above takes fixed id 104 at x 435.2 without using the counter, and the
			// cursor steps to 469.2.
			baseX += std_xw; baseX += std_xm;

			// Skip id 70 (already held by the two-row key), so the counter moves to 71.
			ledId++; // enter phantom
			baseX += std_xw;
			// One key width plus 140.4 of space: 469.2 + 28.8 + 140.4 = 638.4, where ids 71 to 73
			// start.
			baseX += 140.4d;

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
			// The 76.4-wide key is followed by ids 75 to 84 from x 81.6, ending at 421.6.
			baseX += 76.4d; baseX += std_xm;

			//BEFORE WINDOWS LEFT
			for (int i = 0; i < 10; i++) // low 10
			{
				Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
				baseX += std_xw; baseX += std_xm;
			}

			// 104 key
			Locations.Add(new KeyLayoutRectLocation(107, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			// The key above has fixed id 107 at 421.6; with the 48-wide key after it, the pair
			// covers 28.8 + 5.2 + 48 = 82.
			baseX += std_xw; baseX += std_xm;

			// ALT GR
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, 48d, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			// Fixed 52.6 gaps on both sides of key 86, which lands at 556.2.
			baseX += 48d; baseX += 52.6d;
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
			// The key above is 62.5 high at x 739.6 and reaches into the bottom row.
			baseX += 42.7; baseX += 18.2d;


			//NEW LINE 6
			baseX = 0d; baseY += std_yw + std_ym;
			//LEFT CTRL
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, 37.7, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			// Three 37.7-wide keys take ids 91 to 93, leaving the cursor at 128.7 for fixed id
			// 105.
			baseX += 37.7d; baseX += std_xm;
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, 37.7, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += 37.7d; baseX += std_xm;
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, 37.7, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += 37.7d; baseX += std_xm;
			// Here the space bar sits between fixed ids 105 and 106, because 104 was used in row
			// 4.
			Locations.Add(new KeyLayoutRectLocation(105, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += std_xw; baseX += std_xm;
			// 202.6 − 2 × 28.8 − 2 × 5.2 = 134.6, so key 105, both gaps, the space bar and key 106
			// span exactly 202.6.
			double space_length = 202.6d - (std_xw * 2) - (2 * std_xm);

			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, space_length, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += space_length; baseX += std_xm;


			// Fixed id 106 at 302.5; the four following 37.7-wide keys take 95 to 98 because the
			// fixed ids never advance the counter.
			Locations.Add(new KeyLayoutRectLocation(106, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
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
			// The 62.5-wide key above has id 102 at 636.1, and the final key, id 103, is placed at
			// 703.8.
			baseX += 62.5d; baseX += std_xm;
			//ARROW DOWN
			Locations.Add(new KeyLayoutRectLocation(ledId++, baseX, baseY, std_xw, std_yw, VerticalAlignment.Center, HorizontalAlignment.Center));
			baseX += std_xw; baseX += std_xm;
		}
	}
}
