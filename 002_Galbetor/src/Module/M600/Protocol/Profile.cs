/*
 * Decodes one profile's raw bytes into editable fields and re-encodes them. Parse and GetRawPacket
 * walk the same field order, so their layouts must change together. The slot table has two views:
 * KeyMatrix holds each slot's raw 5-byte entry, and DeviceMatrix holds the decoded actions.
 * M600LayoutKeyboard ties a slot number to its default action. Macros live outside the profile
 * block as id-prefixed opcode streams; ConvertMacro writes them and ParseKeyMatrix reads them.
 * Every setter rebuilds the shared ProfileRaw and invokes Updata, and most also post a message on
 * the MessageBus registered for the device's path.
 */
using Galbetor.Module.M600.Protocol.Layout.Mutation;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyAction.Mouse;
using Galbetor.Database.Macro;
using Galbetor.Database.Macro.Interface;
using Galbetor.Scancode.Table;
using Galbetor.Service;
using NLog;
using ReactiveUI;
using Splat;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galbetor.UI.Macro;
using System.Windows.Media;
using System.Windows;
using Legion.Pelvevo;
using System.Windows.Input;
using System.Windows.Controls;
using Galbetor.UI;

namespace Galbetor.Module.M600.Protocol
{
    public class Profile
    {
        /// <summary>
        /// Thirty bytes read at offset 2 and written back as they are.
        /// </summary>
        public byte[] Name;

        /// <summary>
        /// Raw 5-byte entry for each of the 11 slots, indexed by slot number. WriteKeyActionPacket
        /// replaces an entry before the packet is rebuilt.
        /// </summary>
        public List<byte[]> KeyMatrix;

        /// <summary>
        /// Four pairs of UInt16 DPI table indexes. SetDPIOptionX stores the same index in both
        /// halves of a pair.
        /// </summary>
        public List<ushort[]> PerformanceOptions;

        public byte PerformanceReportRate;

        public byte PerformanceCurrentDPI;

        public byte PerformanceDefaultDPI;

        /// <summary>
        /// Stored as the option count minus one; GetPerformanceOptionsCount adds the one back.
        /// </summary>
        public byte PerformanceOptionsCount;

        public List<byte> PerformanceLockXY;

        public byte SurfacePixThresh;

        public byte SurfaceMinSq;

        public byte UnusedAcc, UnusedLightness, UnusedSleep;

        public Lighting LightingChannelParam;

        private readonly PrimitiveDevice Device;

        /// <summary>
        /// MacroIdMap combines this with a slot number to give the macro id, so the id depends on
        /// both the profile and the slot.
        /// </summary>
        public readonly byte ProfileHardwareIndex;

        /// <summary>
        /// Current and default action for every slot. GetRawPacket collects the profile's macros
        /// from here, not from KeyMatrix.
        /// </summary>
        public ISet<IDeviceButtonAction> DeviceMatrix;

