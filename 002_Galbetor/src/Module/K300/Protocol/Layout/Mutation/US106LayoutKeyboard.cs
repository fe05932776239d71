/*
 * Holds one fixed table that pairs keyboard positions with actions for the US106 layout, built
 * once as a static set and read by whatever code looks keys up in it. There is no logic here;
 * every behaviour comes from the KeyPosition and KBAction types and from how callers search the
 * set. Each entry takes two integers and an action. Most entries carry a one-byte KBAction. Eight
 * entries reuse actions from KeyboardActionTable.
 */
namespace Galbetor.Module.K300.Protocol.Layout.Mutation
{
    using Galbetor.UI.KeyAction.Keyboard;
    using Galbetor.UI.KeyLayout;
    using System.Collections.Generic;

    /// <summary>
    /// A holder type with no instance members and no methods. It is internal, so only code in the
    /// same assembly can reach it. The static initializer of KeyMatrix runs before the field is
    /// first read, so callers never see it unset. Code that needs this layout reads the field
    /// directly instead of creating an instance.
    /// </summary>
    internal class US106LayoutKeyboard
    {
        public static ISet<KeyPosition> KeyMatrix = new HashSet<KeyPosition>
    {
      new KeyPosition(0, 23, new KBAction(new byte[1]{ 41 }, true)),
      new KeyPosition(1, 14, new KBAction(new byte[1]{ 58 }, true)),
      new KeyPosition(2, 38, new KBAction(new byte[1]{ 59 }, true)),
      new KeyPosition(3, 126, new KBAction(new byte[1]{ 60 }, true)),
      new KeyPosition(4, 86, new KBAction(new byte[1]{ 61 }, true)),
      new KeyPosition(5, 13, new KBAction(new byte[1]{ 62 }, true)),
      new KeyPosition(6, 37, new KBAction(new byte[1]{ 63 }, true)),
      new KeyPosition(7, 61, new KBAction(new byte[1]{ 64 }, true)),
      new KeyPosition(8, 69, new KBAction(new byte[1]{ 65 }, true)),
      new KeyPosition(9, 77, new KBAction(new byte[1]{ 66 }, true)),
      new KeyPosition(10, 53, new KBAction(new byte[1]{ 67 }, true)),
      new KeyPosition(11, 45, new KBAction(new byte[1]{ 68 }, true)),
      new KeyPosition(12, 29, new KBAction(new byte[1]{ 69 }, true)),
      new KeyPosition(13, 44, new KBAction(new byte[1]{ 70 }, true)),
      new KeyPosition(14, 28, new KBAction(new byte[1]{ 71 }, true)),
      new KeyPosition(15, 27, new KBAction(new byte[1]{ 72 }, true)),
      new KeyPosition(16, 62, new KBAction(new byte[1]{ 53 }, true)),
      new KeyPosition(17, 7, new KBAction(new byte[1]{ 30 }, true)),
      new KeyPosition(18, 95, new KBAction(new byte[1]{ 31 }, true)),
      new KeyPosition(19, 150, new KBAction(new byte[1]{ 32 }, true)),
      new KeyPosition(20, 127, new KBAction(new byte[1]{ 33 }, true)),
      new KeyPosition(21, 110, new KBAction(new byte[1]{ 34 }, true)),
      new KeyPosition(22, 118, new KBAction(new byte[1]{ 35 }, true)),
      new KeyPosition(23, 58, new KBAction(new byte[1]{ 36 }, true)),
      new KeyPosition(24, 66, new KBAction(new byte[1]{ 37 }, true)),
      new KeyPosition(25, 74, new KBAction(new byte[1]{ 38 }, true)),
      new KeyPosition(26, 50, new KBAction(new byte[1]{ 39 }, true)),
      new KeyPosition(27, 70, new KBAction(new byte[1]{ 45 }, true)),
      new KeyPosition(28, 78, new KBAction(new byte[1]{ 46 }, true)),
      new KeyPosition(29, 46, new KBAction(new byte[1]{ 42 }, true)),
      new KeyPosition(30, 65, new KBAction(new byte[1]{ 73 }, true)),
      new KeyPosition(31, 43, new KBAction(new byte[1]{ 74 }, true)),
      new KeyPosition(32, 26, new KBAction(new byte[1]{ 75 }, true)),
      new KeyPosition(33, 92, new KBAction(new byte[1]{ 83 }, true)),
      new KeyPosition(34, 108, new KBAction(new byte[1]{ 84 }, true)),
      new KeyPosition(35, 116, new KBAction(new byte[1]{ 85 }, true)),
      new KeyPosition(36, 124, new KBAction(new byte[1]{ 86 }, true)),
      new KeyPosition(37, 63, new KBAction(new byte[1] { 43 }, true)),
      new KeyPosition(38, 55, new KBAction(new byte[1] { 20 }, true)),
      new KeyPosition(39, 47, new KBAction(new byte[1] { 26 }, true)),
      new KeyPosition(40, 31, new KBAction(new byte[1] { 8 }, true)),
      new KeyPosition(41, 119, new KBAction(new byte[1] { 21 }, true)),
      new KeyPosition(42, 134, new KBAction(new byte[1] { 23 }, true)),      
      new KeyPosition(43, 60, new KBAction(new byte[1] { 28 }, true)),
      new KeyPosition(44, 68, new KBAction(new byte[1] { 24 }, true)),
      new KeyPosition(45, 76, new KBAction(new byte[1] { 12 }, true)),
      new KeyPosition(46, 85, new KBAction(new byte[1] { 18 }, true)),
      new KeyPosition(47, 21, new KBAction(new byte[1] { 19 }, true)),
      new KeyPosition(48, 67, new KBAction(new byte[1] { 47 }, true)),
      new KeyPosition(49, 75, new KBAction(new byte[1] { 48 }, true)),
      new KeyPosition(51, 42, new KBAction(new byte[1]{ 76 }, true)),
      new KeyPosition(52, 59, new KBAction(new byte[1]{ 77 }, true)),
      new KeyPosition(53, 49, new KBAction(new byte[1]{ 78 }, true)),
      new KeyPosition(54, 91, new KBAction(new byte[1]{ 95 }, true)),
      new KeyPosition(55, 107, new KBAction(new byte[1]{ 96 }, true)),
      new KeyPosition(56, 115, new KBAction(new byte[1]{ 97 }, true)),
      new KeyPosition(57, 123, new KBAction(new byte[1]{ 87 }, true)),
      new KeyPosition(58, 102, new KBAction(new byte[1]{ 57 }, true)),
      new KeyPosition(59, 87, new KBAction(new byte[1]{ 4 }, true)),
      new KeyPosition(60, 71, new KBAction(new byte[1]{ 22 }, true)),
      new KeyPosition(61, 79, new KBAction(new byte[1]{ 7 }, true)),
      new KeyPosition(62, 15, new KBAction(new byte[1]{ 9 }, true)),
      new KeyPosition(63, 158, new KBAction(new byte[1]{ 10 }, true)),
      new KeyPosition(64, 41, new KBAction(new byte[1]{ 11 }, true)),
      new KeyPosition(65, 54, new KBAction(new byte[1]{ 13 }, true)),
      new KeyPosition(66, 22, new KBAction(new byte[1]{ 14 }, true)),
      new KeyPosition(67, 30, new KBAction(new byte[1]{ 15 }, true)),
      new KeyPosition(68, 57, new KBAction(new byte[1]{ 51 }, true)),
      new KeyPosition(69, 73, new KBAction(new byte[1]{ 52 }, true)),
      new KeyPosition(70, 39, new KBAction(new byte[1]{ 40 }, true)),
      new KeyPosition(71, 90, new KBAction(new byte[1]{ 92 }, true)),
      new KeyPosition(72, 106, new KBAction(new byte[1]{ 93 }, true)),
      new KeyPosition(73, 114, new KBAction(new byte[1]{ 94 }, true)),
      new KeyPosition(74, 34, new KBAction(new byte[1]{ 225 }, true)),
      new KeyPosition(75, 103, new KBAction(new byte[1]{ 29 }, true)),
      new KeyPosition(76, 143, new KBAction(new byte[1]{ 27 }, true)),
      new KeyPosition(77, 159, new KBAction(new byte[1]{ 6 }, true)),
      new KeyPosition(78, 111, new KBAction(new byte[1]{ 25 }, true)),
      new KeyPosition(79, 142, new KBAction(new byte[1] { 5 }, true)),
      new KeyPosition(80, 64, new KBAction(new byte[1] { 17 }, true)),
      new KeyPosition(81, 94, new KBAction(new byte[1] { 16 }, true)),
      new KeyPosition(82, 40, new KBAction(new byte[1]{ 54 }, true)),
      new KeyPosition(83, 48, new KBAction(new byte[1]{ 55 }, true)),
      new KeyPosition(84, 24, new KBAction(new byte[1]{ 56 }, true)),
      new KeyPosition(85, 138, new KBAction(new byte[1]{ 229 }, true)),
      new KeyPosition(86, 149, new KBAction(new byte[1]{ 82 }, true)),
      new KeyPosition(87, 89, new KBAction(new byte[1]{ 89 }, true)),
      new KeyPosition(88, 105, new KBAction(new byte[1]{ 90 }, true)),
      new KeyPosition(89, 113, new KBAction(new byte[1]{ 91 }, true)),
      new KeyPosition(90, 121, new KBAction(new byte[1]{ 88 }, true)),
      new KeyPosition(91, 17, new KBAction(new byte[1]{ 224 }, true)),
      new KeyPosition(92, 132, new KBAction(new byte[1]{ 227 }, true)),
      new KeyPosition(93, 11, new KBAction(new byte[1]{ 226 }, true)),
      new KeyPosition(94, 135, new KBAction(new byte[1] { 44 }, true)),
      new KeyPosition(95, 117, new KBAction(new byte[1]{ 230 }, true)),
      new KeyPosition(96, 4, new KBAction(new byte[1]{ 231 }, true)),
      new KeyPosition(97, 151, new KBAction(new byte[1]{ 101 }, true)),
      new KeyPosition(98, 153, new KBAction(new byte[1]{ 228 }, true)),
      new KeyPosition(99, 148, new KBAction(new byte[1]{ 80 }, true)),
      new KeyPosition(100, 147, new KBAction(new byte[1]{ 81 }, true)),
      new KeyPosition(101, 144, new KBAction(new byte[1]{ 79 }, true)),
      new KeyPosition(102, 104, new KBAction(new byte[1]{ 98 }, true)),
      new KeyPosition(103, 112, new KBAction(new byte[1]{ 99 }, true)),
      new KeyPosition(50, 88, new KBAction(new byte[1]{ 49 }, true)),
      new KeyPosition(104, 5, new KBAction(new byte[1] { 145 }, true)),
      new KeyPosition(105, 109, new KBAction(new byte[1] { 144 }, true)),
      new KeyPosition(-1,47, KeyboardActionTable.GameMode),
      new KeyPosition(-1,55, KeyboardActionTable.PlayPause),
      new KeyPosition(-1,63, KeyboardActionTable.Backlight),
      new KeyPosition(-1,71, KeyboardActionTable.PrevTrack),
      new KeyPosition(-1,79, KeyboardActionTable.NextTrack),
      new KeyPosition(-1,87, KeyboardActionTable.VolUp),
      new KeyPosition(-1,95, KeyboardActionTable.VolDown),
      new KeyPosition(-1,103, KeyboardActionTable.VolMute),

    };
    }
}
