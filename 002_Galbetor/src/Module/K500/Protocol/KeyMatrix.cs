/*
 * Decodes a K500 key matrix and its macro buffer into per-key actions, and encodes edits back into
 * the same byte layout. The constructor walks 128 two-byte matrix entries. Pairs marked 0x09
 * become macro models through the macro manager, and other pairs become keyboard actions through
 * the layout table. MacrosMap is the source of truth for macros: RebuildMacroData regenerates the
 * macro entries in Matrix and the Macros blocks from it. SetAction edits Matrix and MacrosMap,
 * then WriteKeyMatrixPacket sends the combined bytes on the device's message bus, while
 * CanSetMacro messages report whether the 30-macro limit has been reached.
 */
using Galbetor.Database.Macro;
using Galbetor.Database.Macro.Interface;
using Galbetor.Scancode.Table;
using Galbetor.Service;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyLayout;
using Galbetor.UI.Macro;
using Legion.Pelvevo;
using NLog;
using ReactiveUI;
using Splat;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;

namespace Galbetor.Module.K500.Protocol
{
    public class KeyMatrix : ReactiveObject
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Two bytes per device offset, so offset i sits at bytes 2i and 2i+1; the constructor
        /// reads 128 entries and so needs at least 256 bytes. The caller's array is kept by
        /// reference, so edits here also change it.
        /// </summary>
        public byte[] Matrix;
        /// <summary>
        /// One 256-byte block per macro, ordered by macro id starting at 1; rebuilt from MacrosMap
        /// rather than edited directly.
        /// </summary>
        public List<byte[]> Macros;
        /// <summary>
        /// Maps device offset to macro model; the map's enumeration order decides which macro ids
        /// RebuildMacroData assigns.
        /// </summary>
        public Dictionary<int, MacroModel> MacrosMap;

        public ISet<IDeviceButtonAction> DeviceMatrix;

        /// <summary>
        /// Known key positions; a matrix entry whose device offset has no position here is ignored
        /// while decoding.
        /// </summary>
        public readonly ISet<KeyPosition> DeviceDefaultActionMatrix;

        protected KeyPosition FindPosition(IDeviceButtonAction da)
        {
            // Matches on the button's default action, not its current one, and returns null when
            // no position has that action.
            return DeviceDefaultActionMatrix.FirstOrDefault(x => x.KeyAction.Equals(da.DefaultAction));
        }

