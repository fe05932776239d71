/*
 * Converts a K300 keyboard's raw key table and macro blocks into button actions, and converts
 * edits back into raw bytes. The constructor reads 160 two-byte key entries. Entries marked 0x09
 * become macros, matched through the macro manager; all other entries become keyboard actions.
 * Matrix, Macros and MacrosMap are shared state: SetAction edits MacrosMap or Matrix,
 * RebuildMacroData regenerates the macro blocks and renumbers the macro entries in Matrix, and
 * WriteKeyMatrixPacket sends Matrix followed by the blocks over the device's message bus. A
 * running macro count is reported as a "CanSetMacro" flag against a limit of 30.
 */
using Galbetor.Database;
using Galbetor.Database.Macro;
using Galbetor.Database.Macro.Interface;
using Galbetor.Module.K300.Protocol.Layout.Mutation;
using Galbetor.Scancode.Table;
using Galbetor.Service;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyLayout;
using Galbetor.UI.Macro;
using NLog;
using ReactiveUI;
using Splat;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Input;

using ScanCodeUniversalTuple = System.Tuple<byte[], byte[], byte[], byte[], byte[]>;
using Split3KeySpliter = System.Tuple<byte[], uint, byte[], uint, byte[], uint>;
using MacroActionApplier = System.Collections.Generic.KeyValuePair<Galbetor.UI.KeyAction.Interface.IBareButtonAction, byte[]>;
using Layouts = System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Galbetor.UI.KeyAction.Interface.IBareButtonAction, byte[]>>;

using IDeviceButtonActionSet = System.Collections.Generic.ISet<Galbetor.UI.KeyAction.IDeviceButtonAction>;
using IMacroActionSequence = System.Collections.Generic.List<Galbetor.Database.Macro.Interface.IMacroAction>;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using LiteDB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Legion.Pelvevo;
using System.Reactive.Linq;

namespace Galbetor.Module.K300.Protocol
{
    public class KeyMatrix:ReactiveObject
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Raw key table, two bytes per device offset, with offset n at index n * 2; a macro entry
        /// holds its 1-based macro id followed by 0x09.
        /// </summary>
        public byte[] Matrix;
        /// <summary>
        /// One 256-byte block per macro, in id order, so that when concatenated the block for id n
        /// starts at (n - 1) * 256, which is where the constructor looks for it.
        /// </summary>
        public List<byte[]> Macros;

        /// <summary>
        /// Keyed by device offset; the enumeration order of this dictionary decides which macro id
        /// RebuildMacroData gives each key.
        /// </summary>
        public Dictionary<int, MacroModel> MacrosMap;
        public IDeviceButtonActionSet DeviceMatrix;
        /// <summary>
        /// Known key positions of the device; matrix entries whose offset has no position here are
        /// skipped during decoding.
        /// </summary>
        public readonly ISet<KeyPosition> DeviceDefaultActionMatrix;
        public int CurrentInUsedMacroCount = 0;

        private PrimitiveDevice Device;

        /// <summary>
        /// Parallel to KeyboardMacroPatch_PS2: the entry at index i here translates to the entry at
        /// the same index there and back, and these pairs are tried before the general scancode
        /// converter.
        /// </summary>
        private static readonly List<byte[]> KeyboardMacroPatch_USB_HID = new List<byte[]>()
        {
            new byte[]{0xE1},
            new byte[]{0xE4},
            new byte[]{0xE0},
            new byte[]{0xE3},

            new byte[]{0xE6},
            new byte[]{0xE7},

            new byte[]{0xE2},
            new byte[]{0xE5}
        };

        private static readonly List<byte[]> KeyboardMacroPatch_PS2 = new List<byte[]>()
        {
            new byte[]{ 0x2A },
            new byte[]{ 0x36 },
            new byte[]{ 0x1D },
            new byte[]{ 0xE0, 0x1D },

            new byte[]{ 0xE0, 0x5B },
            new byte[]{ 0xE0, 0x5C },

            new byte[]{ 0x38 },
            new byte[]{ 0xE0, 0x38 },
        };

        private static int MaxMacroCanSet = 30;

        /// <summary>
        /// Matches on the default action, so this returns null when no known position has the
        /// button's default action.
        /// </summary>
        protected KeyPosition FindPosition(IDeviceButtonAction da)
        {
            return DeviceDefaultActionMatrix.FirstOrDefault(x => x.KeyAction.Equals(da.DefaultAction));
        }

