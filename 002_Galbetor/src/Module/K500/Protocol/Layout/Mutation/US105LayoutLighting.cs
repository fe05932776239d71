/*
 * Holds a fixed lookup table that pairs integer positions with single-byte keyboard actions for
 * the US105 layout lighting. It defines no methods: the only member is one static set, filled by a
 * collection initializer when the class is first used, and it stays in memory for the life of the
 * process. Each entry is a KeyPosition built from two integers and a KBAction. Every KBAction
 * wraps a one-element byte array and passes true as its second argument. Callers read or search
 * the set directly, so the data and the way it is looked up are kept apart.
 */
using System.Collections.Generic;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyAction.Mouse;
using Galbetor.UI.KeyLayout;

namespace Galbetor.Module.K500.Protocol.Layout.Mutation
{
    /// <summary>
    /// The class is never instantiated in this code and has no instance state; all of its data is
    /// the single static field below. Changing an entry here changes what every reader of KeyMatrix
    /// sees, because the set is shared by every caller. Entries are grouped by blank lines in the
    /// source, but the grouping affects only readability, since a HashSet keeps no listing order.
    /// </summary>
    public class US105LayoutLighting
    {
        /// <summary>
        /// In listing order the second KeyPosition argument rises strictly from 0 to 115. It skips
        /// 45, 77, 83, 84, 86, 87, 92, 93, 110, 111 and 114, so no entry carries those values.
        /// Across all entries the first argument takes every integer from 0 to 104 exactly once,
        /// but not in order. For example, 50 is listed after 70 with second argument 61, 32 is
        /// paired with 62, and 104 is paired with 76. A new entry should reuse neither a first
        /// argument already present nor a second argument already taken. Otherwise two entries
        /// would claim the same slot, and whether the set then keeps both depends on how
        /// KeyPosition defines equality. Enumerating the HashSet does not follow the order written
        /// here, so code that needs entries sorted by either number must sort them itself. The
        /// field is public, static and not readonly, so any code can replace it or add and remove
        /// entries at runtime.
        /// </summary>
        public static ISet<KeyPosition> KeyMatrix = new HashSet<KeyPosition>
        {
 
        new KeyPosition (0, 0,new KBAction(new byte[]{ 0x29 },true)),
        new KeyPosition (1, 1,new KBAction(new byte[]{ 0x3A },true)),
        new KeyPosition (2, 2,new KBAction(new byte[]{ 0x3B },true)),
        new KeyPosition (3, 3,new KBAction(new byte[]{ 0x3C },true)),
        new KeyPosition (4, 4,new KBAction(new byte[]{ 0x3D },true)),
        new KeyPosition (5, 5,new KBAction(new byte[]{ 0x3E },true)),
        new KeyPosition (6, 6,new KBAction(new byte[]{ 0x3F },true)),
        new KeyPosition (7, 7,new KBAction(new byte[]{ 0x40 },true)),
        new KeyPosition (8, 8,new KBAction(new byte[]{ 0x41 },true)),
        new KeyPosition (9, 9,new KBAction(new byte[]{ 0x42 },true)),
        new KeyPosition (10, 10,new KBAction(new byte[]{ 0x43 },true)),
        new KeyPosition (11, 11,new KBAction(new byte[]{ 0x44 },true)),
        new KeyPosition (12, 12,new KBAction(new byte[]{ 0x45 },true)),
        new KeyPosition (13, 13,new KBAction(new byte[]{ 0x46 },true)),
        new KeyPosition (14, 14,new KBAction(new byte[]{ 0x47 },true)),
        new KeyPosition (15, 15,new KBAction(new byte[]{ 0x48 },true)),

        new KeyPosition (16, 16,new KBAction(new byte[]{ 0x35 },true)),
        new KeyPosition (17, 17,new KBAction(new byte[]{ 0x1E },true)),
        new KeyPosition (18, 18,new KBAction(new byte[]{ 0x1F },true)),
        new KeyPosition (19, 19,new KBAction(new byte[]{ 0x20 },true)),
        new KeyPosition (20, 20,new KBAction(new byte[]{ 0x21 },true)),
        new KeyPosition (21, 21,new KBAction(new byte[]{ 0x22 },true)),
        new KeyPosition (22, 22,new KBAction(new byte[]{ 0x23 },true)),
        new KeyPosition (23, 23,new KBAction(new byte[]{ 0x24 },true)),
        new KeyPosition (24, 24,new KBAction(new byte[]{ 0x25 },true)),
        new KeyPosition (25, 25,new KBAction(new byte[]{ 0x26 },true)),
        new KeyPosition (26, 26,new KBAction(new byte[]{ 0x27 },true)),
        new KeyPosition (27, 27,new KBAction(new byte[]{ 0x2D },true)),
        new KeyPosition (28, 28,new KBAction(new byte[]{ 0x2E },true)),
        new KeyPosition (29, 29,new KBAction(new byte[]{ 0x2A },true)),
        new KeyPosition (30, 30,new KBAction(new byte[]{ 0x49 },true)),
        new KeyPosition (31, 31,new KBAction(new byte[]{ 0x4A },true)),
        new KeyPosition (37, 32,new KBAction(new byte[]{ 0x2B },true)),
        new KeyPosition (38, 33,new KBAction(new byte[]{ 0x14 },true)),
        new KeyPosition (39, 34,new KBAction(new byte[]{ 0x1A },true)),
        new KeyPosition (40, 35,new KBAction(new byte[]{ 0x08 },true)),
        new KeyPosition (41, 36,new KBAction(new byte[]{ 0x15 },true)),
        new KeyPosition (42, 37,new KBAction(new byte[]{ 0x17 },true)),
        new KeyPosition (43, 38,new KBAction(new byte[]{ 0x1C },true)),
        new KeyPosition (44, 39,new KBAction(new byte[]{ 0x18 },true)),
        new KeyPosition (45, 40,new KBAction(new byte[]{ 0x0C },true)),
        new KeyPosition (46, 41,new KBAction(new byte[]{ 0x12 },true)),
        new KeyPosition (47, 42,new KBAction(new byte[]{ 0x13 },true)),
        new KeyPosition (48, 43,new KBAction(new byte[]{ 0x2F },true)),
        new KeyPosition (49, 44,new KBAction(new byte[]{ 0x30 },true)),

        new KeyPosition (51, 46,new KBAction(new byte[]{ 0x4C },true)),
        new KeyPosition (52, 47,new KBAction(new byte[]{ 0x4D },true)),

        new KeyPosition (58, 48,new KBAction(new byte[]{ 0x39 },true)),
        new KeyPosition (59, 49,new KBAction(new byte[]{ 0x04 },true)),
        new KeyPosition (60, 50,new KBAction(new byte[]{ 0x16 },true)),
        new KeyPosition (61, 51,new KBAction(new byte[]{ 0x07 },true)),
        new KeyPosition (62, 52,new KBAction(new byte[]{ 0x09 },true)),
        new KeyPosition (63, 53,new KBAction(new byte[]{ 0x0A },true)),
        new KeyPosition (64, 54,new KBAction(new byte[]{ 0x0B },true)),
        new KeyPosition (65, 55,new KBAction(new byte[]{ 0x0D },true)),
        new KeyPosition (66, 56,new KBAction(new byte[]{ 0x0E },true)),
        new KeyPosition (67, 57,new KBAction(new byte[]{ 0x0F },true)),
        new KeyPosition (68, 58,new KBAction(new byte[]{ 0x33 },true)),
        new KeyPosition (69, 59,new KBAction(new byte[]{ 0x34 },true)),
        new KeyPosition (70, 60,new KBAction(new byte[]{ 0x28 },true)),
        new KeyPosition (50, 61,new KBAction(new byte[]{ 0x31 },true)),

        new KeyPosition (32, 62,new KBAction(new byte[]{ 0x4B },true)),
        new KeyPosition (53, 63,new KBAction(new byte[]{ 0x4E },true)),

        new KeyPosition (74, 64,new KBAction(new byte[]{ 0xE1 },true)),
        new KeyPosition (75, 65,new KBAction(new byte[]{ 0x1D },true)),
        new KeyPosition (76, 66,new KBAction(new byte[]{ 0x1B },true)),
        new KeyPosition (77, 67,new KBAction(new byte[]{ 0x06 },true)),
        new KeyPosition (78, 68,new KBAction(new byte[]{ 0x19 },true)),
        new KeyPosition (79, 69,new KBAction(new byte[]{ 0x05 },true)),
        new KeyPosition (80, 70,new KBAction(new byte[]{ 0x11 },true)),
        new KeyPosition (81, 71,new KBAction(new byte[]{ 0x10 },true)),
        new KeyPosition (82, 72,new KBAction(new byte[]{ 0x36 },true)),
        new KeyPosition (83, 73,new KBAction(new byte[]{ 0x37 },true)),
        new KeyPosition (84, 74,new KBAction(new byte[]{ 0x38 },true)),
        new KeyPosition (85, 75,new KBAction(new byte[]{ 0xE5 },true)),
        new KeyPosition (104, 76,new KBAction(new byte[]{ 0x64 },true)), // \|
                                                                       
        new KeyPosition (86, 78,new KBAction(new byte[]{ 0x52 },true)),
        new KeyPosition (101, 79,new KBAction(new byte[]{ 0x4F },true)),

        new KeyPosition (91, 80,new KBAction(new byte[]{ 0xE0 },true)),
        new KeyPosition (92, 81,new KBAction(new byte[]{ 0xE3 },true)),
        new KeyPosition (93, 82,new KBAction(new byte[]{ 0xE2 },true)),
        new KeyPosition (94, 85,new KBAction(new byte[]{ 0x2C },true)),
        new KeyPosition (95, 88,new KBAction(new byte[]{ 0xE6 },true)),
        new KeyPosition (96, 89,new KBAction(new byte[]{ 0xE7 },true)),
        new KeyPosition (97, 90,new KBAction(new byte[]{ 0x65 },true)),
        new KeyPosition (98, 91,new KBAction(new byte[]{ 0xE4 },true)),

        new KeyPosition (99, 94,new KBAction(new byte[]{ 0x50 },true)),
        new KeyPosition (100, 95,new KBAction(new byte[]{ 0x51 },true)),

        new KeyPosition (33, 96,new KBAction(new byte[]{ 0x53 },true)),
        new KeyPosition (54, 97,new KBAction(new byte[]{ 0x5F },true)),
        new KeyPosition (71, 98,new KBAction(new byte[]{ 0x5C },true)),
        new KeyPosition (87, 99,new KBAction(new byte[]{ 0x59 },true)),
        new KeyPosition (102,100,new KBAction(new byte[]{ 0x62 },true)),

        new KeyPosition (34, 101,new KBAction(new byte[]{ 0x54 },true)),
        new KeyPosition (55, 102,new KBAction(new byte[]{ 0x60 },true)),
        new KeyPosition (72, 103,new KBAction(new byte[]{ 0x5D },true)),
        new KeyPosition (88, 104,new KBAction(new byte[]{ 0x5A },true)),

        new KeyPosition (35, 105,new KBAction(new byte[]{ 0x55 },true)),
        new KeyPosition (56, 106,new KBAction(new byte[]{ 0x61 },true)),
        new KeyPosition (73, 107,new KBAction(new byte[]{ 0x5E },true)),
        new KeyPosition (89, 108,new KBAction(new byte[]{ 0x5B },true)),
        new KeyPosition (103,109,new KBAction(new byte[]{ 0x63 },true)),
        
        new KeyPosition (36, 112,new KBAction(new byte[]{ 0x56 },true)),
        new KeyPosition (57, 113,new KBAction(new byte[]{ 0x57 },true)),
        new KeyPosition (90, 115,new KBAction(new byte[]{ 0x58 },true)),
        
    };
    }
}
