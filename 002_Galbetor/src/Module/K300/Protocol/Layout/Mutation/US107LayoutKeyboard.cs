/*
 * Holds one fixed, shared table that pairs numbered key slots with the action each slot produces
 * for this layout. The class has no methods; callers read the static set directly, so any code
 * that adds or removes entries changes the table for every user in the process. Entries with a
 * non-negative first number carry a one-byte KBAction built with the flag set to true. Entries
 * whose first number is -1 carry named actions from KeyboardActionTable instead.
 */
using System.Collections.Generic;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyLayout;

namespace Galbetor.Module.K300.Protocol.Layout.Mutation
{
    /// <summary>
    /// Never instantiated for its data: the only member is static, so the table is built once when
    /// the type is first used and is then read through the class name.
    /// </summary>
    internal class US107LayoutKeyboard
    {
        /// <summary>
        /// Each entry gives a first number, a second number and an action. The first numbers run
        /// from 0 to 106 with no gaps, plus -1 for the eight KeyboardActionTable entries at the
        /// end; the second numbers lie between 4 and 159. Every second number used by a -1 entry
        /// also appears on an indexed entry: for example, GameMode's 47 matches index 39 and
        /// VolMute's 103 matches index 75. Because the container is a HashSet, enumeration order is
        /// not guaranteed to follow the order written here, so callers must look entries up by
        /// their numbers rather than by position.
        /// </summary>
        public static ISet<KeyPosition> KeyMatrix = new HashSet<KeyPosition>
        {
            new KeyPosition(0, 23        , new KBAction(new byte[] { 0x29 }, true)),
            new KeyPosition(1, 14        , new KBAction(new byte[]{0x3a},true)),
            new KeyPosition(2, 38        , new KBAction(new byte[]{0x3b},true)),
            new KeyPosition(3, 126       , new KBAction(new byte[]{0x3c},true)),
            new KeyPosition(4, 86        , new KBAction(new byte[]{0x3d},true)),
            new KeyPosition(5, 13        , new KBAction(new byte[]{0x3e},true)),
            new KeyPosition(6, 37        , new KBAction(new byte[]{0x3f},true)),
            new KeyPosition(7, 61        , new KBAction(new byte[]{0x40},true)),
            new KeyPosition(8, 69        , new KBAction(new byte[]{0x41},true)),
            new KeyPosition(9, 77        , new KBAction(new byte[]{0x42},true)),
            new KeyPosition(10, 53       , new KBAction(new byte[]{0x43},true)),
            new KeyPosition(11, 45       , new KBAction(new byte[]{0x44},true)),
            new KeyPosition(12, 29       , new KBAction(new byte[]{0x45},true)),
            new KeyPosition(13, 44       , new KBAction(new byte[]{0x46},true)),
            new KeyPosition(14, 28       , new KBAction(new byte[]{0x47},true)),
            new KeyPosition(15, 27       , new KBAction(new byte[]{0x48},true)),
            new KeyPosition(16, 62       , new KBAction(new byte[]{0x35},true)),
            new KeyPosition(17, 7        , new KBAction(new byte[]{0x1e},true)),
            new KeyPosition(18, 95       , new KBAction(new byte[]{0x1f},true)),
            new KeyPosition(19, 150      , new KBAction(new byte[]{0x20},true)),
            new KeyPosition(20, 127      , new KBAction(new byte[]{0x21},true)),
            new KeyPosition(21, 110      , new KBAction(new byte[]{0x22},true)),
            new KeyPosition(22, 118      , new KBAction(new byte[]{0x23},true)),
            new KeyPosition(23, 58       , new KBAction(new byte[]{0x24},true)),
            new KeyPosition(24, 66       , new KBAction(new byte[]{0x25},true)),
            new KeyPosition(25, 74       , new KBAction(new byte[]{0x26},true)),
            new KeyPosition(26, 50       , new KBAction(new byte[]{0x27},true)),
            new KeyPosition(27, 70       , new KBAction(new byte[]{0x2d},true)),
            new KeyPosition(28, 78       , new KBAction(new byte[]{0x2e},true)),
            new KeyPosition(29, 46       , new KBAction(new byte[]{0x2a},true)),
            new KeyPosition(30, 65       , new KBAction(new byte[]{0x49},true)),
            new KeyPosition(31, 43       , new KBAction(new byte[]{0x4a},true)),
            new KeyPosition(32, 26       , new KBAction(new byte[]{0x4b},true)),
            new KeyPosition(33, 92       , new KBAction(new byte[]{0x53},true)),
            new KeyPosition(34, 108      , new KBAction(new byte[]{0x54},true)),
            new KeyPosition(35, 116      , new KBAction(new byte[]{0x55},true)),
            new KeyPosition(36, 124      , new KBAction(new byte[]{0x56},true)),
            new KeyPosition(37, 63       , new KBAction(new byte[]{0x2b},true)),
            new KeyPosition(38, 55       , new KBAction(new byte[]{0x14},true)),
            new KeyPosition(39, 47       , new KBAction(new byte[]{0x1a},true)),
            new KeyPosition(40, 31       , new KBAction(new byte[]{0x08},true)),
            new KeyPosition(41, 119      , new KBAction(new byte[]{0x15},true)),
            new KeyPosition(42, 134      , new KBAction(new byte[]{0x17},true)),
            new KeyPosition(43, 60       , new KBAction(new byte[]{0x1c},true)),
            new KeyPosition(44, 68       , new KBAction(new byte[]{0x18},true)),
            new KeyPosition(45, 76       , new KBAction(new byte[]{0x0c},true)),
            new KeyPosition(46, 85       , new KBAction(new byte[]{0x12},true)),
            new KeyPosition(47, 21       , new KBAction(new byte[]{0x13},true)),
            new KeyPosition(48, 67       , new KBAction(new byte[]{0x2f},true)),
            new KeyPosition(49, 75       , new KBAction(new byte[]{0x30},true)),
            new KeyPosition(50, 51       , new KBAction(new byte[]{0x31},true)),
            new KeyPosition(51, 42       , new KBAction(new byte[]{0x4c},true)),
            new KeyPosition(52, 59       , new KBAction(new byte[]{0x4d},true)),
            new KeyPosition(53, 49       , new KBAction(new byte[]{0x4e},true)),
            new KeyPosition(54, 91       , new KBAction(new byte[]{0x5f},true)),
            new KeyPosition(55, 107      , new KBAction(new byte[]{0x60},true)),
            new KeyPosition(56, 115      , new KBAction(new byte[]{0x61},true)),
            new KeyPosition(57, 123      , new KBAction(new byte[]{0x57},true)),
            new KeyPosition(58, 102      , new KBAction(new byte[]{0x39},true)),
            new KeyPosition(59, 87       , new KBAction(new byte[]{0x04},true)),
            new KeyPosition(60, 71       , new KBAction(new byte[]{0x16},true)),
            new KeyPosition(61, 79       , new KBAction(new byte[]{0x07},true)),
            new KeyPosition(62, 15       , new KBAction(new byte[]{0x09},true)),
            new KeyPosition(63, 158      , new KBAction(new byte[]{0x0a},true)),
            new KeyPosition(64, 41       , new KBAction(new byte[]{0x0b},true)),
            new KeyPosition(65, 54       , new KBAction(new byte[]{0x0d},true)),
            new KeyPosition(66, 22       , new KBAction(new byte[]{0x0e },true)),
            new KeyPosition(67, 30       , new KBAction(new byte[]{0x0f },true)),
            new KeyPosition(68, 57       , new KBAction(new byte[]{0x33},true)),
            new KeyPosition(69, 73       , new KBAction(new byte[]{0x34},true)),
            new KeyPosition(70, 39       , new KBAction(new byte[]{0x28},true)),
            new KeyPosition(71, 90       , new KBAction(new byte[]{0x5c},true)),
            new KeyPosition(72, 106      , new KBAction(new byte[]{0x5d},true)),
            new KeyPosition(73, 114      , new KBAction(new byte[]{0x5e},true)),
            new KeyPosition(74, 34       , new KBAction(new byte[]{0xe1},true)),
            new KeyPosition(75, 103      , new KBAction(new byte[]{0x1d},true)),
            new KeyPosition(76, 143      , new KBAction(new byte[]{0x1b},true)),
            new KeyPosition(77, 159      , new KBAction(new byte[]{0x06},true)),
            new KeyPosition(78, 111      , new KBAction(new byte[]{0x19},true)),
            new KeyPosition(79, 142      , new KBAction(new byte[]{0x05},true)),
            new KeyPosition(80, 64       , new KBAction(new byte[]{0x11},true)),
            new KeyPosition(81, 94       , new KBAction(new byte[]{0x10},true)),
            new KeyPosition(82, 40       , new KBAction(new byte[]{0x36},true)),
            new KeyPosition(83, 48       , new KBAction(new byte[]{0x37},true)),
            new KeyPosition(84, 24       , new KBAction(new byte[]{0x38},true)),
            new KeyPosition(85, 138      , new KBAction(new byte[]{0xe5},true)),
            new KeyPosition(86, 149      , new KBAction(new byte[]{0x52},true)),
            new KeyPosition(87, 89       , new KBAction(new byte[]{0x59},true)),
            new KeyPosition(88, 105      , new KBAction(new byte[]{0x5a},true)),
            new KeyPosition(89, 113      , new KBAction(new byte[]{0x5b},true)),
            new KeyPosition(90, 121      , new KBAction(new byte[]{0x58},true)),
            new KeyPosition(91, 17       , new KBAction(new byte[]{0xe0},true)),
            new KeyPosition(92, 132      , new KBAction(new byte[]{0xe3},true)),
            new KeyPosition(93, 11       , new KBAction(new byte[]{0xe2},true)),
            new KeyPosition(94, 135      , new KBAction(new byte[]{0x2c},true)),
            new KeyPosition(95, 99       , new KBAction(new byte[]{0xe6},true)),
            new KeyPosition(96, 4        , new KBAction(new byte[]{0xe7},true)),
            new KeyPosition(97, 151      , new KBAction(new byte[]{0x65},true)),
            new KeyPosition(98, 153      , new KBAction(new byte[]{0xe4},true)),
            new KeyPosition(99, 148      , new KBAction(new byte[]{0x50},true)),
            new KeyPosition(100, 147     , new KBAction(new byte[]{0x51},true)),
            new KeyPosition(101, 144     , new KBAction(new byte[]{0x4f},true)),
            new KeyPosition(102, 104     , new KBAction(new byte[]{0x62},true)),
            new KeyPosition(103, 112     , new KBAction(new byte[]{0x63},true)),
            new KeyPosition(50, 51       , new KBAction(new byte[]{0x31},true)),
            new KeyPosition(104, 56      , new KBAction(new byte[]{0x64},true)),
            new KeyPosition(105, 109     , new KBAction(new byte[]{0x87},true)),
            new KeyPosition(106, 131     , new KBAction(new byte[]{0x85},true)),
            new KeyPosition(-1, 47       , KeyboardActionTable.GameMode),
            new KeyPosition(-1, 55       , KeyboardActionTable.PlayPause),
            new KeyPosition(-1, 63       , KeyboardActionTable.Backlight),
            new KeyPosition(-1, 71       , KeyboardActionTable.PrevTrack),
            new KeyPosition(-1, 79       , KeyboardActionTable.NextTrack),
            new KeyPosition(-1, 87       , KeyboardActionTable.VolUp),
            new KeyPosition(-1, 95       , KeyboardActionTable.VolDown),
            new KeyPosition(-1, 103      , KeyboardActionTable.VolMute),
        };
    }
}