        internal byte[] ConvertMacro(int button_offset, MacroAction m, bool for_device = true)
        {
            // The device form opens with a 35-byte header. It has five bytes that also serve as
            // the key-matrix entry (0xF2, the macro id, three zeros), then 27 zero bytes, a zero
            // press delay and a two-byte zero release delay.
            byte[] MacroEnd = new byte[27];
            byte MacroPressDelay = 0;
            var MacroReleaseDelay = BitConverter.GetBytes((Int16)0).Reverse();
            var macro_editor_raw_data = new List<byte>();
            var macro_id = MacroIdMap.GetMacroId(ProfileHardwareIndex, button_offset);
            if (for_device)
            {
                macro_editor_raw_data.AddRange(new byte[] { 0xF2, macro_id, 0x00, 0x00, 0x00 });
                macro_editor_raw_data.AddRange(MacroEnd);
                macro_editor_raw_data.Add(MacroPressDelay);
                macro_editor_raw_data.AddRange(MacroReleaseDelay);
            }
            else
            {
                // The stored form is just the id followed by opcodes. ParseKeyMatrix finds it by
                // matching byte 0 against byte 1 of a 0xF2 key-matrix entry, then reads from byte
                // 1.
                macro_editor_raw_data.Add(macro_id);
            }
            // Each action becomes one opcode byte plus any operand. An item that matches no branch
            // adds nothing.
            foreach (var item in m.MacroData.MacroActionSequence)
            {
                if (item is MacroReleaseKeyboardAction release_keyboard_action)
                {
                    // Only the first byte of the HID code is kept. ParseKeyMatrix turns that
                    // single byte back into a PS/2 set 1 code.
                    byte[] HIDScancode = Scancode.Table.Scancode.ConvertToUSBHID(release_keyboard_action.Scancode);
                    macro_editor_raw_data.Add(0x03);
                    macro_editor_raw_data.Add(HIDScancode[0]);
                }
                else if (item is MacroPressKeyboardAction press_keyboard_action)
                {
                    byte[] HIDScancode = Scancode.Table.Scancode.ConvertToUSBHID(press_keyboard_action.Scancode);
                    macro_editor_raw_data.Add(0x02);
                    macro_editor_raw_data.Add(HIDScancode[0]);

                }
                else if (item is MacroIntervalAction interval_action)
                {
                    macro_editor_raw_data.Add(0x01);
                    // Reversing BitConverter's host-order bytes gives big-endian on little-endian
                    // hosts. For example, 300 becomes 0x01, 0x01, 0x2C. The cast keeps the low 16
                    // bits, which ParseKeyMatrix reads back as a UInt16.
                    var bytes_array = BitConverter.GetBytes((Int16)interval_action.Interval).Reverse().ToArray();
                    macro_editor_raw_data.AddRange(bytes_array);
                }
                if (item is MacroPressMouseButtonAction mb1)
                {
                    macro_editor_raw_data.Add(0x04);
                    // The one-byte button code comes from MacroMouseButtonMap, and ParseKeyMatrix
                    // maps it back with ConvertMacroMouseButton.
                    macro_editor_raw_data.Add(MouseActionTable.MacroMouseButtonMap[mb1.Scancode]);
                }
                if (item is MacroReleaseMouseButtonAction mb2)
                {
                    macro_editor_raw_data.Add(0x05);
                    macro_editor_raw_data.Add(MouseActionTable.MacroMouseButtonMap[mb2.Scancode]);
                }
                if (item is MacroMouseWheelUpAction)
                {
                    macro_editor_raw_data.Add(0x08);
                }
                if (item is MacroMouseWheelDownAction)
                {
                    macro_editor_raw_data.Add(0x09);
                }

            }
            return macro_editor_raw_data.ToArray();
        }

        internal void DoSetAction(IDeviceButtonAction current, IBareButtonAction f)
        {
            // The slot is found through the default action: first the layout entry, then the
            // DeviceMatrix entry with that same default action, which may be current itself.
            var kp = M600LayoutKeyboard.GetDefaultPosition(current.DefaultAction);
            var old = DeviceMatrix.FirstOrDefault(x => x.DefaultAction.Equals(kp.KeyAction));
            var old_macro_id = MacroIdMap.GetMacroId(ProfileHardwareIndex, kp.DeviceOffset);
            // A macro with a null sequence, or an action that is not a macro, mouse or
            // KBBaseAction, changes nothing.
            if (f is MacroAction macro_action && macro_action.MacroData.MacroActionSequence != null)
            {
                var data = ConvertMacro(kp.DeviceOffset, macro_action);

                // Assigned before the write because WriteKeyActionPacket rebuilds the macro list
                // from DeviceMatrix. Assigning afterwards would leave this macro out of
                // ProfileRaw.
                old.CurrentAction = f;
                WriteKeyActionPacket(data, kp.DeviceOffset);

                current.CurrentAction = f;
            }
            else if (f is MouseButtonAction mouse_action)
            {
                // Mouse and keyboard actions share one encoder that yields the slot's key-matrix
                // bytes.
                var mouse_action_packet_data = MouseActionTable.GetKeyMatrixRaw(mouse_action);

                old.CurrentAction = f;
                WriteKeyActionPacket(mouse_action_packet_data, kp.DeviceOffset);

                current.CurrentAction = f;
            }
            else if (f is KBBaseAction keyboard_action)
            {
                var keyboard_action_packet_data = MouseActionTable.GetKeyMatrixRaw(keyboard_action);

                old.CurrentAction = f;
                WriteKeyActionPacket(keyboard_action_packet_data, kp.DeviceOffset);

                current.CurrentAction = f;
            }
        }

