/*
 * Holds a static table of key entries for one keyboard layout, each a KeyPosition built from two
 * integers and a KBAction. The table is a single HashSet, initialized once when the class is first
 * used and shared by every caller, so any change made through it is seen everywhere. Whether two
 * entries count as one depends on how KeyPosition defines equality.
 */
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyLayout;
using System.Collections.Generic;
namespace Galbetor.Module.K300.Protocol.Layout.Mutation
{
    /// <summary>
    /// Every KBAction here gets a one-element byte array and true, and each entry has a comment
    /// naming its key. The order of the list carries no meaning for the set, whose iteration order
    /// is not tied to insertion.
    /// </summary>
    public class US108LayoutLighting
    {

        /// <summary>
        /// The first integers take each value from 0 to 107 exactly once, so 108 entries are built.
        /// The second integers equal the first for entries 0 through 31 and differ after that, for
        /// example 37 with 32 and 104 with 61. They run up to 115 without repeating and skip 45,
        /// 76, 84, 86, 92, 93, 110 and 114. Editing one entry's numbers can break this one-to-one
        /// pairing.
        /// </summary>
        public static ISet<KeyPosition> KeyMatrix
            = new HashSet<KeyPosition>()
           {
			   // ESC
			   new KeyPosition(0,0,new KBAction(new byte[1]{ 0x29},true)),

			   // F1
			   new KeyPosition(1,1,new KBAction(new byte[1]{ 0x3A},true)),
			   // F2
			   new KeyPosition(2,2,new KBAction(new byte[1]{ 0x3B},true)),
			   // F3
			   new KeyPosition(3,3,new KBAction(new byte[1]{ 0x3C},true)),
			   // F4
			   new KeyPosition(4,4,new KBAction(new byte[1]{ 0x3D},true)),

			   // F5
			   new KeyPosition(5,5,new KBAction(new byte[1]{ 0x3E},true)),
			   // F6
			   new KeyPosition(6,6,new KBAction(new byte[1]{ 0x3F},true)),
			   // F7
			   new KeyPosition(7,7,new KBAction(new byte[1]{ 0x40},true)),
			   // F8
			   new KeyPosition(8,8,new KBAction(new byte[1]{ 0x41},true)),

			   // F9
			   new KeyPosition(9,9,new KBAction(new byte[1]{ 0x42},true)),
			   // F10
			   new KeyPosition(10,10,new KBAction(new byte[1]{ 0x43},true)),
			   // F11
			   new KeyPosition(11,11,new KBAction(new byte[1]{ 0x44},true)),
			   // F12
			   new KeyPosition(12,12,new KBAction(new byte[1]{ 0x45},true)),

			   // PRINT
			   new KeyPosition(13,13,new KBAction(new byte[1]{ 0x46},true)),
			   // SCROLL
			   new KeyPosition(14,14,new KBAction(new byte[1]{ 0x47},true)),
			   // PAUSEBRK
			   new KeyPosition(15,15,new KBAction(new byte[1]{ 0x48},true)),

			   // ~
			   new KeyPosition(16,16,new KBAction(new byte[1]{ 0x35},true)),
			   // 1
			   new KeyPosition(17,17,new KBAction(new byte[1]{ 0x1E},true)),
			   // 2
			   new KeyPosition(18,18,new KBAction(new byte[1]{ 0x1F},true)),
			   // 3
			   new KeyPosition(19,19,new KBAction(new byte[1]{ 0x20},true)),
			   // 4
			   new KeyPosition(20,20,new KBAction(new byte[1]{ 0x21},true)),
			   // 5
			   new KeyPosition(21,21,new KBAction(new byte[1]{ 0x22},true)),
			   // 6
			   new KeyPosition(22,22,new KBAction(new byte[1]{ 0x23},true)),
			   // 7
			   new KeyPosition(23,23,new KBAction(new byte[1]{ 0x24},true)),
			   // 8
			   new KeyPosition(24,24,new KBAction(new byte[1]{ 0x25},true)),
			   // 9
			   new KeyPosition(25,25,new KBAction(new byte[1]{ 0x26},true)),
			   // 0
			   new KeyPosition(26,26,new KBAction(new byte[1]{ 0x27},true)),

			   // -
			   new KeyPosition(27,27,new KBAction(new byte[1]{ 0x2D},true)),
			   // =
			   new KeyPosition(28,28,new KBAction(new byte[1]{ 0x2E},true)),
			   // BACKSPACE
			   new KeyPosition(29,29,new KBAction(new byte[1]{ 0x2A},true)),

			   //INSERT
			   new KeyPosition(30,30,new KBAction(new byte[1]{ 0x49},true)),
			   //HOME
			   new KeyPosition(31,31,new KBAction(new byte[1]{ 0x4A},true)),

			   //TAB
			   new KeyPosition(37,32,new KBAction(new byte[1]{ 0x2B},true)),
			   //Q
			   new KeyPosition(38,33,new KBAction(new byte[1]{ 0x14},true)),
			   //W
			   new KeyPosition(39,34,new KBAction(new byte[1]{ 0x1A},true)),
			   //E
			   new KeyPosition(40,35,new KBAction(new byte[1]{ 0x08},true)),
			   //R
			   new KeyPosition(41,36,new KBAction(new byte[1]{ 0x15},true)),
			   //T
			   new KeyPosition(42,37,new KBAction(new byte[1]{ 0x17},true)),
			   //Y
			   new KeyPosition(43,38,new KBAction(new byte[1]{ 0x1C},true)),
			   //U
			   new KeyPosition(44,39,new KBAction(new byte[1]{ 0x18},true)),
			   //I
			   new KeyPosition(45,40,new KBAction(new byte[1]{ 0x0C},true)),
			   //O
			   new KeyPosition(46,41,new KBAction(new byte[1]{ 0x12},true)),
			   //P
			   new KeyPosition(47,42,new KBAction(new byte[1]{ 0x13},true)),
			   //[
			   new KeyPosition(48,43,new KBAction(new byte[1]{ 0x2F},true)),
			   //]
			   new KeyPosition(49,44,new KBAction(new byte[1]{ 0x30},true)),

			   //DEL
			   new KeyPosition(51,46,new KBAction(new byte[1]{ 0x4C},true)),
			   //END
			   new KeyPosition(52,47,new KBAction(new byte[1]{ 0x4D},true)),

			   //CAPS
			   new KeyPosition(58,48,new KBAction(new byte[1]{ 0x39},true)),
			   //A
			   new KeyPosition(59,49,new KBAction(new byte[1]{ 0x04},true)),
			   //S
			   new KeyPosition(60,50,new KBAction(new byte[1]{ 0x16},true)),
			   //D
			   new KeyPosition(61,51,new KBAction(new byte[1]{ 0x07},true)),
			   //F
			   new KeyPosition(62,52,new KBAction(new byte[1]{ 0x09},true)),
			   //G
			   new KeyPosition(63,53,new KBAction(new byte[1]{ 0x0A},true)),
			   //H
			   new KeyPosition(64,54,new KBAction(new byte[1]{ 0x0B},true)),
			   //J
			   new KeyPosition(65,55,new KBAction(new byte[1]{ 0x0D},true)),
			   //K
			   new KeyPosition(66,56,new KBAction(new byte[1]{ 0x0E},true)),
			   //L
			   new KeyPosition(67,57,new KBAction(new byte[1]{ 0x0F},true)), 
			   //;
			   new KeyPosition(68,58,new KBAction(new byte[1]{ 0x33},true)),
			   //'
			   new KeyPosition(69,59,new KBAction(new byte[1]{ 0x34},true)),
               //ENTER
               new KeyPosition(70,60,new KBAction(new byte[1]{ 0x28},true)),


               //PAGEUP
			   new KeyPosition(104,61,new KBAction(new byte[1]{ 0x32},true)),

			   //NUM
			   new KeyPosition(32,62,new KBAction(new byte[1]{ 0x4B},true)),

               //NP/
               new KeyPosition(53,63,new KBAction(new byte[1]{0x4E},true)),
               //LFWIN
               new KeyPosition(74,64,new KBAction(new byte[1]{0xE1},true)),
               //Z
               new KeyPosition(75,65,new KBAction(new byte[1]{0x1D},true)),
               //X
               new KeyPosition(76,66,new KBAction(new byte[1]{0x1B},true)),
               //C
               new KeyPosition(77,67,new KBAction(new byte[1]{0x06},true)),
               //V
               new KeyPosition(78,68,new KBAction(new byte[1]{0x19},true)),
               //B
               new KeyPosition(79,69,new KBAction(new byte[1]{0x05},true)),
               //N
               new KeyPosition(80,70,new KBAction(new byte[1]{0x11},true)),
               //M
               new KeyPosition(81,71,new KBAction(new byte[1]{0x10},true)),
               //,
               new KeyPosition(82,72,new KBAction(new byte[1]{0x36},true)),
               //.
               new KeyPosition(83,73,new KBAction(new byte[1]{0x37},true)),
               // /
               new KeyPosition(84,74,new KBAction(new byte[1]{0x38},true)),
               // LSHIFT
               new KeyPosition(85,75,new KBAction(new byte[1]{ 0xE5},true)),

               // NP8
               new KeyPosition(107,77,new KBAction(new byte[1]{ 0x87},true)),
               // NP7
               new KeyPosition(86,78,new KBAction(new byte[1]{0x52},true)),
               //NP1
               new KeyPosition(101,79,new KBAction(new byte[1]{0x4F},true)),
               // ARROWLEFT
               new KeyPosition(91,80,new KBAction(new byte[1]{ 0xE0},true)),
               // ARROWDOWN
               new KeyPosition(92,81,new KBAction(new byte[1]{ 0xE3},true)),
               // ARROWRIGHT
               new KeyPosition(93,82,new KBAction(new byte[1]{ 0xE2},true)),
               // NP9
               new KeyPosition(105,83,new KBAction(new byte[1]{ 0x8B},true)),
               // SPACE
               new KeyPosition(94,85,new KBAction(new byte[1]{0x2C},true)),
               // NP0
               new KeyPosition(106,87,new KBAction(new byte[1]{0x8A},true)),
               // NP5
               new KeyPosition(95,88,new KBAction(new byte[1]{0x88},true)),
               // NP2
               new KeyPosition(96,89,new KBAction(new byte[1]{0xE7},true)),
               // RCTRL
               new KeyPosition(97,90,new KBAction(new byte[1]{0x65},true)),
               // RAlt
               new KeyPosition(98,91,new KBAction(new byte[1]{0xE4},true)),
               // NP.
               new KeyPosition(99,94,new KBAction(new byte[1]{0x50},true)),
               // NPENTER
               new KeyPosition(100,95,new KBAction(new byte[1]{0x51},true)),
               // 33 NP×
               new KeyPosition(33,96,new KBAction(new byte[1]{0x53},true)),
               // 54 INS
               new KeyPosition(54,97,new KBAction(new byte[1]{0x5F},true)),
               // 71 NP6
               new KeyPosition(71,98,new KBAction(new byte[1]{0x5C},true)),
               // 87 NP3
               new KeyPosition(87,99,new KBAction(new byte[1]{0x59},true)),
               // 102 PAGEDOWN
               new KeyPosition(102,100,new KBAction(new byte[1]{0x62},true)),
               // 34 NP+
               new KeyPosition(34,101,new KBAction(new byte[1]{0x54},true)),
               // 55 DEL
               new KeyPosition(55,102,new KBAction(new byte[1]{0x60},true)),
               // 72 NP4
               new KeyPosition(72,103,new KBAction(new byte[1]{0x5D},true)),
               // 88 NP9
               new KeyPosition(88,104,new KBAction(new byte[1]{0x5A},true)),
               // 35 NP-
               new KeyPosition(35,105,new KBAction(new byte[1]{0x55},true)),
               // 56 END
               new KeyPosition(56,106,new KBAction(new byte[1]{0x61},true)),
               // 73 NP5
               new KeyPosition(73,107,new KBAction(new byte[1]{0x5E},true)),
               // 89 NP1
               new KeyPosition(89,108,new KBAction(new byte[1]{0x5B},true)),
               // 103 PAGEUP
               new KeyPosition(103,109,new KBAction(new byte[1]{0x63},true)),
               // 50 ALTGR=please remap in software
               new KeyPosition(50,111,new KBAction(new byte[1]{0x89},true)),
               // 36 INDIA = please remap in sortware
               new KeyPosition(36,112,new KBAction(new byte[1]{0x56},true)),
               // 57 NP*
               new KeyPosition(57,113,new KBAction(new byte[1]{0x57},true)),
               // 90 NP,
               new KeyPosition(90,115,new KBAction(new byte[1]{0x58},true)),
           };
    }
}