        public KeyMatrix(PrimitiveDevice device, MacroManager macroManager, byte[] matrix, byte[] macros, ISet<KeyPosition> device_action_matrix)
        {
            CurrentInUsedMacroCount = 0;

            Matrix = matrix;

            MacrosMap = new Dictionary<int, MacroModel>();
            Macros = new List<byte[]>();
            Device = device;
            // The bus is resolved per device path, so CanSetMacro messages reach only listeners of
            // this device.
            var Bus = Locator.Current.GetService<MessageBus>(Device.DevicePath);

            DeviceMatrix = new HashSet<IDeviceButtonAction>();
            DeviceDefaultActionMatrix = device_action_matrix;

            // Expects matrix to hold at least 0xa0 * 2 = 320 bytes, one two-byte entry per offset
            // read below.
            BinaryReader hid_reader = new BinaryReader(new MemoryStream(matrix));

            var k300_layout_id = K300Extra.GetK300KeyboardLayout(Device);

            var macro_mouse_set = new HashSet<byte>(KeyboardActionTable.MacroMouseButtonMap.Values);
            for (int cpu_kb_id = 0; cpu_kb_id < 0xa0; cpu_kb_id++)
            {
                var rkb = hid_reader.ReadBytes(2);

                // An all-zero entry marks an unassigned slot and produces no button action.
                if (rkb[0] == 0x00 && rkb[1] == 0x00)
                {
                    Logger.Trace("Ignore device offset empty {0}", cpu_kb_id);
                    continue;
                }

                var corresponding_device_offset = DeviceDefaultActionMatrix.FirstOrDefault(x => x.DeviceOffset == cpu_kb_id);
                if (corresponding_device_offset == null)
                {
                    Logger.Trace("Ignore device offset {0}", cpu_kb_id);
                    continue;
                }

                // rkb[0] is the 1-based macro id, so id 3 reads the block starting at (3 - 1) *
                // 256 = 512 in macros.
                if (rkb[1] == 0x09) // handling for Macro Data
                {
                    var macro_addr = (rkb[0] - 0x01) * 256;
                    IMacroActionSequence macro_action_sequence = new IMacroActionSequence();

                    try
                    {
                        // After a 4-byte header, records are 4 bytes each: byte 0 is 0x00 for
                        // press or 0x10 for release, byte 1 is the code, and bytes 2-3 are a
                        // big-endian delay; offsets 4 through 252 allow at most 63 records.
                        for (var macro_data_offset = macro_addr + 4; macro_data_offset < (macro_addr + 256); macro_data_offset += 4)
                        {
                            // A zero code ends the macro; the zero-filled tail that
                            // RebuildMacroData leaves in each block serves as this terminator.
                            if (macros[macro_data_offset + 1] == 0x00)
                            {
                                break;
                            }

                            // Codes that are not mouse codes are keyboard keys, converted to PS/2
                            // set 1; an action byte other than 0x00 or 0x10 adds no key action,
                            // but its delay is still added below.
                            if (!macro_mouse_set.Contains(macros[macro_data_offset + 1]))
                            {
                                var ps2 = ConvertToPS2Set1(new byte[] { macros[macro_data_offset + 1] }, k300_layout_id);
                                if (macros[macro_data_offset] == 0x10)
                                {
                                    macro_action_sequence.Add(new MacroReleaseKeyboardAction()
                                    {
                                        Scancode = ps2
                                    });
                                }
                                else if (macros[macro_data_offset] == 0x00)
                                {
                                    macro_action_sequence.Add(new MacroPressKeyboardAction()
                                    {
                                        Scancode = ps2
                                    });
                                }
                            }
                            else
                            {
                                // Releases cover only the five buttons; a release record carrying
                                // a wheel code adds nothing except its delay.
                                if (macros[macro_data_offset] == 0x10)
                                {
                                    switch (macros[macro_data_offset + 1])
                                    {
                                        case 0xF0:
                                            macro_action_sequence.Add(new MacroReleaseMouseButtonAction()
                                            {
                                                Scancode = MouseButton.Left
                                            });
                                            break;

                                        case 0xF1:
                                            macro_action_sequence.Add(new MacroReleaseMouseButtonAction()
                                            {
                                                Scancode = MouseButton.Right
                                            });
                                            break;

                                        case 0xF2:
                                            macro_action_sequence.Add(new MacroReleaseMouseButtonAction()
                                            {
                                                Scancode = MouseButton.Middle
                                            });
                                            break;

                                        case 0xF4:
                                            macro_action_sequence.Add(new MacroReleaseMouseButtonAction()
                                            {
                                                Scancode = MouseButton.XButton2
                                            });
                                            break;

                                        case 0xF5:
                                            macro_action_sequence.Add(new MacroReleaseMouseButtonAction()
                                            {
                                                Scancode = MouseButton.XButton1
                                            });
                                            break;
                                    }
                                }

                                if (macros[macro_data_offset] == 0x00)
                                {
                                    switch (macros[macro_data_offset + 1])
                                    {
                                        case 0xF0:
                                            macro_action_sequence.Add(new MacroPressMouseButtonAction()
                                            {
                                                Scancode = MouseButton.Left
                                            });
                                            break;

                                        case 0xF1:
                                            macro_action_sequence.Add(new MacroPressMouseButtonAction()
                                            {
                                                Scancode = MouseButton.Right
                                            });
                                            break;

                                        case 0xF2:
                                            macro_action_sequence.Add(new MacroPressMouseButtonAction()
                                            {
                                                Scancode = MouseButton.Middle
                                            });
                                            break;

                                        case 0xF4:
                                            macro_action_sequence.Add(new MacroPressMouseButtonAction()
                                            {
                                                Scancode = MouseButton.XButton2
                                            });
                                            break;

                                        case 0xF5:
                                            macro_action_sequence.Add(new MacroPressMouseButtonAction()
                                            {
                                                Scancode = MouseButton.XButton1
                                            });
                                            break;

                                        case 0xF6:
                                            macro_action_sequence.Add(new MacroMouseWheelUpAction()
                                            {

                                            });
                                            break;

                                        case 0xF7:
                                            macro_action_sequence.Add(new MacroMouseWheelDownAction()
                                            {

                                            });
                                            break;

                                        default:
                                            break;
                                    }
                                }
                            }

                            // Delays are stored divided by ten, so bytes 0x01 0x2C give 300 * 10 =
                            // 3000; every record adds an interval action, even when its delay is
                            // zero.
                            var delay = (uint)((macros[macro_data_offset + 2] << 8 | macros[macro_data_offset + 3]) * 10);

                            macro_action_sequence.Add(new MacroIntervalAction()
                            {
                                Interval = delay
                            });
                        }
                        // Looks up the stored macro model that has this decoded action sequence.
                        var macroModel = macroManager.FindByMacroActionSequence(macro_action_sequence);

                        CurrentInUsedMacroCount += 1;

                        MacrosMap.Add(corresponding_device_offset.DeviceOffset, macroModel);

                        // The action keeps the raw two matrix bytes, including the macro id.
                        var aciton = new MacroAction(macroManager, rkb, macroModel);
                        Logger.Trace("macon {0} at {1}", macroModel.Name, corresponding_device_offset.Offset);
                        var deviceButtonAction = new DeviceButtonAction(corresponding_device_offset.DeviceOffset, aciton, corresponding_device_offset.KeyAction);
                        DeviceMatrix.Add(deviceButtonAction);
                    }
                    catch (Exception)
                    {
                        // Any exception while decoding or matching, for example a macro id
                        // pointing past the end of macros, still registers the key as a macro with
                        // an empty sequence named "Macro", so the count and map stay in step with
                        // Matrix.
                        IMacroActionSequence empty_action_sequence = new List<IMacroAction>();

                        var macroModel = new MacroModel()
                        {
                            Name = "Macro",
                            MacroActionSequence = empty_action_sequence
                        };

                        CurrentInUsedMacroCount += 1;

                        MacrosMap.Add(corresponding_device_offset.DeviceOffset, macroModel);

                        var aciton = new MacroAction(macroManager, rkb, macroModel);
                        var deviceButtonAction = new DeviceButtonAction(corresponding_device_offset.DeviceOffset, aciton, corresponding_device_offset.KeyAction);
                        DeviceMatrix.Add(deviceButtonAction);
                    }
                }
                else
                {
                    // Finds the keyboard action whose raw two bytes equal this entry; when nothing
                    // matches, FirstOrDefault yields a default pair.
                    var ir = KeyboardActionTable.KeyMatrixMap.FirstOrDefault(x => x.Value.SequenceEqual(rkb));
                    // Entries with a zero first byte or 0x0c as the second byte are shown under
                    // the name "Fn".
                    if (rkb[0] == 0 || rkb[1] == 0x0c)
                    {
                        ir.Key.Name = "Fn";
                    }

                    var deviceButtonAction = new DeviceButtonAction(corresponding_device_offset.DeviceOffset, ir.Key, corresponding_device_offset.KeyAction);
                    DeviceMatrix.Add(deviceButtonAction);
                }
            }

            // Renumbers macro ids in map order, which can rewrite the macro entries just read from
            // Matrix, and fills Macros so that a later write has blocks to send.
            RebuildMacroData();

            // The flag is posted on the UI scheduler rather than sent directly from the
            // constructor.
            System.Reactive.Concurrency.Scheduler.Schedule(RxApp.MainThreadScheduler, () =>
            {
                Bus.SendMessage(CurrentInUsedMacroCount < MaxMacroCanSet, "CanSetMacro");
            });
        }

