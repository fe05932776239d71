/*
 * Builds one static set that pairs each key with two integer positions and a keyboard action
 * holding a single code byte, with a trailing comment naming the key on each entry. The field
 * initializer fills the set once, when the class is first used; nothing in this class reads or
 * changes it afterwards, so any use of it lies with callers. Entries are listed in rising order of
 * the second number. The first number matches the second only for the first 32 keys and then
 * departs from it, so the two numbers give two different orderings of the same keys.
 */
using System.Collections.Generic;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyLayout;

namespace Galbetor.Module.K300.Protocol.Layout.Mutation
{
    /// <summary>
    /// Has no constructor and no instance members, so it serves only as a holder for the static
    /// KeyMatrix set. An instance can be created, but it carries no data of its own.
    /// </summary>
    public class US107LayoutLighting
    {
        /// <summary>
        /// Every entry has a one-element byte array as its code and true as the action's second
        /// argument. The second number runs from 0 to 115 but skips 45, 83, 84, 86, 87, 92, 93, 110
        /// and 111, so it has gaps if used as an index. The first number departs after home: tab is
        /// (37, 32), and backslash, page up and page down appear as 50, 32 and 53. Enumerating a
        /// HashSet does not promise listing order, so find keys by their numbers. The field is
        /// public, static and not readonly, so any code can change or replace it for the whole
        /// process.
        /// </summary>
        public static ISet<KeyPosition> KeyMatrix = new HashSet<KeyPosition>
            {
                new KeyPosition(0, 0, new KBAction(new byte[] {0x29}, true)), //esc
                new KeyPosition(1, 1, new KBAction(new byte[] {0x3a}, true)), //f1
                new KeyPosition(2, 2, new KBAction(new byte[] {0x3b}, true)), //f2
                new KeyPosition(3, 3, new KBAction(new byte[] {0x3c}, true)), //f3
                new KeyPosition(4, 4, new KBAction(new byte[] {0x3d}, true)), //f4
                new KeyPosition(5, 5, new KBAction(new byte[] {0x3e}, true)), //f5
                new KeyPosition(6, 6, new KBAction(new byte[] {0x3f}, true)), //f6
                new KeyPosition(7, 7, new KBAction(new byte[] {0x40}, true)), //f7
                new KeyPosition(8, 8, new KBAction(new byte[] {0x41}, true)), //f8
                new KeyPosition(9, 9, new KBAction(new byte[] {0x42}, true)), //f9
                new KeyPosition(10, 10, new KBAction(new byte[] {0x43}, true)), //f10
                new KeyPosition(11, 11, new KBAction(new byte[] {0x44}, true)), //f11
                new KeyPosition(12, 12, new KBAction(new byte[] {0x45}, true)), //f12
                new KeyPosition(13, 13, new KBAction(new byte[] {0x46}, true)), //printscreen
                new KeyPosition(14, 14, new KBAction(new byte[] {0x47}, true)), //scroll lock
                new KeyPosition(15, 15, new KBAction(new byte[] {0x48}, true)), //pause
                new KeyPosition(16, 16, new KBAction(new byte[] {0x35}, true)), //~ `
                new KeyPosition(17, 17, new KBAction(new byte[] {0x1e}, true)), // 1
                new KeyPosition(18, 18, new KBAction(new byte[] {0x1f}, true)), // 2
                new KeyPosition(19, 19, new KBAction(new byte[] {0x20}, true)), // 3
                new KeyPosition(20, 20, new KBAction(new byte[] {0x21}, true)), // 4
                new KeyPosition(21, 21, new KBAction(new byte[] {0x22}, true)), // 5
                new KeyPosition(22, 22, new KBAction(new byte[] {0x23}, true)), // 6
                new KeyPosition(23, 23, new KBAction(new byte[] {0x24}, true)), // 7
                new KeyPosition(24, 24, new KBAction(new byte[] {0x25}, true)), // 8
                new KeyPosition(25, 25, new KBAction(new byte[] {0x26}, true)), // 9
                new KeyPosition(26, 26, new KBAction(new byte[] {0x27}, true)), // 0
                new KeyPosition(27, 27, new KBAction(new byte[] {0x2d}, true)), // - _
                new KeyPosition(28, 28, new KBAction(new byte[] {0x2e}, true)), // = +
                new KeyPosition(29, 29, new KBAction(new byte[] {0x2a}, true)), // backspace
                new KeyPosition(30, 30, new KBAction(new byte[] {0x49}, true)), // ins
                new KeyPosition(31, 31, new KBAction(new byte[] {0x4a}, true)), // home
                new KeyPosition(37, 32, new KBAction(new byte[] {0x2b}, true)), // tab
                new KeyPosition(38, 33, new KBAction(new byte[] {0x14}, true)), // q
                new KeyPosition(39, 34, new KBAction(new byte[] {0x1a}, true)), // w
                new KeyPosition(40, 35, new KBAction(new byte[] {0x08}, true)), // e
                new KeyPosition(41, 36, new KBAction(new byte[] {0x15}, true)), // r
                new KeyPosition(42, 37, new KBAction(new byte[] {0x17}, true)), // t
                new KeyPosition(43, 38, new KBAction(new byte[] {0x1c}, true)), // y
                new KeyPosition(44, 39, new KBAction(new byte[] {0x18}, true)), // u
                new KeyPosition(45, 40, new KBAction(new byte[] {0x0c}, true)), // i
                new KeyPosition(46, 41, new KBAction(new byte[] {0x12}, true)), // o
                new KeyPosition(47, 42, new KBAction(new byte[] {0x13}, true)), // p
                new KeyPosition(48, 43, new KBAction(new byte[] {0x2f}, true)), // [ {
                new KeyPosition(49, 44, new KBAction(new byte[] {0x30}, true)), // ] }
                new KeyPosition(51, 46, new KBAction(new byte[] {0x4c}, true)), // del
                new KeyPosition(52, 47, new KBAction(new byte[] {0x4d}, true)), // end
                new KeyPosition(58, 48, new KBAction(new byte[] {0x39}, true)), // caps
                new KeyPosition(59, 49, new KBAction(new byte[] {0x04}, true)), // a
                new KeyPosition(60, 50, new KBAction(new byte[] {0x16}, true)), // s
                new KeyPosition(61, 51, new KBAction(new byte[] {0x07}, true)), // d
                new KeyPosition(62, 52, new KBAction(new byte[] {0x09}, true)), // f
                new KeyPosition(63, 53, new KBAction(new byte[] {0x0a}, true)), // g
                new KeyPosition(64, 54, new KBAction(new byte[] {0x0b}, true)), // h
                new KeyPosition(65, 55, new KBAction(new byte[] {0x0d}, true)), // j
                new KeyPosition(66, 56, new KBAction(new byte[] {0x0e}, true)), // k
                new KeyPosition(67, 57, new KBAction(new byte[] {0x0f}, true)), // l
                new KeyPosition(68, 58, new KBAction(new byte[] {0x33}, true)), // ; :
                new KeyPosition(69, 59, new KBAction(new byte[] {0x34}, true)), // '  "
                new KeyPosition(70, 60, new KBAction(new byte[] {0x28}, true)), //enter
                new KeyPosition(50, 61, new KBAction(new byte[] {0x31}, true)), // \ |
                new KeyPosition(32, 62, new KBAction(new byte[] {0x4b}, true)), // pageup
                new KeyPosition(53, 63, new KBAction(new byte[] {0x4e}, true)), // pagedown
                new KeyPosition(74, 64, new KBAction(new byte[] {0xe1}, true)), // left shift
                new KeyPosition(75, 65, new KBAction(new byte[] {0x1d}, true)), // z
                new KeyPosition(76, 66, new KBAction(new byte[] {0x1b}, true)), // x
                new KeyPosition(77, 67, new KBAction(new byte[] {0x06}, true)), // c
                new KeyPosition(78, 68, new KBAction(new byte[] {0x19}, true)), // v
                new KeyPosition(79, 69, new KBAction(new byte[] {0x05}, true)), // b
                new KeyPosition(80, 70, new KBAction(new byte[] {0x11}, true)), // n
                new KeyPosition(81, 71, new KBAction(new byte[] {0x10}, true)), // m
                new KeyPosition(82, 72, new KBAction(new byte[] {0x36}, true)), // , <
                new KeyPosition(83, 73, new KBAction(new byte[] {0x37}, true)), // . >
                new KeyPosition(84, 74, new KBAction(new byte[] {0x38}, true)), // / ?
                new KeyPosition(85, 75, new KBAction(new byte[] {0xe5}, true)), // right shift
                new KeyPosition(104, 76, new KBAction(new byte[] {0x64}, true)), // \ |
                new KeyPosition(105, 77, new KBAction(new byte[] {0x87}, true)), // kana ro
                new KeyPosition(86, 78, new KBAction(new byte[] {0x52}, true)), // up
                new KeyPosition(101, 79, new KBAction(new byte[] {0x4F}, true)), // right
                new KeyPosition(91, 80, new KBAction(new byte[] {0xe0}, true)), // left ctrl
                new KeyPosition(92, 81, new KBAction(new byte[] {0xe3}, true)), // left win
                new KeyPosition(93, 82, new KBAction(new byte[] {0xe2}, true)), // left alt
                new KeyPosition(94, 85, new KBAction(new byte[] {0x2c}, true)), // space
                new KeyPosition(95, 88, new KBAction(new byte[] {0xe6}, true)), // right alt
                new KeyPosition(96, 89, new KBAction(new byte[] {0xe7}, true)), // right win
                new KeyPosition(97, 90, new KBAction(new byte[] {0x65}, true)), // app
                new KeyPosition(98, 91, new KBAction(new byte[] {0xe4}, true)), // right ctrl
                new KeyPosition(99, 94, new KBAction(new byte[] {0x50}, true)), // left
                new KeyPosition(100, 95, new KBAction(new byte[] {0x51}, true)), // down
                new KeyPosition(33, 96, new KBAction(new byte[] {0x53}, true)), // num lock
                new KeyPosition(54, 97, new KBAction(new byte[] {0x5f}, true)), // 7
                new KeyPosition(71, 98, new KBAction(new byte[] {0x5C}, true)), // 4
                new KeyPosition(87, 99, new KBAction(new byte[] {0x59}, true)),  // 1
                new KeyPosition(102, 100, new KBAction(new byte[] {0x62}, true)), // 0
                new KeyPosition(34, 101, new KBAction(new byte[] {0x54}, true)),  // kp /
                new KeyPosition(55, 102, new KBAction(new byte[] {0x60}, true)),  // 8
                new KeyPosition(72, 103, new KBAction(new byte[] {0x5D}, true)),  // 5
                new KeyPosition(88, 104, new KBAction(new byte[] {0x5A}, true)),  // 2
                new KeyPosition(35, 105, new KBAction(new byte[] {0x55}, true)),  // kp *
                new KeyPosition(56, 106, new KBAction(new byte[] {0x61}, true)),  // 9
                new KeyPosition(73, 107, new KBAction(new byte[] {0x5e}, true)),  // 6
                new KeyPosition(89, 108, new KBAction(new byte[] {0x5b}, true)),  // 3
                new KeyPosition(103, 109, new KBAction(new byte[] {0x63}, true)),  // .
                new KeyPosition(36, 112, new KBAction(new byte[] {0x56}, true)),  // kp -
                new KeyPosition(57, 113, new KBAction(new byte[] {0x57}, true)),  // kp +
                new KeyPosition(106, 114, new KBAction(new byte[] {0x85}, true)),  // kp ,
                new KeyPosition(90, 115, new KBAction(new byte[] {0x58}, true))  // kp enter
            };
    }
}