        /// <summary>
        /// Number of slots mapped to left click. ParseKeyMatrix seeds it and SetAction keeps it
        /// current.
        /// </summary>
        int LeftButtonCount = 0;

        internal void SetAction(IDeviceButtonAction current, IBareButtonAction f)
        {
            // Works on a copy so the count only changes once the edit is accepted. With one
            // left-click slot, replacing it with Right gives cnt 0, so the edit is refused. With
            // two, cnt is 1, the edit proceeds and the count becomes 1.
            var cnt = LeftButtonCount;
            if (current.CurrentAction is MouseButtonAction m1 && m1.Scancode == MouseButton.Left)
            {
                if (f is MouseButtonAction m2)
                {
                    if (m2.Scancode != MouseButton.Left)
                    {
                        cnt--;
                    }
                }
                else
                {
                    cnt--;
                }
                if (cnt < 1)
                {
                    // Shows a modal message and returns before DoSetAction, so neither the device
                    // nor ProfileRaw is touched.
                    new LegionMessageWindow(CurrentDeviceClient.Disposables)
                    {
                        Owner = Application.Current.MainWindow,
                        MessageText = { Text = Internationalization.FindString("Legion.Mouse.LeftButtonMessage") }
                    }.ShowDialog();
                    return;
                }
                LeftButtonCount--;

            }
            if (f is MouseButtonAction m3 && m3.Scancode == MouseButton.Left)
            {
                // If a left click replaces a left click, this cancels the decrement above and the
                // count stays the same.
                LeftButtonCount++;
            }
            DoSetAction(current, f);
        }

        protected void WriteKeyActionPacket(byte[] data, int position)
        {
            string encoded = Convert.ToBase64String(data);
            var bus = Locator.Current.GetService<MessageBus>(Device.DevicePath);
            // Only the first five bytes go into KeyMatrix. For a macro that is the 0xF2 entry,
            // while the whole data string still goes to the device.
            KeyMatrix[position] = data.Take(5).ToArray();

            (ProfileRaw.ProfileRawPacket, ProfileRaw.ProfileMacroData) = GetRawPacket();
            // Fired after ProfileRaw is refreshed, so listeners see the new bytes.
            ProfileRaw.Updata?.Invoke();
            // The device message carries the base64 text of the full data and the slot number.
            bus.SendMessage((encoded, position), "WriteActionPacket");
        }

        private byte[] Reserved1;

        private ProfileRaw ProfileRaw;