        /// <summary>
        /// Counts macro bindings; it is compared against MaxMacroCanSet to decide CanSetMacro and
        /// whether SetAction accepts another macro.
        /// </summary>
        public int CurrentInUsedMacroCount;
        PrimitiveDevice Device;
        public KeyMatrix(PrimitiveDevice device, MacroManager macroManager, byte[] matrix, byte[] macros, ISet<KeyPosition> device_action_matrix)
        {
            CurrentInUsedMacroCount = 0;
            Matrix = matrix;
            MacrosMap = new Dictionary<int, MacroModel>();
            Macros = new List<byte[]>();
            Device = device;
            var Bus = Splat.Locator.Current.GetService<MessageBus>(Device.DevicePath);
            DeviceMatrix = new HashSet<IDeviceButtonAction>();
            DeviceDefaultActionMatrix = device_action_matrix;
            BinaryReader br = new BinaryReader(new MemoryStream(matrix));
            int layout = K500Extra.GetK500KeyboardLayout(Device);
            // Key bytes that mean a mouse button or the wheel in a macro record, rather than a
            // keyboard key.
            var set = new HashSet<byte>(Layout.Mutation.KeyboardActionTable.MacroMouseButtonMap.Values);
            for (int i = 0; i < 128; ++i)
            {
                var action_matrix = br.ReadBytes(2);

                // An all-zero pair means the key has no binding.
                if (action_matrix[0] == 0 && action_matrix[1] == 0)
                {
                    Logger.Trace("Ignore device offset empty {0}", i);
                    continue;
                }

                var DeviceActionMapping = DeviceDefaultActionMatrix.FirstOrDefault(x => x.DeviceOffset == i);

                if (DeviceActionMapping == null)
                {
                    Logger.Trace("Ignore device offset {0}", i);
                    continue;
                }

                // 0x09 in the second byte marks a macro binding whose first byte is the 1-based
                // macro id.
                if (action_matrix[1] == 0x09)
                {
                    // Macro id N starts at (N-1)*256 in the macros buffer; id 3 gives 512, with
                    // records read from 516 because the first four bytes of each block are a
                    // header.
                    var offset = ((action_matrix[0] - 1) * 256);
                    var actionSequence = new List<IMacroAction>();

                    try
                    {
                        // Action Description: 
                        // 0: Release/Press -> 0x00 is Press; 0x10 is Release
                        // 1: Key -> Raw Scancode
                        // 2, 3: Interval -> Byte[] to Microseconds
                        for (int j = offset + 4; j < (offset + 256); j += 4)
                        {
                            // A zero key byte ends the macro before the 256-byte block is used up.
                            if (macros[j + 1] == 0) break;

                            // Keys are stored as USB HID codes and converted to PS/2 set 1 for the
                            // model; a flag byte other than 0x00 or 0x10 adds no key action, but
                            // the interval below is still added.
                            if (!set.Contains(macros[j + 1]))
                            {
                                var scancode = ConvertToPS2Set1(new byte[] { macros[j + 1] }, layout);
                                if (macros[j] == 0x10)
                                {
                                    actionSequence.Add(new MacroReleaseKeyboardAction() { Scancode = scancode });
                                }
                                else if (macros[j] == 0x0)
                                {
                                    actionSequence.Add(new MacroPressKeyboardAction() { Scancode = scancode });
                                }
                            } // mouse action
                            else
                            {
                                // Release handles five buttons; the wheel codes 0xF6 and 0xF7 are
                                // decoded only as presses.
                                if (macros[j] == 0x10)
                                {
                                    switch (macros[j + 1])
                                    {
                                        case 0xF0: // 1 - Mouse Left Click
                                            actionSequence.Add(new MacroReleaseMouseButtonAction() { Scancode = MouseButton.Left });
                                            break;
                                        case 0xF1: // 2 - Mouse Right Click
                                            actionSequence.Add(new MacroReleaseMouseButtonAction() { Scancode = MouseButton.Right });
                                            break;
                                        case 0xF2: // 3 - Mouse Middle Click
                                            actionSequence.Add(new MacroReleaseMouseButtonAction() { Scancode = MouseButton.Middle });
                                            break;
                                        case 0xF4: // 4 - Navigate Forward
                                            actionSequence.Add(new MacroReleaseMouseButtonAction() { Scancode = MouseButton.XButton2 });
                                            break;
                                        case 0xF5: // 5 - Navigate Backward
                                            actionSequence.Add(new MacroReleaseMouseButtonAction() { Scancode = MouseButton.XButton1 });
                                            break;
                                    }
                                }

                                if (macros[j] == 0x0)
                                {
                                    switch (macros[j + 1])
                                    {
                                        case 0xF0: // 1 - Mouse Left Click
                                            actionSequence.Add(new MacroPressMouseButtonAction() { Scancode = MouseButton.Left });
                                            break;
                                        case 0xF1: // 2 - Mouse Right Click
                                            actionSequence.Add(new MacroPressMouseButtonAction() { Scancode = MouseButton.Right });
                                            break;
                                        case 0xF2: // 3 - Mouse Middle Click
                                            actionSequence.Add(new MacroPressMouseButtonAction() { Scancode = MouseButton.Middle });
                                            break;
                                        case 0xF4: // 4 - Navigate Forward
                                            actionSequence.Add(new MacroPressMouseButtonAction() { Scancode = MouseButton.XButton2 });
                                            break;
                                        case 0xF5: // 5 - Navigate Backward
                                            actionSequence.Add(new MacroPressMouseButtonAction() { Scancode = MouseButton.XButton1 });
                                            break;
                                        case 0xF6: // 6 - Mouse Wheel Up
                                            actionSequence.Add(new MacroMouseWheelUpAction());
                                            break;
                                        case 0xF7: // 7 - Mouse Wheel Down
                                            actionSequence.Add(new MacroMouseWheelDownAction());
                                            break;
                                    }
                                }
                            }

                            // decode interval
                            var interval = (uint)((macros[j + 2] << 8 | macros[j + 3]) * 10);
                            // Bytes 2 and 3 are big-endian in tens, so 0x01, 0x2C gives 300,
                            // stored as 3000. Every record adds one interval after its action.
                            actionSequence.Add(new MacroIntervalAction() { Interval = interval });
                        }

                        // The macro manager resolves the decoded sequence to a model; the binding
                        // is then counted and recorded under the key's device offset.
                        var macroData = macroManager.FindByMacroActionSequence(actionSequence);
                        ++CurrentInUsedMacroCount;

                        MacrosMap.Add(DeviceActionMapping.DeviceOffset, macroData);

                        var da = new MacroAction(macroManager, action_matrix, macroData, null);
                        Logger.Trace("macon {0} at {1}", macroData.Name, DeviceActionMapping.Offset);
                        var ba = new DeviceButtonAction(DeviceActionMapping.DeviceOffset, da, DeviceActionMapping.KeyAction);
                        DeviceMatrix.Add(ba);
                    }
                    catch (Exception)
                    {
                        // A failure while decoding or resolving still records the binding, as an
                        // empty macro named Macro, so the key keeps a macro action and the count
                        // stays in step.
                        var emptySequence = new List<IMacroAction>();
                        var macroData = new MacroModel() { Name = "Macro", MacroActionSequence = emptySequence };
                        ++CurrentInUsedMacroCount;

                        MacrosMap.Add(DeviceActionMapping.DeviceOffset, macroData);

                        var da = new MacroAction(macroManager, action_matrix, macroData, null);
                        var ba = new DeviceButtonAction(DeviceActionMapping.DeviceOffset, da, DeviceActionMapping.KeyAction);
                        DeviceMatrix.Add(ba);
                    }
                }
                else
                {
                    // Any other pair is mapped back to a keyboard action by finding the table
                    // entry whose two raw bytes equal it.
                    var ba_matrix_pair = Layout.Mutation.KeyboardActionTable.KeyMatrixMap.FirstOrDefault(x => x.Value.SequenceEqual(action_matrix));
                    var ba = new DeviceButtonAction(DeviceActionMapping.DeviceOffset, ba_matrix_pair.Key, DeviceActionMapping.KeyAction);
                    DeviceMatrix.Add(ba);
                }
            }

            // Regenerates the macro entries in Matrix and the Macros blocks from MacrosMap,
            // renumbering ids from 1 in map order.
            RebuildMacroData();

            // The initial CanSetMacro state is posted on the UI scheduler; it is true while fewer
            // than 30 macros are bound.
            RxApp.MainThreadScheduler.Schedule(() =>
            {
                Bus.SendMessage<bool>(CurrentInUsedMacroCount < MaxMacroCanSet, "CanSetMacro");
            });
        }