        /// <summary>
        /// Returns the live set, so callers see later changes made through SetAction.
        /// </summary>
        public IDeviceButtonActionSet GetKeyMatrix()
        {
            return DeviceMatrix;
        }

        /// <summary>
        /// Returns the entry at the same index in to, or null when scancode is not in from; null
        /// entries in from are never matched.
        /// </summary>
        protected static byte[] ConvertFromTableToTable(byte[] scancode, List<byte[]> from, List<byte[]> to)
        {
            var originIndex = from.FindIndex(m => m != null && m.SequenceEqual(scancode));
            if (originIndex >= 0)
            {
                return to[originIndex];
            }
            return null;
        }

        /// <summary>
        /// The two-byte patch sequences map to single-byte HID codes here; any other scancode goes
        /// to the general table converter.
        /// </summary>
        protected byte[] ConvertToUSBScancode(byte[] ps2set1, int layout)
        {
            byte[] trans = ConvertFromTableToTable(ps2set1, KeyboardMacroPatch_PS2, KeyboardMacroPatch_USB_HID);
            if (trans != null)
                return trans;

            return Galbetor.Scancode.Table.Scancode.ConvertToUSBHID(ps2set1);
        }

        protected byte[] ConvertToPS2Set1(byte[] scancode_usb_hid, int layout)
        {
            byte[] trans = ConvertFromTableToTable(scancode_usb_hid, KeyboardMacroPatch_USB_HID, KeyboardMacroPatch_PS2);
            if (trans != null)
                return trans;

            return Galbetor.Scancode.Table.Scancode.ConvertToPS2Set1(scancode_usb_hid);
        }