        /// <summary>
        /// Writes the fields in Parse's order. Offsets are 0 reserved, 2 name, 32 key matrix, 87
        /// DPI pairs, 103 to 106 rate, current DPI, default DPI and count, 107 lock bytes, 113
        /// surface, 115 unused bytes and 118 lighting.
        /// </summary>
        public (byte[] profile_raw, List<byte[]> profile_macro_data) GetRawPacket()
        {
            MemoryStream mem_stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(mem_stream);
            writer.Write(Reserved1);
            writer.Write((byte[])Name);
            // key matrix
            foreach (var item in KeyMatrix)
            {
                writer.Write(item);
            }
            // performace options
            foreach (var (option, option_) in PerformanceOptions.Select(x => (x[0], x[1])))
            {
                writer.Write(option);
                writer.Write(option_);
            }
            writer.Write(PerformanceReportRate);
            writer.Write(PerformanceCurrentDPI);
            writer.Write(PerformanceDefaultDPI);
            writer.Write(PerformanceOptionsCount);
            foreach (var item in PerformanceLockXY)
            {
                writer.Write(item);
            }
            writer.Write(SurfacePixThresh);
            writer.Write(SurfaceMinSq);
            writer.Write(UnusedAcc);
            writer.Write(UnusedLightness);
            writer.Write(UnusedSleep);
            writer.Write(LightingChannelParam.GetPacketRaw());

            var macro_packet = new List<byte[]>();
            // Only slots whose current action is a macro contribute, each in its stored
            // id-plus-opcodes form, in the set's enumeration order.
            foreach (var item in DeviceMatrix)
            {
                var kp = M600LayoutKeyboard.GetDefaultPosition(item.DefaultAction);
                if (item.CurrentAction is MacroAction macro_action)
                {
                    macro_packet.Add(ConvertMacro(kp.DeviceOffset, macro_action, false));
                }
            }

            // GetBuffer can return more bytes than were written, so the result is cut to the
            // stream length.
            return (mem_stream.GetBuffer().Take(
                (int)mem_stream.Length).ToArray(), macro_packet);
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        DeviceClient CurrentDeviceClient;

        public Profile(DeviceClient device, ProfileRaw profile_raw, int profile_index)
        {
            // These fields are set before Parse because ParseKeyMatrix uses CurrentDeviceClient,
            // and Lighting receives Device and ProfileRaw.
            this.ProfileRaw = profile_raw;
            BinaryReader reader = new BinaryReader(new MemoryStream(profile_raw.ProfileRawPacket));
            ProfileHardwareIndex = (byte)profile_index;
            CurrentDeviceClient = device;
            Device = device.Device;
            Parse(reader, profile_raw.ProfileMacroData, device.CurrentMacroManager as MacroManager);
        }

        public int GetDPIOptionX(int index)
        {
            // Reads only the first index of the pair and converts it to DPI through the table.
            return DPITable.Index2DPI[PerformanceOptions[index][0]];
        }

        public void SetDPIOptionX(int index, int DPI)
        {
            PerformanceOptions[index][0] = DPITable.DPI2Index[DPI];
            PerformanceOptions[index][1] = DPITable.DPI2Index[DPI];
            // Both halves hold the same index, so the first is sent twice. The message goes out
            // before ProfileRaw is rebuilt.
            Locator.Current.GetService<MessageBus>(Device.DevicePath).SendMessage((index, (int)PerformanceOptions[index][0], (int)PerformanceOptions[index][0]), "WritePerformanceValuePacket");

            (ProfileRaw.ProfileRawPacket, ProfileRaw.ProfileMacroData) = GetRawPacket();
            ProfileRaw.Updata?.Invoke();
        }

        public void SetLightingEffect(byte channel, int effect, Color c, Color c_alt)
        {
            // Only ProfileRaw is refreshed here; this method posts no bus message.
            LightingChannelParam.SetLightingEffect(channel, effect, c, c_alt);
            var (new_packet_raw, new_packet_macro) = GetRawPacket();
            ProfileRaw.ProfileRawPacket = new_packet_raw;
            ProfileRaw.ProfileMacroData = new_packet_macro;
            ProfileRaw.Updata?.Invoke();
        }

        public int GetReportRate()
        {
            // Maps the stored byte to a selection index: 0x08 gives 0, 0x04 gives 1, 0x02 gives 2
            // and 0x00 gives 3. Any other byte gives -1.
            switch (PerformanceReportRate)
            {
                case 0x00:
                    return 3;
                case 0x02:
                    return 2;
                case 0x04:
                    return 1;
                case 0x08:
                    return 0;
                default:
                    return -1;
            }
        }

        public void SetReportRate(int index)
        {
            int v = 0;
            // Inverse of GetReportRate. An index outside 0 to 3 leaves v at 0, the same byte as
            // index 3.
            switch (index)
            {
                case 0:
                    v = 0x08;
                    break;
                case 1:
                    v = 0x04;
                    break;
                case 2:
                    v = 0x02;
                    break;
                case 3:
                    v = 0x00;
                    break;
            }
            PerformanceReportRate = (byte)v;
            (ProfileRaw.ProfileRawPacket, ProfileRaw.ProfileMacroData) = GetRawPacket();
            ProfileRaw.Updata?.Invoke();

            Locator.Current.GetService<MessageBus>(Device.DevicePath).SendMessage(v, "WriteReportRatePacket");
        }

        public void SetPerformanceActiveIndex(int active)
        {
            SetPerformanceActiveIndexWithoutNotifiyDevice(active);
            Locator.Current.GetService<MessageBus>(Device.DevicePath).SendMessage((int)PerformanceCurrentDPI, "WriteDPIActiveIndexPacket");
        }

        public void SetPerformanceActiveIndexWithoutNotifiyDevice(int active)
        {
            // Updates only the stored byte and ProfileRaw. SetPerformanceActiveIndex adds the
            // device message.
            PerformanceCurrentDPI = (byte)active;
            (ProfileRaw.ProfileRawPacket, ProfileRaw.ProfileMacroData) = GetRawPacket();
            ProfileRaw.Updata?.Invoke();
        }

        public void SetPerformanceOptionsCount(int count)
        {
            // A count of 4 is stored and sent as 3.
            PerformanceOptionsCount = (byte)(count - 1);
            (ProfileRaw.ProfileRawPacket, ProfileRaw.ProfileMacroData) = GetRawPacket();
            ProfileRaw.Updata?.Invoke();
            Locator.Current.GetService<MessageBus>(Device.DevicePath).SendMessage((int)PerformanceOptionsCount, "WriteDPIMaxLevelPacket");
        }

        public int GetPerformanceOptionsCount()
        {
            return PerformanceOptionsCount + 1;
        }

        public int GetSurfaceValue()
        {
            // Packs the two bytes into one value with PixThresh high and MinSq low. For example,
            // 0x12 and 0x34 give 0x1234, and SetSurfaceValue splits it back the same way. Setting
            // it posts no message.
            return SurfacePixThresh << 8 | SurfaceMinSq;
        }

        public void SetSurfaceValue(int v)
        {
            SurfacePixThresh = (byte)(v >> 8);
            SurfaceMinSq = (byte)(v);
            (ProfileRaw.ProfileRawPacket, ProfileRaw.ProfileMacroData) = GetRawPacket();
            ProfileRaw.Updata?.Invoke();
        }

        private void ParseKeyMatrix(BinaryReader reader, List<byte[]> macros, MacroManager macroManager)
        {
            DeviceMatrix = new HashSet<IDeviceButtonAction>();
            // Eleven entries of five bytes, starting at offset 32 of the profile packet.
            for (var i = 0; i < 11; i++)
            {
                var rmb = reader.ReadBytes(5);
                KeyMatrix.Add(rmb);
                var kp = M600LayoutKeyboard.KeyMatrix.FirstOrDefault(x => x.DeviceOffset == i);
                // 0xF2 marks a macro slot, and its second byte is the macro id.
                if (rmb[0] == 0xF2)
                {
                    var macro_ = macros.FirstOrDefault(s => s[0] == rmb[1]);
                    if (macro_ == null)
                    {
                        Logger.Fatal("Cannot get the macro data of {0} in M600", i);
                    }
                    // Skips the id byte, so the reader starts at the first opcode.
                    BinaryReader macro_reader = new BinaryReader(new MemoryStream(macro_, 1, macro_.Length - 1));
                    List<IMacroAction> macro_sequence = new List<IMacroAction>();
                    // Reads opcodes until the stream ends. A byte with no matching case is
                    // dropped, and reading goes on at the next byte.
                    while (true)
                    {
                        var delta = macro_reader.ReadBytes(1);
                        if (delta.Length == 0)
                        {
                            break;
                        }
                        var byte_type = delta[0];
                        switch (byte_type)
                        {
                            case 0x01:  // Interval
                                // If fewer than two bytes remain, ToUInt16 throws
                                // ArgumentException and the interval is taken as 0.
                                try
                                {

                                    macro_sequence.Add(new MacroIntervalAction()
                                    {
                                        Interval = BitConverter.ToUInt16(((IEnumerable<byte>)macro_reader
                                                                                .ReadBytes(2)).Reverse()
                                                                                .ToArray(), 0)
                                    });
                                }
                                catch (ArgumentException)
                                {
                                    macro_sequence.Add(new MacroIntervalAction() { Interval = 0 });
                                }
                                break;
                            case 0x02:  // PressKeyboard
                                macro_sequence.Add(new MacroPressKeyboardAction()
                                {
                                    Scancode = Scancode.Table.Scancode.ConvertToPS2Set1(new byte[] { macro_reader.ReadByte() })
                                });
                                break;
                            case 0x03:  // ReleaseKeyboard
                                macro_sequence.Add(new MacroReleaseKeyboardAction()
                                {
                                    Scancode = Scancode.Table.Scancode.ConvertToPS2Set1(new byte[] { macro_reader.ReadByte() })
                                });
                                break;
                            case 0x04:  // PressMouseButton;
                                macro_sequence.Add(new MacroPressMouseButtonAction()
                                {
                                    Scancode = MouseActionTable.ConvertMacroMouseButton(macro_reader.ReadByte())
                                });
                                break;
                            case 0x05:  // ReleaseMouseButton
                                macro_sequence.Add(new MacroReleaseMouseButtonAction()
                                {
                                    Scancode = MouseActionTable.ConvertMacroMouseButton(macro_reader.ReadByte())
                                });
                                break;
                            case 0x08:  // MouseWheelUp
                                macro_sequence.Add(new MacroMouseWheelUpAction());
                                break;
                            case 0x09:  // MouseWheelDown
                                macro_sequence.Add(new MacroMouseWheelDownAction());
                                break;
                        }
                    }
                    // Links the decoded sequence to a stored macro model by comparing action
                    // sequences.
                    var macro_model = macroManager.FindByMacroActionSequence(macro_sequence);
                    var dba = new DeviceButtonAction(kp.DeviceOffset, new MacroAction((CurrentDeviceClient.CurrentMacroManager as MacroManager), rmb, macro_model), kp.KeyAction);
                    DeviceMatrix.Add(dba);
                }
                else
                {
                    // Non-macro entries are decoded from their five bytes; each left-click result
                    // raises LeftButtonCount.
                    var d = MouseActionTable.GetKeyMatrixAction(rmb);
                    if (d is MouseButtonAction m1 && m1.Scancode == MouseButton.Left)
                    {
                        LeftButtonCount++;
                    }
                    var dba = new DeviceButtonAction(kp.DeviceOffset, d, kp.KeyAction);
                    DeviceMatrix.Add(dba);
                }
            }
        }

        private void Parse(BinaryReader reader, List<byte[]> macros, MacroManager macroManager)
        {
            // The read order here defines the packet layout that GetRawPacket must reproduce.
            Reserved1 = reader.ReadBytes(2);
            Name = reader.ReadBytes(30);
            KeyMatrix = new List<byte[]>();
            ParseKeyMatrix(reader, macros, macroManager);
            PerformanceOptions = new List<ushort[]>();
            for (var i = 0; i < 4; i++)
            {
                // Four DPI option pairs, each read as two little-endian UInt16 values.
                PerformanceOptions.Add(new ushort[] { reader.ReadUInt16(), reader.ReadUInt16() });
            }
            PerformanceReportRate = reader.ReadByte();
            PerformanceCurrentDPI = reader.ReadByte();
            PerformanceDefaultDPI = reader.ReadByte();
            PerformanceOptionsCount = reader.ReadByte();
            PerformanceLockXY = new List<byte>();
            // Six lock bytes are kept only so they can be written back.
            for (var i = 0; i < 6; i++)
            {
                PerformanceLockXY.Add(reader.ReadByte());
            }
            SurfacePixThresh = reader.ReadByte();
            SurfaceMinSq = reader.ReadByte();
            UnusedAcc = reader.ReadByte();
            UnusedLightness = reader.ReadByte();
            UnusedSleep = reader.ReadByte();
            // Lighting reads its part from offset 118 and holds the same ProfileRaw.
            LightingChannelParam = new Lighting(Device, reader, ProfileRaw);
        }
    }
}
