/*
 * Builds one fixed lookup table that pairs two integer indices with a one-byte action value, and
 * exposes it as a shared static set. Nothing in the class reads or changes the table after it is
 * built. Any mapping between the two indices, and any use of the action bytes, happens in the code
 * that reads KeyMatrix. Every entry is built the same way: a KeyPosition from two integers, and a
 * KBAction from a one-element byte array and the flag true. The entries therefore differ only in
 * their three numbers, so a change to the table is a change to those numbers.
 */
using System.Collections.Generic;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyLayout;

namespace Galbetor.Module.K500.Protocol.Layout.Mutation
{
    /// <summary>
    /// Serves only as a holder for the static table. It declares no constructor logic, instance
    /// state or methods, so callers reach the data through the type name and never need an
    /// instance. Because the set is created by a static field initializer, it is already built by
    /// the time KeyMatrix is first read. The set is a plain HashSet held in a public static field,
    /// so any changes a caller makes to it are seen by every other reader in the process.
    /// </summary>
    public class US108LayoutLighting
    {
        /// <summary>
        /// The 108 entries use each first index from 0 to 107 exactly once. The second index is
        /// listed in rising order from 0 to 115 and skips 45, 76, 84, 86, 92, 93, 110 and 114. The
        /// two indices are equal up to the entry (31, 31), then part at (37, 32) and (38, 33).
        /// Later pairs such as (104, 61), (32, 62) and (50, 111) jump in the first index. Whether
        /// HashSet treats two entries as duplicates depends on how KeyPosition defines equality.
        /// Enumeration is also not guaranteed to follow the listed order.
        /// </summary>
        public static ISet<KeyPosition> KeyMatrix = new HashSet<KeyPosition>
        {
            new KeyPosition(0, 0, new KBAction(new byte[]{41}, true)),
			new KeyPosition(1, 1, new KBAction(new byte[]{58}, true)),
			new KeyPosition(2, 2, new KBAction(new byte[]{59}, true)),
			new KeyPosition(3, 3, new KBAction(new byte[]{60}, true)),
			new KeyPosition(4, 4, new KBAction(new byte[]{61}, true)),
			new KeyPosition(5, 5, new KBAction(new byte[]{62}, true)),
			new KeyPosition(6, 6, new KBAction(new byte[]{63}, true)),
			new KeyPosition(7, 7, new KBAction(new byte[]{64}, true)),
			new KeyPosition(8, 8, new KBAction(new byte[]{65}, true)),
			new KeyPosition(9, 9, new KBAction(new byte[]{66}, true)),
			new KeyPosition(10, 10, new KBAction(new byte[]{67}, true)),
			new KeyPosition(11, 11, new KBAction(new byte[]{68}, true)),
			new KeyPosition(12, 12, new KBAction(new byte[]{69}, true)),
			new KeyPosition(13, 13, new KBAction(new byte[]{70}, true)),
			new KeyPosition(14, 14, new KBAction(new byte[]{71}, true)),
			new KeyPosition(15, 15, new KBAction(new byte[]{72}, true)),
			new KeyPosition(16, 16, new KBAction(new byte[]{53}, true)),
			new KeyPosition(17, 17, new KBAction(new byte[]{30}, true)),
			new KeyPosition(18, 18, new KBAction(new byte[]{31}, true)),
			new KeyPosition(19, 19, new KBAction(new byte[]{32}, true)),
			new KeyPosition(20, 20, new KBAction(new byte[]{33}, true)),
			new KeyPosition(21, 21, new KBAction(new byte[]{34}, true)),
			new KeyPosition(22, 22, new KBAction(new byte[]{35}, true)),
			new KeyPosition(23, 23, new KBAction(new byte[]{36}, true)),
			new KeyPosition(24, 24, new KBAction(new byte[]{37}, true)),
			new KeyPosition(25, 25, new KBAction(new byte[]{38}, true)),
			new KeyPosition(26, 26, new KBAction(new byte[]{39}, true)),
			new KeyPosition(27, 27, new KBAction(new byte[]{45}, true)),
			new KeyPosition(28, 28, new KBAction(new byte[]{46}, true)),
			new KeyPosition(29, 29, new KBAction(new byte[]{42}, true)),
			new KeyPosition(30, 30, new KBAction(new byte[]{73}, true)),
			new KeyPosition(31, 31, new KBAction(new byte[]{74}, true)),
			new KeyPosition(37, 32, new KBAction(new byte[]{43}, true)),
			new KeyPosition(38, 33, new KBAction(new byte[]{20}, true)),
			new KeyPosition(39, 34, new KBAction(new byte[]{26}, true)),
			new KeyPosition(40, 35, new KBAction(new byte[]{8}, true)),
			new KeyPosition(41, 36, new KBAction(new byte[]{21}, true)),
			new KeyPosition(42, 37, new KBAction(new byte[]{23}, true)),
			new KeyPosition(43, 38, new KBAction(new byte[]{28}, true)),
			new KeyPosition(44, 39, new KBAction(new byte[]{24}, true)),
			new KeyPosition(45, 40, new KBAction(new byte[]{12}, true)),
			new KeyPosition(46, 41, new KBAction(new byte[]{18}, true)),
			new KeyPosition(47, 42, new KBAction(new byte[]{19}, true)),
			new KeyPosition(48, 43, new KBAction(new byte[]{47}, true)),
			new KeyPosition(49, 44, new KBAction(new byte[]{48}, true)),
			new KeyPosition(51, 46, new KBAction(new byte[]{76}, true)),
			new KeyPosition(52, 47, new KBAction(new byte[]{77}, true)),
			new KeyPosition(58, 48, new KBAction(new byte[]{57}, true)),
			new KeyPosition(59, 49, new KBAction(new byte[]{4}, true)),
			new KeyPosition(60, 50, new KBAction(new byte[]{22}, true)),
			new KeyPosition(61, 51, new KBAction(new byte[]{7}, true)),
			new KeyPosition(62, 52, new KBAction(new byte[]{9}, true)),
			new KeyPosition(63, 53, new KBAction(new byte[]{10}, true)),
			new KeyPosition(64, 54, new KBAction(new byte[]{11}, true)),
			new KeyPosition(65, 55, new KBAction(new byte[]{13}, true)),
			new KeyPosition(66, 56, new KBAction(new byte[]{14}, true)),
			new KeyPosition(67, 57, new KBAction(new byte[]{15}, true)),
			new KeyPosition(68, 58, new KBAction(new byte[]{51}, true)),
			new KeyPosition(69, 59, new KBAction(new byte[]{52}, true)),
			new KeyPosition(70, 60, new KBAction(new byte[]{40}, true)),
			new KeyPosition(104, 61, new KBAction(new byte[]{50}, true)),
			new KeyPosition(32, 62, new KBAction(new byte[]{75}, true)),
			new KeyPosition(53, 63, new KBAction(new byte[]{78}, true)),
			new KeyPosition(74, 64, new KBAction(new byte[]{225}, true)),
			new KeyPosition(75, 65, new KBAction(new byte[]{29}, true)),
			new KeyPosition(76, 66, new KBAction(new byte[]{27}, true)),
			new KeyPosition(77, 67, new KBAction(new byte[]{6}, true)),
			new KeyPosition(78, 68, new KBAction(new byte[]{25}, true)),
			new KeyPosition(79, 69, new KBAction(new byte[]{5}, true)),
			new KeyPosition(80, 70, new KBAction(new byte[]{17}, true)),
			new KeyPosition(81, 71, new KBAction(new byte[]{16}, true)),
			new KeyPosition(82, 72, new KBAction(new byte[]{54}, true)),
			new KeyPosition(83, 73, new KBAction(new byte[]{55}, true)),
			new KeyPosition(84, 74, new KBAction(new byte[]{56}, true)),
			new KeyPosition(85, 75, new KBAction(new byte[]{229}, true)),
			new KeyPosition(107, 77, new KBAction(new byte[]{135}, true)),
			new KeyPosition(86, 78, new KBAction(new byte[]{82}, true)),
			new KeyPosition(101, 79, new KBAction(new byte[]{79}, true)),
			new KeyPosition(91, 80, new KBAction(new byte[]{224}, true)),
			new KeyPosition(92, 81, new KBAction(new byte[]{227}, true)),
			new KeyPosition(93, 82, new KBAction(new byte[]{226}, true)),
			new KeyPosition(105, 83, new KBAction(new byte[]{139}, true)),
			new KeyPosition(94, 85, new KBAction(new byte[]{44}, true)),
			new KeyPosition(106, 87, new KBAction(new byte[]{138}, true)),
			new KeyPosition(95, 88, new KBAction(new byte[]{136}, true)),
			new KeyPosition(96, 89, new KBAction(new byte[]{231}, true)),
			new KeyPosition(97, 90, new KBAction(new byte[]{101}, true)),
			new KeyPosition(98, 91, new KBAction(new byte[]{228}, true)),
			new KeyPosition(99, 94, new KBAction(new byte[]{80}, true)),
			new KeyPosition(100, 95, new KBAction(new byte[]{81}, true)),
			new KeyPosition(33, 96, new KBAction(new byte[]{83}, true)),
			new KeyPosition(54, 97, new KBAction(new byte[]{95}, true)),
			new KeyPosition(71, 98, new KBAction(new byte[]{92}, true)),
			new KeyPosition(87, 99, new KBAction(new byte[]{89}, true)),
			new KeyPosition(102, 100, new KBAction(new byte[]{98}, true)),
			new KeyPosition(34, 101, new KBAction(new byte[]{84}, true)),
			new KeyPosition(55, 102, new KBAction(new byte[]{96}, true)),
			new KeyPosition(72, 103, new KBAction(new byte[]{93}, true)),
			new KeyPosition(88, 104, new KBAction(new byte[]{90}, true)),
			new KeyPosition(35, 105, new KBAction(new byte[]{85}, true)),
			new KeyPosition(56, 106, new KBAction(new byte[]{97}, true)),
			new KeyPosition(73, 107, new KBAction(new byte[]{94}, true)),
			new KeyPosition(89, 108, new KBAction(new byte[]{91}, true)),
			new KeyPosition(103, 109, new KBAction(new byte[]{99}, true)),
			new KeyPosition(50, 111, new KBAction(new byte[]{137}, true)),
			new KeyPosition(36, 112, new KBAction(new byte[]{86}, true)),
			new KeyPosition(57, 113, new KBAction(new byte[]{87}, true)),
			new KeyPosition(90, 115, new KBAction(new byte[]{88}, true))
        };
    }
}