        /// <summary>
        /// Rebuilds every macro block from MacrosMap and gives ids 1, 2, 3 and so on in dictionary
        /// order, writing each id and 0x09 into that key's Matrix entry.
        /// </summary>
        protected void RebuildMacroData()
        {
            Macros.Clear();
            byte macro_id = 0x01;

            var k300_layout_id = K300Extra.GetK300KeyboardLayout(Device);

            foreach (var macro in MacrosMap)
            {
                Matrix[macro.Key * 2] = macro_id;
                Matrix[macro.Key * 2 + 1] = 0x09;

                // A zeroed 256-byte block with header byte 1 set to 0x01; unused bytes remain zero
                // and act as the terminator.
                byte[] output = new byte[0x100];
                output[0x01] = 0x01;

                if (macro.Value.MacroActionSequence != null)
                {
                    int output_count = 4;
                    // Interval bytes are written only once at least one action has been written,
                    // so a leading interval is dropped; after that, every interval adds two bytes,
                    // completing a 4-byte record with the preceding action.
                    bool flag = false;
                    foreach (var m in macro.Value.MacroActionSequence)
                    {
                        if (m is MacroReleaseKeyboardAction release_key_seq)
                        {
                            var scancode = ConvertToUSBScancode(release_key_seq.Scancode, k300_layout_id);
                            output[output_count] = 0x10;
                            output_count++;
                            // Only the first byte of the converted scancode fits in the record's
                            // code byte.
                            output[output_count] = scancode.First();
                            output_count++;

                            flag = true;
                        }
                        else if (m is MacroPressKeyboardAction press_key_seq)
                        {
                            var scancode = ConvertToUSBScancode(press_key_seq.Scancode, k300_layout_id);
                            output[output_count] = 0x00;
                            output_count++;
                            output[output_count] = scancode.First();
                            output_count++;

                            flag = true;
                        }
                        else if (m is MacroPressMouseButtonAction press_mouse_button)
                        {
                            output[output_count] = 0x00;
                            output_count++;
                            // Mouse buttons use the same code table the constructor checks against
                            // when it decodes macros.
                            output[output_count] = KeyboardActionTable.MacroMouseButtonMap[press_mouse_button.Scancode];
                            output_count++;

                            flag = true;
                        }
                        else if (m is MacroReleaseMouseButtonAction release_mouse_button)
                        {
                            output[output_count] = 0x10;
                            output_count++;
                            output[output_count] = KeyboardActionTable.MacroMouseButtonMap[release_mouse_button.Scancode];
                            output_count++;

                            flag = true;
                        }
                        else if (m is MacroMouseWheelUpAction)
                        {
                            output[output_count] = 0x00;
                            output_count++;
                            // Wheel up and wheel down are written only as press records, which
                            // matches how the constructor decodes them.
                            output[output_count] = 0xf6;
                            output_count++;

                            flag = true;
                        }
                        else if (m is MacroMouseWheelDownAction)
                        {
                            output[output_count] = 0x00;
                            output_count++;
                            output[output_count] = 0xf7;
                            output_count++;

                            flag = true;
                        }
                        else if (m is MacroIntervalAction interval)
                        {
                            if (flag)
                            {
                                // Integer division: an Interval of 3005 becomes 300, written as
                                // 0x01 0x2C, and reads back as 3000; only the low 16 bits of the
                                // quotient survive the byte casts.
                                var value = ((interval.Interval * 1) / 10);

                                output[output_count] = (byte)((value >> 8));
                                output_count++;
                                output[output_count] = (byte)(value);
                                output_count++;
                            }
                        }
                    }
                }

                // A model with a null sequence still produces a block holding just the header, so
                // the ids stay aligned with the blocks.
                Macros.Add(output);

                Logger.Trace("set macro current_macro_id = {0}", macro_id);
                macro_id++;
            }
        }