        public ISet<IDeviceButtonAction> GetKeyMatrix()
        {
            return DeviceMatrix;
        }

        /// <summary>
        /// USB HID modifier codes, paired by list index with the entries of KeyboardMacroPatch_PS2
        /// in ConvertFromTableToTable.
        /// </summary>
        static readonly List<byte[]> KeyboardMacroPatch_USB_HID = new List<byte[]>()
        {
                new byte[] { 0xE1 }, // Passcode patch Left Shift
                new byte[] { 0xE4 }, // Passcode patch Right Shift
                new byte[] { 0xE0 }, // Passcode patch Left Ctrl
                new byte[] { 0xE3 }, // Passcode patch Left WIN
                new byte[] { 0xE6 }, // Passcode patch Right WIN,
                new byte[] { 0xE7 }, // Passcode patch Context
                new byte[] { 0xE2 }, // Passcode patch Left Alt
                new byte[] { 0xE5 }, // Passcode patch Right Alt
        };

        /// <summary>
        /// PS/2 set 1 codes, some with the 0xE0 prefix, which are checked before the general
        /// scancode table.
        /// </summary>
        static readonly List<byte[]> KeyboardMacroPatch_PS2 = new List<byte[]>()
        {
                new byte[] { 0x2A }, // Passcode patch Left Shift
                new byte[] { 0x36 }, // Passcode patch Right Shift
                new byte[] { 0x1D }, // Passcode patch Left Ctrl
                new byte[] { 0xE0, 0x1D }, // Passcode patch Right Ctrl
                new byte[] { 0xE0, 0x5B }, // Passcode patch Left WIN
                new byte[] { 0xE0, 0x5C }, // Passcode patch Right WIN,
                new byte[] { 0x38 }, // Passcode patch Left Alt
                new byte[] { 0xE0, 0x38 }, // Passcode patch Right Alt
        };

