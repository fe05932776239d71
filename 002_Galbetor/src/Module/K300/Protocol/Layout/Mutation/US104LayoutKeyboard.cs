/*
 * Builds one static table that pairs keyboard positions with key actions. Each entry is a
 * KeyPosition made from two integers and an action. The first 104 entries carry first numbers 0
 * through 103, in order and without gaps, and each wraps a KBAction built from a single byte with
 * mutation set to true. The last eight entries use -1 as the first number and take an existing
 * action from KeyboardActionTable instead of a raw byte. The set is filled by the static field
 * initializer before the class is first used, and the class holds no other state.
 */
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyLayout;
using System.Collections.Generic;

namespace Galbetor.Module.K300.Protocol.Layout.Mutation
{
	/// <summary>
	/// KeyMatrix is public, static and not readonly, so any code can reassign the field or add and
	/// remove entries, and every reader sees the change. The collection initializer calls
	/// HashSet.Add for each entry and ignores its result. Whether two entries count as duplicates
	/// is decided by KeyPosition's equality and hash code. Every -1 entry repeats a second number
	/// already used above. For example, 47 appears at index 39 and again with GameMode, and 103
	/// appears at index 75 and again with VolMute. If that equality looks only at the second
	/// number, the later entry is silently left out of the set.
	/// </summary>
	internal class US104LayoutKeyboard
	{
		/// <summary>
		/// Key matrix for US 104 layout keyboard.
		/// </summary>
		public static ISet<KeyPosition> KeyMatrix = new HashSet<KeyPosition>
		{
			new KeyPosition(0, 23, new KBAction(new byte[] { 0x29 }, mutation: true)),
			new KeyPosition(1, 14, new KBAction(new byte[] { 0x3a }, mutation: true)),
			new KeyPosition(2, 38, new KBAction(new byte[] { 0x3b }, mutation: true)),
			new KeyPosition(3, 126, new KBAction(new byte[] { 0x3c }, mutation: true)),
			new KeyPosition(4, 86, new KBAction(new byte[] { 0x3d }, mutation: true)),
			new KeyPosition(5, 13, new KBAction(new byte[] { 0x3e }, mutation: true)),
			new KeyPosition(6, 37, new KBAction(new byte[] { 0x3f }, mutation: true)),
			new KeyPosition(7, 61, new KBAction(new byte[] { 0x40 }, mutation: true)),
			new KeyPosition(8, 69, new KBAction(new byte[] { 0x41 }, mutation: true)),
			new KeyPosition(9, 77, new KBAction(new byte[] { 0x42 }, mutation: true)),
			new KeyPosition(10, 53, new KBAction(new byte[] { 0x43 }, mutation: true)),
			new KeyPosition(11, 45, new KBAction(new byte[] { 0x44 }, mutation: true)),
			new KeyPosition(12, 29, new KBAction(new byte[] { 0x45 }, mutation: true)),
			new KeyPosition(13, 44, new KBAction(new byte[] { 0x46 }, mutation: true)),
			new KeyPosition(14, 28, new KBAction(new byte[] { 0x47 }, mutation: true)),
			new KeyPosition(15, 27, new KBAction(new byte[] { 0x48 }, mutation: true)),
			new KeyPosition(16, 62, new KBAction(new byte[] { 0x35 }, mutation: true)),
			new KeyPosition(17, 7, new KBAction(new byte[] { 0x1E }, mutation: true)),
			new KeyPosition(18, 95, new KBAction(new byte[] { 0x1F }, mutation: true)),
			new KeyPosition(19, 150, new KBAction(new byte[] { 0x20 }, mutation: true)),
			new KeyPosition(20, 127, new KBAction(new byte[] { 0x21 }, mutation: true)),
			new KeyPosition(21, 110, new KBAction(new byte[] { 0x22 }, mutation: true)),
			new KeyPosition(22, 118, new KBAction(new byte[] { 0x23 }, mutation: true)),
			new KeyPosition(23, 58, new KBAction(new byte[] { 0x24 }, mutation: true)),
			new KeyPosition(24, 66, new KBAction(new byte[] { 0x25 }, mutation: true)),
			new KeyPosition(25, 74, new KBAction(new byte[] { 0x26 }, mutation: true)),
			new KeyPosition(26, 50, new KBAction(new byte[] { 0x27 }, mutation: true)),
			new KeyPosition(27, 70, new KBAction(new byte[] { 0x2D }, mutation: true)),
			new KeyPosition(28, 78, new KBAction(new byte[] { 0x2E }, mutation: true)),
			new KeyPosition(29, 46, new KBAction(new byte[] { 0x2A }, mutation: true)),
			new KeyPosition(30, 65, new KBAction(new byte[] { 0x49 }, mutation: true)),
			new KeyPosition(31, 43, new KBAction(new byte[] { 0x4A }, mutation: true)),
			new KeyPosition(32, 26, new KBAction(new byte[] { 0x4B }, mutation: true)),
			new KeyPosition(33, 92, new KBAction(new byte[] { 0x53 }, mutation: true)),
			new KeyPosition(34, 108, new KBAction(new byte[] { 0x54 }, mutation: true)),
			new KeyPosition(35, 116, new KBAction(new byte[] { 0x55 }, mutation: true)),
			new KeyPosition(36, 124, new KBAction(new byte[] { 0x56 }, mutation: true)),
			new KeyPosition(37, 63, new KBAction(new byte[] { 0x2B }, mutation: true)),
			new KeyPosition(38, 55, new KBAction(new byte[] { 0x14 }, mutation: true)),
			new KeyPosition(39, 47, new KBAction(new byte[] { 0x1A }, mutation: true)),
			new KeyPosition(40, 31, new KBAction(new byte[] { 0x08 }, mutation: true)),
			new KeyPosition(41, 119, new KBAction(new byte[] { 0x15 }, mutation: true)),
			new KeyPosition(42, 134, new KBAction(new byte[] { 0x17 }, mutation: true)),
			new KeyPosition(43, 60, new KBAction(new byte[] { 0x1C }, mutation: true)),
			new KeyPosition(44, 68, new KBAction(new byte[] { 0x18 }, mutation: true)),
			new KeyPosition(45, 76, new KBAction(new byte[] { 0x0C }, mutation: true)),
			new KeyPosition(46, 85, new KBAction(new byte[] { 0x12 }, mutation: true)),
			new KeyPosition(47, 21, new KBAction(new byte[] { 0x13 }, mutation: true)),
			new KeyPosition(48, 67, new KBAction(new byte[] { 0x2F }, mutation: true)),
			new KeyPosition(49, 75, new KBAction(new byte[] { 0x30 }, mutation: true)),
			new KeyPosition(50, 51, new KBAction(new byte[] { 0x31 }, mutation: true)),
			new KeyPosition(51, 42, new KBAction(new byte[] { 0x4C }, mutation: true)),
			new KeyPosition(52, 59, new KBAction(new byte[] { 0x4D }, mutation: true)),
			new KeyPosition(53, 49, new KBAction(new byte[] { 0x4E }, mutation: true)),
			new KeyPosition(54, 91, new KBAction(new byte[] { 0x5f }, mutation: true)),
			new KeyPosition(55, 107, new KBAction(new byte[] { 0x60 }, mutation: true)),
			new KeyPosition(56, 115, new KBAction(new byte[] { 0x61 }, mutation: true)),
			new KeyPosition(57, 123, new KBAction(new byte[] { 0x57 }, mutation: true)),
			new KeyPosition(58, 102, new KBAction(new byte[] { 0x39 }, mutation: true)),
			new KeyPosition(59, 87, new KBAction(new byte[] { 0x04 }, mutation: true)),
			new KeyPosition(60, 71, new KBAction(new byte[] { 0x16 }, mutation: true)),
			new KeyPosition(61, 79, new KBAction(new byte[] { 0x07 }, mutation: true)),
			new KeyPosition(62, 15, new KBAction(new byte[] { 0x09 }, mutation: true)),
			new KeyPosition(63, 158, new KBAction(new byte[] { 0x0A }, mutation: true)),
			new KeyPosition(64, 41, new KBAction(new byte[] { 0x0B }, mutation: true)),
			new KeyPosition(65, 54, new KBAction(new byte[] { 0x0D }, mutation: true)),
			new KeyPosition(66, 22, new KBAction(new byte[] { 0x0E }, mutation: true)),
			new KeyPosition(67, 30, new KBAction(new byte[] { 0x0F }, mutation: true)),
			new KeyPosition(68, 57, new KBAction(new byte[] { 0x33 }, mutation: true)),
			new KeyPosition(69, 73, new KBAction(new byte[] { 0x34 }, mutation: true)),
			new KeyPosition(70, 39, new KBAction(new byte[] { 0x28 }, mutation: true)),
			new KeyPosition(71, 90, new KBAction(new byte[] { 0x5C }, mutation: true)),
			new KeyPosition(72, 106, new KBAction(new byte[] { 0x5D }, mutation: true)),
			new KeyPosition(73, 114, new KBAction(new byte[] { 0x5E }, mutation: true)),
			new KeyPosition(74, 34, new KBAction(new byte[] { 0xE1 }, mutation: true)),
			new KeyPosition(75, 103, new KBAction(new byte[] { 0x1d }, mutation: true)),
			new KeyPosition(76, 143, new KBAction(new byte[] { 0x1b }, mutation: true)),
			new KeyPosition(77, 159, new KBAction(new byte[] { 0x06 }, mutation: true)),
			new KeyPosition(78, 111, new KBAction(new byte[] { 0x19 }, mutation: true)),
			new KeyPosition(79, 142, new KBAction(new byte[] { 0x05 }, mutation: true)),
			new KeyPosition(80, 64, new KBAction(new byte[] { 0x11 }, mutation: true)),
			new KeyPosition(81, 94, new KBAction(new byte[] { 0x10 }, mutation: true)),
			new KeyPosition(82, 40, new KBAction(new byte[] { 0x36 }, mutation: true)),
			new KeyPosition(83, 48, new KBAction(new byte[] { 0x37 }, mutation: true)),
			new KeyPosition(84, 24, new KBAction(new byte[] { 0x38 }, mutation: true)),
			new KeyPosition(85, 138, new KBAction(new byte[] { 0xE5 }, mutation: true)),
			new KeyPosition(86, 149, new KBAction(new byte[] { 0x52 }, mutation: true)),
			new KeyPosition(87, 89, new KBAction(new byte[] { 0x59 }, mutation: true)),
			new KeyPosition(88, 105, new KBAction(new byte[] { 0x5A }, mutation: true)),
			new KeyPosition(89, 113, new KBAction(new byte[] { 0x5B }, mutation: true)),
			new KeyPosition(90, 121, new KBAction(new byte[] { 0x58 }, mutation: true)),
			new KeyPosition(91, 17, new KBAction(new byte[] { 0xe0 }, mutation: true)),
			new KeyPosition(92, 132, new KBAction(new byte[] { 0xe3 }, mutation: true)),
			new KeyPosition(93, 11, new KBAction(new byte[] { 0xe2 }, mutation: true)),
			new KeyPosition(94, 135, new KBAction(new byte[] { 0x2C }, mutation: true)),
			new KeyPosition(95, 99, new KBAction(new byte[] { 0xe6 }, mutation: true)),
			new KeyPosition(96, 4, new KBAction(new byte[] { 0xe7 }, mutation: true)),
			new KeyPosition(97, 151, new KBAction(new byte[] { 101 }, mutation: true)),
			new KeyPosition(98, 153, new KBAction(new byte[] { 0xe4 }, mutation: true)),
			new KeyPosition(99, 148, new KBAction(new byte[] { 0x50 }, mutation: true)),
			new KeyPosition(100, 147, new KBAction(new byte[] { 0x51 }, mutation: true)),
			new KeyPosition(101, 144, new KBAction(new byte[] { 0x4F }, mutation: true)),
			new KeyPosition(102, 104, new KBAction(new byte[] { 0x62 }, mutation: true)),
			new KeyPosition(103, 112, new KBAction(new byte[] { 0x63 }, mutation: true)),
			new KeyPosition(-1, 47, KeyboardActionTable.GameMode),
			new KeyPosition(-1, 55, KeyboardActionTable.PlayPause),
			new KeyPosition(-1, 63, KeyboardActionTable.Backlight),
			new KeyPosition(-1, 71, KeyboardActionTable.PrevTrack),

			new KeyPosition(-1, 79, KeyboardActionTable.NextTrack),
			new KeyPosition(-1, 87, KeyboardActionTable.VolUp),
			new KeyPosition(-1, 95, KeyboardActionTable.VolDown),
			new KeyPosition(-1, 103, KeyboardActionTable.VolMute),
			};

	}
}
