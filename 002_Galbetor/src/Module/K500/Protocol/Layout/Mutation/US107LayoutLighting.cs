/*
 * Defines a single static lookup table of 107 entries, each pairing two integer indices with a key
 * action that wraps one byte. The table is built once by the static field initializer, before the
 * field is first read, and no method here reads or changes it afterwards. Callers reach it through
 * the class name, so no instance and no call order are needed. Because it is stored as a set, its
 * listing order is only a reading aid and not an order callers can rely on.
 */
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyLayout;
using System.Collections.Generic;

namespace Galbetor.Module.K500.Protocol.Layout.Mutation
{
    /// <summary>
    /// Holds no instance state or behaviour, only the shared table below, so creating an instance
    /// gives access to nothing beyond what the class name already gives.
    /// </summary>
    public class US107LayoutLighting
    {
        /// <summary>
        /// Each entry passes its own new one-element byte array to KBAction. The first integer
        /// takes every value from 0 to 106 exactly once. The second rises strictly down the list
        /// from 0 to 115 and skips 45, 83, 84, 86, 87, 92, 93, 110 and 111, so 116 minus 9 gives
        /// the 107 entries. The two numbers differ from their list position once the first one
        /// jumps: the pair (37, 32) follows (31, 31), and first values 32 to 36 appear later paired
        /// with 62, 96, 101, 105 and 112. Whether two equal-looking entries would collapse into one
        /// depends on KeyPosition's equality. HashSet enumeration order is not guaranteed, so code
        /// should look entries up by value rather than by position.
        /// </summary>
        public static ISet<KeyPosition> KeyMatrix = new HashSet<KeyPosition>() {
                new KeyPosition(0, 0, new KBAction(new byte[] {0x29})),
                new KeyPosition(1, 1, new KBAction(new byte[] {0x3A})),
                new KeyPosition(2, 2, new KBAction(new byte[] {0x3B})),
                new KeyPosition(3, 3, new KBAction(new byte[] {0x3C})),
                new KeyPosition(4, 4, new KBAction(new byte[] {0x3D})),
                new KeyPosition(5, 5, new KBAction(new byte[] {0x3E})),
                new KeyPosition(6, 6, new KBAction(new byte[] {0x3F})),
                new KeyPosition(7, 7, new KBAction(new byte[] {0x40})),
                new KeyPosition(8, 8, new KBAction(new byte[] {0x41})),
                new KeyPosition(9, 9, new KBAction(new byte[] {0x42})),
                new KeyPosition(10, 10, new KBAction(new byte[] {0x43})),
                new KeyPosition(11, 11, new KBAction(new byte[] {0x44})),
                new KeyPosition(12, 12, new KBAction(new byte[] {0x45})),
                new KeyPosition(13, 13, new KBAction(new byte[] {0x46})),
                new KeyPosition(14, 14, new KBAction(new byte[] {0x47})),
                new KeyPosition(15, 15, new KBAction(new byte[] {0x48})),
                new KeyPosition(16, 16, new KBAction(new byte[] {0x35})),
                new KeyPosition(17, 17, new KBAction(new byte[] {0x1E})),
                new KeyPosition(18, 18, new KBAction(new byte[] {0x1F})),
                new KeyPosition(19, 19, new KBAction(new byte[] {0x20})),
                new KeyPosition(20, 20, new KBAction(new byte[] {0x21})),
                new KeyPosition(21, 21, new KBAction(new byte[] {0x22})),
                new KeyPosition(22, 22, new KBAction(new byte[] {0x23})),
                new KeyPosition(23, 23, new KBAction(new byte[] {0x24})),
                new KeyPosition(24, 24, new KBAction(new byte[] {0x25})),
                new KeyPosition(25, 25, new KBAction(new byte[] {0x26})),
                new KeyPosition(26, 26, new KBAction(new byte[] {0x27})),
                new KeyPosition(27, 27, new KBAction(new byte[] {0x2D})),
                new KeyPosition(28, 28, new KBAction(new byte[] {0x2E})),           
                new KeyPosition(29, 29, new KBAction(new byte[] {0x2A})),
                new KeyPosition(30, 30, new KBAction(new byte[] {0x49})),
                new KeyPosition(31, 31, new KBAction(new byte[] {0x4A})),
                new KeyPosition(37, 32, new KBAction(new byte[] {0x2B})),
                new KeyPosition(38, 33, new KBAction(new byte[] {0x14})),
                new KeyPosition(39, 34, new KBAction(new byte[] {0x1A})),
                new KeyPosition(40, 35, new KBAction(new byte[] {0x08})),
                new KeyPosition(41, 36, new KBAction(new byte[] {0x15})),
                new KeyPosition(42, 37, new KBAction(new byte[] {0x17})),
                new KeyPosition(43, 38, new KBAction(new byte[] {0x1C})),
                new KeyPosition(44, 39, new KBAction(new byte[] {0x18})),
                new KeyPosition(45, 40, new KBAction(new byte[] {0x0C})),
                new KeyPosition(46, 41, new KBAction(new byte[] {0x12})),
                new KeyPosition(47, 42, new KBAction(new byte[] {0x13})),           
                new KeyPosition(48, 43, new KBAction(new byte[] {0x2F})),
                new KeyPosition(49, 44, new KBAction(new byte[] {0x30})),
                new KeyPosition(51, 46, new KBAction(new byte[] {0x4C})),
                new KeyPosition(52, 47, new KBAction(new byte[] {0x4D})),           
                new KeyPosition(58, 48, new KBAction(new byte[] {0x39})),
                new KeyPosition(59, 49, new KBAction(new byte[] {0x04})),
                new KeyPosition(60, 50, new KBAction(new byte[] {0x16})),
                new KeyPosition(61, 51, new KBAction(new byte[] {0x07})),
                new KeyPosition(62, 52, new KBAction(new byte[] {0x09})),
                new KeyPosition(63, 53, new KBAction(new byte[] {0x0A})),
                new KeyPosition(64, 54, new KBAction(new byte[] {0x0B})),
                new KeyPosition(65, 55, new KBAction(new byte[] {0x0D})),
                new KeyPosition(66, 56, new KBAction(new byte[] {0x0E})),
                new KeyPosition(67, 57, new KBAction(new byte[] {0x0F})),
                new KeyPosition(68, 58, new KBAction(new byte[] {0x33})),
                new KeyPosition(69, 59, new KBAction(new byte[] {0x34})),     
                new KeyPosition(70, 60, new KBAction(new byte[] {0x28})),
                new KeyPosition(50, 61, new KBAction(new byte[] {0x31})),
                new KeyPosition(32, 62, new KBAction(new byte[] {0x4B})),
                new KeyPosition(53, 63, new KBAction(new byte[] {0x4E})),
                new KeyPosition(74, 64, new KBAction(new byte[] {0xE1})),
                new KeyPosition(75, 65, new KBAction(new byte[] {0x1D})),
                new KeyPosition(76, 66, new KBAction(new byte[] {0x1B})),
                new KeyPosition(77, 67, new KBAction(new byte[] {0x06})),
                new KeyPosition(78, 68, new KBAction(new byte[] {0x19})),
                new KeyPosition(79, 69, new KBAction(new byte[] {0x05})),
                new KeyPosition(80, 70, new KBAction(new byte[] {0x11})),
                new KeyPosition(81, 71, new KBAction(new byte[] {0x10})),
                new KeyPosition(82, 72, new KBAction(new byte[] {0x36})),
                new KeyPosition(83, 73, new KBAction(new byte[] {0x37})),
                new KeyPosition(84, 74, new KBAction(new byte[] {0x38})),
                new KeyPosition(85, 75, new KBAction(new byte[] {0xE5})),
                new KeyPosition(104, 76, new KBAction(new byte[] {0x64})),
                new KeyPosition(105, 77, new KBAction(new byte[] {0x87})),
                new KeyPosition(86, 78, new KBAction(new byte[] {0x52})),

                new KeyPosition(101, 79, new KBAction(new byte[] {0x4F})),
               
                new KeyPosition(91, 80, new KBAction(new byte[] {0xE0})),
                new KeyPosition(92, 81, new KBAction(new byte[] {0xE3})),
                new KeyPosition(93, 82, new KBAction(new byte[] {0xE2})),

                new KeyPosition(94, 85, new KBAction(new byte[] {0x2C})),

                new KeyPosition(95, 88, new KBAction(new byte[] {0xE6})),
                new KeyPosition(96, 89, new KBAction(new byte[] {0xE7})),
                new KeyPosition(97, 90, new KBAction(new byte[] {0x65})),
                new KeyPosition(98, 91, new KBAction(new byte[] {0xE4})),

                new KeyPosition(99, 94, new KBAction(new byte[] {0x50})),
                new KeyPosition(100, 95, new KBAction(new byte[] {0x51})),

                new KeyPosition(33, 96, new KBAction(new byte[] {0x53})),
                new KeyPosition(54, 97, new KBAction(new byte[] {0x5F})),
                new KeyPosition(71, 98, new KBAction(new byte[] {0x5C})),
                new KeyPosition(87, 99, new KBAction(new byte[] {0x59})),
                new KeyPosition(102, 100, new KBAction(new byte[] {0x62})),
                
                new KeyPosition(34, 101, new KBAction(new byte[] {0x54})),
                new KeyPosition(55, 102, new KBAction(new byte[] {0x60})),
                new KeyPosition(72, 103, new KBAction(new byte[] {0x5D})),
                new KeyPosition(88, 104, new KBAction(new byte[] {0x5A})),

                new KeyPosition(35, 105, new KBAction(new byte[] {0x55})),
                new KeyPosition(56, 106, new KBAction(new byte[] {0x61})),
                new KeyPosition(73, 107, new KBAction(new byte[] {0x5E})),
                new KeyPosition(89, 108, new KBAction(new byte[] {0x5B})),
                new KeyPosition(103, 109, new KBAction(new byte[] {0x63})),

                new KeyPosition(36, 112, new KBAction(new byte[] {0x56})),
                new KeyPosition(57, 113, new KBAction(new byte[] {0x57})),
                new KeyPosition(106, 114, new KBAction(new byte[] {0x85})),
                new KeyPosition(90, 115, new KBAction(new byte[] {0x58}))
            };
    }
}