        protected static byte[] ConvertFromTableToTable(byte[] scancode, List<byte[]> from, List<byte[]> to)
        {
            // Matches on the full byte sequence; null entries in the source list never match.
            var position = from.FindIndex(m => m == null ? false : m.SequenceEqual(scancode));

            // The mapping is by position: the entry at the same index in the other list is
            // returned, so the order of both lists defines it. No match gives null, and the caller
            // then falls back to the general table.
            if (position >= 0)
            {
                return to[position];
            }

            return null;
        }

        protected byte[] ConvertToUSBScancode(byte[] ps2set1, int layout)
        {
            // The patch table takes precedence over the general conversion.
            var result = ConvertFromTableToTable(ps2set1, KeyboardMacroPatch_PS2, KeyboardMacroPatch_USB_HID);
            if (result != null) return result;

            return Galbetor.Scancode.Table.Scancode.ConvertToUSBHID(ps2set1);
        }

        protected byte[] ConvertToPS2Set1(byte[] scancode_usb_hid, int layout)
        {
            // The same lookup in the other direction, used when macros are decoded from the
            // device.
            var result = ConvertFromTableToTable(scancode_usb_hid, KeyboardMacroPatch_USB_HID, KeyboardMacroPatch_PS2);
            if (result != null) return result;

            return Galbetor.Scancode.Table.Scancode.ConvertToPS2Set1(scancode_usb_hid);
        }

        protected void RebuildMacroData()
        {
            // Each macro becomes a 256-byte block: a 4-byte header with byte 1 set to 0x01, then
            // 4-byte records of flag, key and interval high and low bytes, so at most 63 records
            // fit.
            Macros.Clear();

            // Skip ctrl-alt-del (macro id 0)
            byte current_macro_id = 1;
            int layout = K500Extra.GetK500KeyboardLayout(Device);
            foreach (var item in MacrosMap)
            {
                // Points the key's matrix entry at the new id with the 0x09 macro marker; a key's
                // id can change when other macros have been removed.
                Matrix[item.Key * 2] = current_macro_id;
                Matrix[item.Key * 2 + 1] = 0x9;

                // macro binding 256
                var action_macro = new Byte[256];
                action_macro[1] = 0x01;
                // A null sequence still produces a header-only block, which the decoder reads as
                // an empty macro because key byte 5 is zero.
                if (item.Value.MacroActionSequence != null)
                {
                    int index = 4;
                    bool flag_seq_end = false;
                    foreach (var action in item.Value.MacroActionSequence)
                    {
                        // Each key or mouse action writes two bytes; only the first byte of the
                        // USB code is stored.
                        if (action is MacroReleaseKeyboardAction x)
                        {
                            var scancode = ConvertToUSBScancode(x.Scancode, layout);
                            action_macro[index++] = 0x10;
                            action_macro[index++] = scancode.First();
                            flag_seq_end = true;
                        }
                        else if (action is MacroPressKeyboardAction y)
                        {
                            var scancode = ConvertToUSBScancode(y.Scancode, layout);
                            action_macro[index++] = 0x0;
                            action_macro[index++] = scancode.First();
                            flag_seq_end = true;
                        }
                        else if (action is MacroPressMouseButtonAction press)
                        {
                            action_macro[index++] = 0x0;
                            // Mouse buttons are looked up in MacroMouseButtonMap, the same table
                            // whose values the constructor treats as mouse codes.
                            action_macro[index++] = Layout.Mutation.KeyboardActionTable.MacroMouseButtonMap[press.Scancode];
                            flag_seq_end = true;
                        }
                        else if (action is MacroReleaseMouseButtonAction release)
                        {
                            action_macro[index++] = 0x10;
                            action_macro[index++] = Layout.Mutation.KeyboardActionTable.MacroMouseButtonMap[release.Scancode];
                            flag_seq_end = true;
                        }
                        else if (action is MacroMouseWheelUpAction)
                        {
                            action_macro[index++] = 0x0;
                            action_macro[index++] = 0xF6;
                            flag_seq_end = true;
                        }
                        else if (action is MacroMouseWheelDownAction)
                        {
                            action_macro[index++] = 0x0;
                            action_macro[index++] = 0xF7;
                            flag_seq_end = true;
                        }
                        else if (action is MacroIntervalAction interval)
                        {
                            // Intervals before the first key or mouse action are dropped; after
                            // that, each interval fills bytes 2 and 3 of a record. The decoder
                            // reads fixed 4-byte records, so alignment holds only when every
                            // action is followed by one interval.
                            if (flag_seq_end)
                            {
                                // Stored in tens: 3000 becomes 300, written as 0x01, 0x2C.
                                var encode_interval = interval.Interval / 10;
                                action_macro[index++] = (byte)(encode_interval >> 8);
                                action_macro[index++] = (byte)(encode_interval);
                            }
                        }
                    }
                }

                Macros.Add(action_macro);
                Logger.Trace("set macro current_macro_id = {0}", current_macro_id);
                ++current_macro_id;
            }
        }