        /// <summary>
        /// Replaces the action on a key. Any macro already on the key is removed first, then the
        /// new macro or keyboard action is stored in MacrosMap or Matrix, and the packet is sent.
        /// </summary>
        internal void SetAction(IDeviceButtonAction current, IBareButtonAction f)
        {
            var dialog_key = FindPosition(current);

            var Bus = Locator.Current.GetService<MessageBus>(Device.DevicePath);
            // Removing the old macro frees a slot before the limit check below, so swapping one
            // macro for another works even at the limit.
            if (current.CurrentAction is MacroAction origin_ma_camp)
            {
                CurrentInUsedMacroCount -= 1;
                Bus.SendMessage(CurrentInUsedMacroCount < MaxMacroCanSet, "CanSetMacro");

                MacrosMap.Remove(dialog_key.DeviceOffset);
                RebuildMacroData();
            }

            if (f is MacroAction ma)
            {
                // At the limit, the method returns after a status-bar notice without changing
                // CurrentAction or sending a packet; any old macro on this key has already been
                // removed from the map.
                if (CurrentInUsedMacroCount >= MaxMacroCanSet)
                {
                    string message = Internationalization.FindString("Legion.Macro.Limitation");
                    MessageBus.Current.SendMessage((string.Format(message, MaxMacroCanSet), 3000), "NotifyOnlyStatusBar");
                    return;
                }

                // The removal above clears this offset when the key held a macro, so Add can add
                // it again without a duplicate key.
                MacrosMap.Add(dialog_key.DeviceOffset, ma.MacroData);
                RebuildMacroData();
                CurrentInUsedMacroCount += 1;
                Bus.SendMessage(CurrentInUsedMacroCount < MaxMacroCanSet, "CanSetMacro");

                current.CurrentAction = f;

                WriteKeyMatrixPacket();
            }
            else if (f is KBBaseAction kba)
            {
                // Writes the action's raw two bytes straight into this key's entry in Matrix.
                var matrix_array_index = dialog_key.DeviceOffset * 2;
                var result = KeyboardActionTable.GetKeyMatrixRaw(kba);
                Matrix[matrix_array_index] = result[0];
                Matrix[matrix_array_index + 1] = result[1];

                current.CurrentAction = f;

                WriteKeyMatrixPacket();
            }
        }

        /// <summary>
        /// Base64 form of the last packet sent, used to suppress identical writes.
        /// </summary>
        string buffered_matrix_packet;

        /// <summary>
        /// Concatenates Matrix with every macro block and sends the result only when it differs
        /// from the last packet sent.
        /// </summary>
        protected void WriteKeyMatrixPacket()
        {
            List<byte> output = new List<byte>(Matrix);
            foreach (var m in Macros)
            {
                output.AddRange(m);
            }

            var test = Convert.ToBase64String(output.ToArray());

            // buffered_matrix_packet starts as null, which compares lower than any string, so the
            // first call always sends.
            if (string.Compare(test, buffered_matrix_packet) != 0)
            {
                buffered_matrix_packet = test;
                var Bus = Locator.Current.GetService<MessageBus>(Device.DevicePath);

                // The message carries the Base64 packet together with the number of macros in it.
                Bus.SendMessage((buffered_matrix_packet, MacrosMap.Count), "WriteKeyMatrixPacket");
            }
            else
            {
                Logger.Trace("Ignore Write");
            }
        }




    }
}
