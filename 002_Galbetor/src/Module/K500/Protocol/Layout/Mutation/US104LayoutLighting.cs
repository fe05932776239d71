/*
 * Defines a fixed table of 104 entries, each pairing two integer positions with a one-byte
 * keyboard action. The table is built once, when the class is first used, and is held in a single
 * static set. Nothing in this class reads or changes the set, so callers take it straight from the
 * class. Each entry builds a KeyPosition from two numbers and a KBAction from a one-element byte
 * array. Every KBAction gets the same flag, true.
 */
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyLayout;
using System.Collections.Generic;

namespace Galbetor.Module.K500.Protocol.Layout.Mutation
{
    /// <summary>
    /// Across the entries, the first number covers 0 to 103 exactly once each. The second number is
    /// listed in rising order and runs from 0 to 115, with twelve values unused: 61, 76, 77, 83,
    /// 84, 86, 87, 92, 93, 110, 111 and 114. The two numbers match only up to 31. The next entry
    /// pairs 37 with 32, because 32 to 36 are paired later with 62, 96, 101, 105 and 112. An edit
    /// that reuses a number already present breaks the one-to-one pairing the current table keeps.
    /// </summary>
    public class US104LayoutLighting
    {
        /// <summary>
        /// The field is public, static and not readonly, so every user of the class shares one set.
        /// Any of them may change or replace it, and that change is seen by all later readers.
        /// HashSet does not promise to enumerate in insertion order, so code that walks KeyMatrix
        /// should not depend on the order written below. The set only answers membership for a
        /// whole KeyPosition, so finding an entry by one of its numbers means scanning the set.
        /// Whether two entries count as duplicates depends on KeyPosition's own equality, which
        /// this class does not define.
        /// </summary>
        public static ISet<KeyPosition> KeyMatrix = new HashSet<KeyPosition>()
        {
            new KeyPosition(0,0, new KBAction(new byte[]{ 0x29 },true)),
            new KeyPosition(1,1, new KBAction(new byte[]{ 0x3A },true)),
            new KeyPosition(2,2, new KBAction(new byte[]{ 0x3B },true)),
            new KeyPosition(3,3, new KBAction(new byte[]{ 0x3C },true)),
            new KeyPosition(4,4, new KBAction(new byte[]{ 0x3D },true)),
            new KeyPosition(5,5, new KBAction(new byte[]{ 0x3E },true)),
            new KeyPosition(6,6, new KBAction(new byte[]{ 0x3F },true)),
            new KeyPosition(7,7, new KBAction(new byte[]{ 0x40 },true)),
            new KeyPosition(8,8, new KBAction(new byte[]{ 0x41 },true)),
            new KeyPosition(9,9, new KBAction(new byte[]{ 0x42 },true)),
            new KeyPosition(10,10, new KBAction(new byte[]{ 0x43 },true)),
            new KeyPosition(11,11, new KBAction(new byte[]{ 0x44 },true)),
            new KeyPosition(12,12, new KBAction(new byte[]{ 0x45},true)),
            new KeyPosition(13,13, new KBAction(new byte[]{ 0x46 },true)),
            new KeyPosition(14,14, new KBAction(new byte[]{ 0x47 },true)),
            new KeyPosition(15,15, new KBAction(new byte[]{ 0x48 },true)),
            new KeyPosition(16,16, new KBAction(new byte[]{ 0x35 },true)),
            new KeyPosition(17,17, new KBAction(new byte[]{ 0x1E },true)),
            new KeyPosition(18,18, new KBAction(new byte[]{ 0x1F },true)),
            new KeyPosition(19,19, new KBAction(new byte[]{ 0x20 },true)),
            new KeyPosition(20,20, new KBAction(new byte[]{ 0x21 },true)),
            new KeyPosition(21,21, new KBAction(new byte[]{ 0x22 },true)),
            new KeyPosition(22,22, new KBAction(new byte[]{ 0x23 },true)),
            new KeyPosition(23,23, new KBAction(new byte[]{ 0x24 },true)),
            new KeyPosition(24,24, new KBAction(new byte[]{ 0x25 },true)),
            new KeyPosition(25,25, new KBAction(new byte[]{ 0x26 },true)),
            new KeyPosition(26,26, new KBAction(new byte[]{ 0x27},true)),
            new KeyPosition(27,27, new KBAction(new byte[]{ 0x2D },true)),
            new KeyPosition(28,28, new KBAction(new byte[]{ 0x2E },true)),
            new KeyPosition(29,29, new KBAction(new byte[]{ 0x2A },true)),
            new KeyPosition(30,30, new KBAction(new byte[]{ 0x49 },true)),
            new KeyPosition(31,31, new KBAction(new byte[]{ 0x4A },true)),
            new KeyPosition(37,32, new KBAction(new byte[]{ 0x2B },true)),
            new KeyPosition(38,33, new KBAction(new byte[]{ 0x14 },true)),
            new KeyPosition(39,34, new KBAction(new byte[]{ 0x1A },true)),
            new KeyPosition(40,35, new KBAction(new byte[]{ 0x08 },true)),
            new KeyPosition(41,36, new KBAction(new byte[]{ 0x15 },true)),
            new KeyPosition(42,37, new KBAction(new byte[]{ 0x17 },true)),
            new KeyPosition(43,38, new KBAction(new byte[]{ 0x1C },true)),
            new KeyPosition(44,39, new KBAction(new byte[]{ 0x18 },true)),
            new KeyPosition(45,40, new KBAction(new byte[]{ 0x0C },true)),
            new KeyPosition(46,41, new KBAction(new byte[]{ 0x12 },true)),
            new KeyPosition(47,42, new KBAction(new byte[]{ 0x13 },true)),
            new KeyPosition(48,43, new KBAction(new byte[]{ 0x2F },true)),
            new KeyPosition(49,44, new KBAction(new byte[]{ 0x30 },true)),
            new KeyPosition(50,45, new KBAction(new byte[]{ 0x31},true)),
            new KeyPosition(51,46, new KBAction(new byte[]{ 0x4C },true)),
            new KeyPosition(52,47, new KBAction(new byte[]{ 0x4D },true)),
            new KeyPosition(58,48, new KBAction(new byte[]{ 0x39 },true)),
            new KeyPosition(59,49, new KBAction(new byte[]{ 0x04 },true)),
            new KeyPosition(60,50, new KBAction(new byte[]{ 0x16 },true)),
            new KeyPosition(61,51, new KBAction(new byte[]{ 0x07 },true)),
            new KeyPosition(62,52, new KBAction(new byte[]{ 0x09 },true)),
            new KeyPosition(63,53, new KBAction(new byte[]{ 0x0A },true)),
            new KeyPosition(64,54, new KBAction(new byte[]{ 0x0B },true)),
            new KeyPosition(65,55, new KBAction(new byte[]{ 0x0D },true)),
            new KeyPosition(66,56, new KBAction(new byte[]{ 0x0E },true)),
            new KeyPosition(67,57, new KBAction(new byte[]{ 0x0F},true)),
            new KeyPosition(68,58, new KBAction(new byte[]{ 0x33 },true)),
            new KeyPosition(69,59, new KBAction(new byte[]{ 0x34 },true)),
            new KeyPosition(70,60, new KBAction(new byte[]{ 0x28 },true)),
            new KeyPosition(32,62, new KBAction(new byte[]{ 0x4B },true)),
            new KeyPosition(53,63, new KBAction(new byte[]{ 0x4E },true)),
            new KeyPosition(74,64, new KBAction(new byte[]{ 0xE1},true)),
            new KeyPosition(75,65, new KBAction(new byte[]{ 0x1D },true)),
            new KeyPosition(76,66, new KBAction(new byte[]{ 0x1B },true)),
            new KeyPosition(77,67, new KBAction(new byte[]{ 0x06 },true)),
            new KeyPosition(78,68, new KBAction(new byte[]{ 0x19 },true)),
            new KeyPosition(79,69, new KBAction(new byte[]{ 0x05 },true)),
            new KeyPosition(80,70, new KBAction(new byte[]{ 0x11 },true)),
            new KeyPosition(81,71, new KBAction(new byte[]{ 0x10 },true)),
            new KeyPosition(82,72, new KBAction(new byte[]{ 0x36 },true)),
            new KeyPosition(83,73, new KBAction(new byte[]{ 0x37 },true)),
            new KeyPosition(84,74, new KBAction(new byte[]{ 0x38},true)),
            new KeyPosition(85,75, new KBAction(new byte[]{ 0xE5 },true)),
            new KeyPosition(86,78, new KBAction(new byte[]{ 0x52 },true)),
            new KeyPosition(101,79, new KBAction(new byte[]{ 0x4F },true)),
            new KeyPosition(91,80, new KBAction(new byte[]{ 0xE0 },true)),
            new KeyPosition(92,81, new KBAction(new byte[]{ 0xE3 },true)),
            new KeyPosition(93,82, new KBAction(new byte[]{ 0xE2},true)),
            new KeyPosition(94,85, new KBAction(new byte[]{ 0x2C },true)),
            new KeyPosition(95,88, new KBAction(new byte[]{ 0xE6 },true)),
            new KeyPosition(96,89, new KBAction(new byte[]{ 0xE7 },true)),
            new KeyPosition(97,90, new KBAction(new byte[]{ 0x65 },true)),
            new KeyPosition(98,91, new KBAction(new byte[]{ 0xE4},true)),
            new KeyPosition(99,94, new KBAction(new byte[]{ 0x50 },true)),
            new KeyPosition(100,95, new KBAction(new byte[]{ 0x51},true)),
            new KeyPosition(33,96, new KBAction(new byte[]{ 0x53 },true)),
            new KeyPosition(54,97, new KBAction(new byte[]{ 0x5F },true)),
            new KeyPosition(71,98, new KBAction(new byte[]{ 0x5C },true)),
            new KeyPosition(87,99, new KBAction(new byte[]{ 0x59},true)),
            new KeyPosition(102,100, new KBAction(new byte[]{ 0x62},true)),
            new KeyPosition(34,101, new KBAction(new byte[]{ 0x54 },true)),
            new KeyPosition(55,102, new KBAction(new byte[]{ 0x60 },true)),
            new KeyPosition(72,103, new KBAction(new byte[]{ 0x5D },true)),
            new KeyPosition(88,104, new KBAction(new byte[]{ 0x5A},true)),
            new KeyPosition(35,105, new KBAction(new byte[]{ 0x55 },true)),
            new KeyPosition(56,106, new KBAction(new byte[]{ 0x61 },true)),
            new KeyPosition(73,107, new KBAction(new byte[]{ 0x5E },true)),
            new KeyPosition(89,108, new KBAction(new byte[]{ 0x5B},true)),
            new KeyPosition(103,109, new KBAction(new byte[]{ 0x63},true)),
            new KeyPosition(36,112, new KBAction(new byte[]{ 0x56 },true)),
            new KeyPosition(57,113, new KBAction(new byte[]{ 0x57},true)),
            new KeyPosition(90,115, new KBAction(new byte[]{ 0x58},true))
        };
    }
}