        /// <summary>
        /// Set current action.
        /// Notice here only action exchange, you still need to save something
        /// </summary>
        internal void SetAction(IDeviceButtonAction current, IBareButtonAction f)
        {
            // The old macro is released before the new action is checked, so swapping one macro
            // for another succeeds even at the limit.
            var position = FindPosition(current);
            MessageBus Bus = Splat.Locator.Current.GetService<MessageBus>(Device.DevicePath);

            // clear up
            if (current.CurrentAction is MacroAction)
            {
                // Removing the macro and rebuilding renumbers the remaining macro ids.
                --CurrentInUsedMacroCount;
                Bus.SendMessage<bool>(CurrentInUsedMacroCount < MaxMacroCanSet, "CanSetMacro");
                MacrosMap.Remove(position.DeviceOffset);
                RebuildMacroData();
            }

            // set new
            if (f is MacroAction cf_a)
            {
                // At the limit nothing changes and no packet is written; only a status bar notice
                // is sent.
                if (CurrentInUsedMacroCount < MaxMacroCanSet)
                {
                    // Dictionary.Add throws if the offset already holds a macro; the cleanup above
                    // removes the entry when the current action was a macro.
                    MacrosMap.Add(position.DeviceOffset, cf_a.MacroData);
                    RebuildMacroData();
                    ++CurrentInUsedMacroCount;
                    Bus.SendMessage<bool>(CurrentInUsedMacroCount < MaxMacroCanSet, "CanSetMacro");
                    current.CurrentAction = f;
                    WriteKeyMatrixPacket();
                }
                else
                {
                    var FormatText = Internationalization.FindString("Legion.Macro.Limitation");

                    MessageBus.Current.SendMessage<(string, int)>((string.Format(FormatText, MaxMacroCanSet), 3000), "NotifyOnlyStatusBar");
                }
            }
            else if (f is KBBaseAction cf_k)
            {
                // Keyboard actions are stored directly as their two raw matrix bytes at the key's
                // offset.
                var offset = position.DeviceOffset * 2;
                var kcf = Galbetor.Module.K500.Protocol.Layout.Mutation.KeyboardActionTable.GetKeyMatrixRaw(cf_k);
                Matrix[offset] = kcf[0];
                Matrix[offset + 1] = kcf[1];
                current.CurrentAction = f;
                WriteKeyMatrixPacket();
            }
        }

        /// <summary>
        /// Base64 of the last packet sent, used to skip repeated identical writes.
        /// </summary>
        string buffered_matrix_packet;
        protected void WriteKeyMatrixPacket()
        {
            // The packet is the matrix followed by every macro block in id order; a 256-byte
            // matrix with two macros gives 768 bytes.
            var packet = new List<byte>(Matrix);
            foreach (var item in Macros)
            {
                packet.AddRange(item);
            }

            var encode = Convert.ToBase64String(packet.ToArray());
            // The first call always sends, because the buffered packet starts as null.
            if (string.Compare(encode, buffered_matrix_packet) != 0)
            {
                buffered_matrix_packet = encode;
                // Publishes the Base64 packet together with the macro count on the device's bus.
                Splat.Locator.Current.GetService<MessageBus>(Device.DevicePath).SendMessage<(string, int)>((buffered_matrix_packet, MacrosMap.Count), "WriteKeyMatrixPacket");
            }
            else
            {
                Logger.Trace("Ignore Write");
            }
        }

        /// <summary>
        /// Macro limit shared by all instances, used for CanSetMacro and by SetAction.
        /// </summary>
        static int MaxMacroCanSet = 30;
    }
}
