/*
 * Decodes one onboard profile record field by field and keeps it as editable fields plus a set of
 * per-button actions, with GetRawPacket writing the fields back in the same order Parse reads
 * them. Each setter changes a field, re-serializes into the shared ProfileRaw and invokes its
 * Updata callback, and several also post a message on the MessageBus registered under the device
 * path. A key entry whose first byte is 0xf2 refers to a macro: its second byte is matched against
 * the first byte of the macro records, the body is decoded into macro actions, and ConvertMacro
 * encodes them back in the same opcode format. SetAction sits in front of DoSetAction and refuses
 * changes that would leave no button mapped to the left mouse button.
 */
using DynamicData;
using DynamicData.Binding;
using Galbetor.Database.Macro;
using Galbetor.Module.M500.Protocol.Layout.Mutation;
using Galbetor.Scancode.Table;
using Galbetor.Service;
using Galbetor.UI;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyAction.Mouse;
using Galbetor.UI.KeyLayout;
using Galbetor.UI.Macro;
using NLog;
using ReactiveUI;
using Splat;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

namespace Galbetor.Module.M500.Protocol
{
    public class Profile
    {
        /// <summary>
        /// Thirty raw bytes taken from the record and written back unchanged.
        /// </summary>
        public byte[] Name;
        /// <summary>
        /// Ten 5-byte key entries, indexed by device offset; WriteKeyActionPacket replaces an entry
        /// by that index.
        /// </summary>
        public List<byte[]> KeyMatrix;
        /// <summary>
        /// Five [X, Y] pairs stored in units of 50 DPI.
        /// </summary>
        public List<ushort[]> PerformanceOptions;
        /// <summary>
        /// Raw device code; GetReportRate accepts only 0, 2 and 4.
        /// </summary>
        public byte PerformanceReportRate;
        public byte PerformanceCurrentDPI;
        public byte PerformanceDefaultDPI;
        /// <summary>
        /// Holds the number of DPI levels minus one.
        /// </summary>
        public byte PerformanceOptionsCount;
        public List<byte> PerformanceLockXY;
        public byte SurfacePixThresh;
        public byte SurfaceMinSq;
        public byte UnusedAcc;
        public byte UnusedLightness;
        public byte UnusedSleep;
        public Lighting LightingChannelParam;

        private readonly PrimitiveDevice Device;
        public readonly byte ProfileHardwareIndex;
        /// <summary>
        /// Record shared with its owner; every setter overwrites its packet and macro data.
        /// </summary>
        private ProfileRaw ProfileRaw;
        private byte[] Reserved1;
        /// <summary>
        /// Number of key entries that decode to the left mouse button; SetAction keeps it at one or
        /// more.
        /// </summary>
        private int LeftButtonCount = 0;
        public ISet<IDeviceButtonAction> DeviceMatrix;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private DeviceClient CurrentDeviceClient;

        /// <summary>
        /// Field order must match Parse so the record can be read back. BinaryWriter writes the
        /// ushort DPI values little-endian. The macro list holds one record per button whose
        /// current action is a MacroAction, encoded in the id-plus-body form.
        /// </summary>
        public (byte[], List<byte[]>) GetRawPacket()
        {
            MemoryStream p1 = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(p1);
            writer.Write(Reserved1);
            writer.Write(Name);
            foreach (var i in KeyMatrix)
            {
                writer.Write(i);
            }
            foreach (var i in PerformanceOptions)
            {
                // Only the first two elements of each pair are written, so each option always
                // takes 4 bytes.
                var DPIX = i[0];
                var DPIY = i[1];
                writer.Write(DPIX);
                writer.Write(DPIY);
            }
            writer.Write(PerformanceReportRate);
            writer.Write(PerformanceCurrentDPI);
            writer.Write(PerformanceDefaultDPI);
            writer.Write(PerformanceOptionsCount);
            foreach (var i in PerformanceLockXY)
            {
                writer.Write(i);
            }
            writer.Write(SurfacePixThresh);
            writer.Write(SurfaceMinSq);
            writer.Write(UnusedAcc);
            writer.Write(UnusedLightness);
            writer.Write(UnusedSleep);
            writer.Write(LightingChannelParam.GetPacketRaw());

            List<byte[]> macro_data = new List<byte[]>();
            foreach(var i in DeviceMatrix)
            {
                var key_position = M500LayoutKeyboard.GetDefaultPosition(i.DefaultAction);
                switch (i.CurrentAction)
                {
                    case MacroAction m:
                        {
                            macro_data.Add(ConvertMacro(key_position.DeviceOffset, m, false));
                            break;
                        }
                }
            }
            // GetBuffer can return more bytes than were written, so the array is cut to the stream
            // length.
            return (p1.GetBuffer().Take((int)p1.Length).ToArray(), macro_data);
        }

        /// <summary>
        /// Device, ProfileRaw and CurrentDeviceClient are assigned before Parse because Parse
        /// passes Device and ProfileRaw to Lighting and reads the macro manager from the client.
        /// </summary>
        public Profile(DeviceClient device, ProfileRaw profile_raw, int profile_index)
        {
            ProfileRaw = profile_raw;
            BinaryReader reader = new BinaryReader(new MemoryStream(profile_raw.ProfileRawPacket));
            ProfileHardwareIndex = (byte)profile_index;
            CurrentDeviceClient = device;
            Device = device.Device;
            Parse(reader, profile_raw.ProfileMacroData, device.CurrentMacroManager as MacroManager);
        }

        /// <summary>
        /// Converts stored units to DPI, e.g. a stored 32 gives 1600.
        /// </summary>
        public int GetDPIOptionX(int index)
        {
            return (int)PerformanceOptions[index][0] * 50;
        }

        /// <summary>
        /// Integer division truncates, so 1630 is stored as 32 and reads back as 1600. X and Y get
        /// the same value, and the device message is sent before the record is re-serialized.
        /// </summary>
        public void SetDPIOptionX(int index, int DPI)
        {
            PerformanceOptions[index][0] = (ushort)(DPI / 50);
            PerformanceOptions[index][1] = (ushort)(DPI / 50);
            Locator
                .Current
                .GetService<MessageBus>(Device.DevicePath)
                .SendMessage((Index: index, DPIX: (int)PerformanceOptions[index][0], DPIY: (int)PerformanceOptions[index][0]), "WritePerformanceValuePacket");
            var (data, macros) = GetRawPacket();
            ProfileRaw.ProfileRawPacket = data;
            ProfileRaw.ProfileMacroData = macros;
            this.ProfileRaw.Updata?.Invoke();
        }

        public void SetLightingEffect(byte channel, int effect, Color c, Color c_alt)
        {
            LightingChannelParam.SetLightingEffect(channel, effect, c, c_alt);
            var (data, macros) = GetRawPacket();
            this.ProfileRaw.ProfileRawPacket = data;
            this.ProfileRaw.ProfileMacroData = macros;
            this.ProfileRaw.Updata?.Invoke();
        }

        /// <summary>
        /// Converts the raw rate code to a selection index; any other raw value yields -1.
        /// </summary>
        public int GetReportRate()
        {
            /*
             0 => 2
             2 => 1
             4 => 0*/
            switch (PerformanceReportRate)
            {
                case 0x00:
                    return 2;

                case 0x02:
                    return 1;

                case 0x04:
                    return 0;
            }
            return -1;
        }

        /// <summary>
        /// Inverse of GetReportRate; an index outside 0 to 2 leaves val at 0, the same code as
        /// index 2. The raw code, not the index, is sent to the device.
        /// </summary>
        public void SetReportRate(int index)
        {
            /*
              0=> 4
              1=> 2
              2=> 0*/
            var val = 0;
            switch (index)
            {
                case 0:
                    val = 4;
                    break;

                case 1:
                    val = 2;
                    break;

                case 2:
                    val = 0;
                    break;
            }
            PerformanceReportRate = (byte)val;
            {
                var (data, macros) = GetRawPacket();
                this.ProfileRaw.ProfileRawPacket = data;
                this.ProfileRaw.ProfileMacroData = macros;
                this.ProfileRaw.Updata?.Invoke();
            }
                
            Locator
                .Current
                .GetService<MessageBus>(Device.DevicePath)
                .SendMessage(val, "WriteReportRatePacket");
        }

        /// <summary>
        /// The byte field is sent rather than the argument, so a value such as 257 reaches the
        /// device as 1.
        /// </summary>
        public void SetPerformanceActiveIndex(int active)
        {
            SetPerformanceActiveIndexWithoutNotifiyDevice(active);
            Locator
                .Current
                .GetService<MessageBus>(Device.DevicePath)
                .SendMessage((int)PerformanceCurrentDPI, "WriteDPIActiveIndexPacket");
        }

        /// <summary>
        /// Changes only the saved record; the device is not told.
        /// </summary>
        public void SetPerformanceActiveIndexWithoutNotifiyDevice(int active)
        {
            PerformanceCurrentDPI = (byte)active;
            {
                var (data, macros) = GetRawPacket();
                this.ProfileRaw.ProfileRawPacket = data;
                this.ProfileRaw.ProfileMacroData = macros;
                this.ProfileRaw.Updata?.Invoke();
            }
                
        }

        /// <summary>
        /// A count of 5 is stored as 4; a count of 0 wraps to 255 through the byte cast.
        /// </summary>
        public void SetPerformanceOptionsCount(int count)
        {
            PerformanceOptionsCount = (byte)(count - 1);
            {
                var (data, macros) = GetRawPacket();
                this.ProfileRaw.ProfileRawPacket = data;
                this.ProfileRaw.ProfileMacroData = macros;
                this.ProfileRaw.Updata?.Invoke();
            }
                
            Locator
                .Current
                .GetService<MessageBus>(Device.DevicePath)
                .SendMessage((int)PerformanceOptionsCount, "WriteDPIMaxLevelPacket");
        }

        public int GetPerformanceOptionsCount()
        {
            return PerformanceOptionsCount + 1;
        }

        /// <summary>
        /// Packs the threshold into the high byte, e.g. 0x12 and 0x34 give 0x1234.
        /// </summary>
        public int GetSurfaceValue()
        {
            return (SurfacePixThresh << 8) | SurfaceMinSq;
        }

        /// <summary>
        /// Inverse of GetSurfaceValue; bits above the low 16 are dropped, and only the saved record
        /// is updated.
        /// </summary>
        public void SetSurfaceValue(int v)
        {
            SurfacePixThresh = (byte)((v >> 8) & 0xff);
            SurfaceMinSq = (byte)(v & 0xff);
            {
                var (data, macros) = GetRawPacket();
                this.ProfileRaw.ProfileRawPacket = data;
                this.ProfileRaw.ProfileMacroData = macros;
                this.ProfileRaw.Updata?.Invoke();
            }
                
        }

        /// <summary>
        /// Reads ten 5-byte entries and pairs each with the layout position whose DeviceOffset
        /// equals the loop index. The raw entry is stored in KeyMatrix before it is decoded, so
        /// GetRawPacket can rewrite it unchanged.
        /// </summary>
        private void ParseKeyMatrix(BinaryReader reader, List<byte[]> macros, MacroManager macroManager)
        {
            DeviceMatrix = new HashSet<IDeviceButtonAction>();
            for (var i = 0; i < 10; i++)
            {
                var _rmb = reader.ReadBytes(5);
                KeyMatrix.Add(_rmb);
                var position = M500LayoutKeyboard.KeyMatrix.FirstOrDefault(x => x.DeviceOffset == i);
                switch (_rmb[0])
                {
                    case 0xf2:
                        {
                            var p = macros.FirstOrDefault((s) => { return s[0] == _rmb[1]; });
                            // With no matching record, a one-byte record holding only the id is
                            // used instead, so the body below decodes as an empty sequence.
                            if (p == null)
                            {
                                Logger.Fatal("Cannot get the macro data of {0} in M500", i);
                                p = new byte[] { _rmb[1] };
                            }
                            // Offset 1 skips the macro id byte, leaving only the opcode stream.
                            var br = new BinaryReader(new MemoryStream(p, 1, p.Length - 1));
                            List<Database.Macro.Interface.IMacroAction> r = new List<Database.Macro.Interface.IMacroAction>();
                            // Reads one opcode at a time until the stream ends; an unknown opcode
                            // uses up only its own byte.
                            while (true)
                            {
                                var b = br.ReadBytes(1);
                                if (b.Length == 0)
                                    break;
                                byte flag = b[0];
                                switch (flag)
                                {
                                    case 0x01:
                                        {
                                            try
                                            {
                                                // The two bytes are big-endian: on a little-endian
                                                // host, reversing them makes 0x01 0xF4 read as 500.
                                                // If fewer than two bytes remain, ToUInt16 throws
                                                // and the catch records an interval of 0.
                                                byte[] dataBytes = br.ReadBytes(2);
                                                var unit = new MacroIntervalAction()
                                                {
                                                    Interval = BitConverter.ToUInt16(dataBytes.Reverse().ToArray(), 0)
                                                };
                                                r.Add(unit);
                                            }
                                            catch (ArgumentException)
                                            {
                                                r.Add(new MacroIntervalAction()
                                                {
                                                    Interval = 0
                                                });
                                            }
                                            break;
                                        }
                                    // Keyboard opcodes carry one key byte, which is converted to a
                                    // PS/2 set 1 scancode for the UI model.
                                    case 0x02:
                                        var keyDown = new MacroPressKeyboardAction()
                                        {
                                            Scancode = Scancode.Table.Scancode.ConvertToPS2Set1(new byte[] { br.ReadByte() })
                                        };
                                        r.Add(keyDown);
                                        break;
                                    case 0x03:
                                        var keyUp = new MacroReleaseKeyboardAction()
                                        {
                                            Scancode = Scancode.Table.Scancode.ConvertToPS2Set1(new byte[] { br.ReadByte() })
                                        };
                                        r.Add(keyUp);
                                        break;
                                    case 0x04:
                                        r.Add(new MacroPressMouseButtonAction()
                                        {
                                            Scancode = MouseActionTable.ConvertMacroMouseButton(br.ReadByte())
                                        });
                                        break;
                                    case 0x05:
                                        r.Add(new MacroReleaseMouseButtonAction()
                                        {
                                            Scancode = MouseActionTable.ConvertMacroMouseButton(br.ReadByte())
                                        });
                                        break;
                                    case 0x08:
                                        r.Add(new MacroMouseWheelUpAction());
                                        break;
                                    case 0x09:
                                        r.Add(new MacroMouseWheelDownAction());
                                        break;
                                    // continue restarts the read loop, which here has the same
                                    // effect as break.
                                    default:
                                        continue;
                                }
                            }
                            // Looks up a stored macro with the same action sequence so the button
                            // links to an existing macro entry.
                            var m = macroManager.FindByMacroActionSequence(r);
                            var device_action = new DeviceButtonAction(
                                position.DeviceOffset,
                                new MacroAction(CurrentDeviceClient.CurrentMacroManager as MacroManager, _rmb, m),
                                position.KeyAction
                                );
                            DeviceMatrix.Add(device_action);
                          break;
                        }
                    default:
                        {
                            // Entries that are not macros are decoded by MouseActionTable;
                            // left-button results are counted for SetAction's check.
                            var action = MouseActionTable.GetKeyMatrixAction(_rmb);
                            if (action is MouseButtonAction m && m.Scancode == MouseButton.Left)
                            {
                                LeftButtonCount++;
                            }
                            var device_action = new DeviceButtonAction(
                                position.DeviceOffset,
                                action,
                                position.KeyAction
                                );
                            DeviceMatrix.Add(device_action);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// KeyMatrix must be created before ParseKeyMatrix appends to it. Lighting reads whatever
        /// follows the fixed fields.
        /// </summary>
        private void Parse(BinaryReader reader, List<byte[]> macros, MacroManager macroManager)
        {
            Reserved1 = reader.ReadBytes(2);
            Name = reader.ReadBytes(30);
            KeyMatrix = new List<byte[]>();
            ParseKeyMatrix(reader, macros, macroManager);
            PerformanceOptions = new List<ushort[]>();
            // Five X/Y DPI pairs, read little-endian to match GetRawPacket.
            for (var i = 0; i < 5; i++)
            {
                ushort DPIX = reader.ReadUInt16();
                ushort DPIY = reader.ReadUInt16();
                PerformanceOptions.Add(new ushort[] { DPIX, DPIY });
            }
            PerformanceReportRate = reader.ReadByte();
            PerformanceCurrentDPI = reader.ReadByte();
            PerformanceDefaultDPI = reader.ReadByte();
            PerformanceOptionsCount = reader.ReadByte();
            PerformanceLockXY = new List<byte>();
            for (int i = 0; i < 6; i++)
            {
                PerformanceLockXY.Add(reader.ReadByte());
            }
            SurfacePixThresh = reader.ReadByte();
            SurfaceMinSq = reader.ReadByte();
            UnusedAcc = reader.ReadByte();
            UnusedLightness = reader.ReadByte();
            UnusedSleep = reader.ReadByte();
            LightingChannelParam = new Lighting(Device, reader, ProfileRaw);
        }

        /// <summary>
        /// With for_device set, the output starts with a 5-byte key entry (0xf2, id, three zeros),
        /// then 27 zero bytes, a repeat byte and a zero interval. Otherwise it is just the id
        /// followed by the body, the form Parse reads. Body opcodes mirror the parser: 0x01 plus a
        /// big-endian interval (500 gives 01 01 F4), 0x02/0x03 key press/release, 0x04/0x05 mouse
        /// press/release, and 0x08/0x09 wheel.
        /// </summary>
        internal byte[] ConvertMacro(int button_offset, MacroAction m, bool for_device = true)
        {
            byte[] p1 = new byte[27];
            var repeat = (byte)0;
            var interval = BitConverter.GetBytes((UInt16)0)
                    .Reverse();
            List<byte> r = new List<byte>();
            // An offset whose table entry is -1 yields id 0xFF.
            byte macro_id = MacroIdMap.GetMacroId(ProfileHardwareIndex, button_offset);
            if (for_device)
            {
                r.AddRange(new byte[] { 0xf2, macro_id, 0x00, 0x00, 0x00 });
                r.AddRange(p1);
                r.Add(repeat);
                r.AddRange(interval);
            }
            else
            {
                r.Add(macro_id);
            }
            

            foreach (var k in m.MacroData.MacroActionSequence)
            {
                switch (k)
                {
                    case MacroReleaseKeyboardAction release_keyboard:
                        {
                            // Only the first USB HID byte is kept, matching the one key byte the
                            // parser reads.
                            var data = Scancode.Table.Scancode.ConvertToUSBHID(release_keyboard.Scancode);
                            r.Add(0x03);
                            r.Add(data[0]);
                            break;
                        }
                    case MacroPressKeyboardAction press_keyboard:
                        {
                            var data = Scancode.Table.Scancode.ConvertToUSBHID(press_keyboard.Scancode);
                            r.Add( 0x02);
                            r.Add(data[0]);
                            break;
                        }
                    default:
                        {
                            if (k is MacroIntervalAction i)
                            {
                                r.Add(0x01);
                                var data = BitConverter
                                    .GetBytes((UInt16)i.Interval)
                                    .Reverse()
                                    .ToArray();
                                r.AddRange(data);
                            }
                            if (k is MacroPressMouseButtonAction press_mouse)
                            {
                                r.Add(0x04);
                                // A button missing from MacroMouseButtonMap throws
                                // KeyNotFoundException.
                                r.Add(MouseActionTable.MacroMouseButtonMap[press_mouse.Scancode]);
                            }
                            if (k is MacroReleaseMouseButtonAction release_mouse)
                            {
                                r.Add(0x05);
                                r.Add(MouseActionTable.MacroMouseButtonMap[release_mouse.Scancode]);
                            }
                            if (k is MacroMouseWheelUpAction wheel_up)
                            {
                                r.Add(0x08);
                            }
                            if(k is MacroMouseWheelDownAction wheel_down)
                            {
                                r.Add(0x09);
                            }
                            break;                   
                        }
                }
            }
            return r.ToArray();
        }

        /// <summary>
        /// Finds the DeviceMatrix entry whose default action matches the button's layout position,
        /// builds the raw bytes for the new action and writes them. Any other action type, or a
        /// macro with a null sequence, falls through and changes nothing.
        /// </summary>
        internal void DoSetAction(IDeviceButtonAction current, IBareButtonAction f)
        {
            var kp = M500LayoutKeyboard.GetDefaultPosition(current.DefaultAction);
            var old = this.DeviceMatrix.FirstOrDefault(x => x.DefaultAction.Equals(kp.KeyAction));
            var button_id = MacroIdMap.GetMacroId(ProfileHardwareIndex, kp.DeviceOffset);
            switch (f)
            {
                case MacroAction t when t.MacroData.MacroActionSequence != null:
                    {
                        var data = ConvertMacro(kp.DeviceOffset, t, true);
                        // Assigned before the write, so the GetRawPacket call inside
                        // WriteKeyActionPacket already includes this macro's record.
                        old.CurrentAction = f;
                        this.WriteKeyActionPacket(data, kp.DeviceOffset);
                        current.CurrentAction = f;
                        
                        break;
                    }
                
                case MouseButtonAction m:
                    {
                        var data = MouseActionTable
                            .GetKeyMatrixRaw(m);
                        old.CurrentAction = f;
                        this.WriteKeyActionPacket(data, kp.DeviceOffset);
                        current.CurrentAction = f;
                        

                        break;
                    }
                case KBBaseAction k:
                    {
                        var data = MouseActionTable
                            .GetKeyMatrixRaw(k);
                        old.CurrentAction = f;
                        this.WriteKeyActionPacket(data, kp.DeviceOffset);
                        current.CurrentAction = f;
                        break;
                    }
            }
        }

        /// <summary>
        /// Before replacing a left-button mapping with anything else, checks how many left buttons
        /// would remain. With a count of 1 the result would be 0, so a dialog is shown and nothing
        /// changes; with 2 the change goes ahead and the counter drops to 1. Replacing left with
        /// left decrements and then increments, leaving the count unchanged.
        /// </summary>
        internal void SetAction(IDeviceButtonAction current, IBareButtonAction f)
        {
            int count_old = LeftButtonCount;
            if (current.CurrentAction is MouseButtonAction && ((MouseButtonAction)current.CurrentAction).Scancode == MouseButton.Left)
            {
                if (!(f is MouseButtonAction))
                {
                    count_old -= 1;
                }
                else
                {
                    if ((f as MouseButtonAction).Scancode != MouseButton.Left)
                    {
                        count_old--;
                    }

                }
                if (count_old < 1)
                {
                    new UI.LegionMessageWindow(CurrentDeviceClient.Disposables)
                    {
                        Owner = Application.Current.MainWindow,
                        MessageText =
                        {
                            Text = Legion.Pelvevo.Internationalization.FindString("Legion.Mouse.LeftButtonMessage")
                        }
                    }.ShowDialog();
                    return;
                }
                LeftButtonCount--;
            }
            if (f is MouseButtonAction && ((MouseButtonAction)f).Scancode == MouseButton.Left)
            {
                LeftButtonCount++;
            }
            DoSetAction(current, f);
        }

        /// <summary>
        /// Stores the first 5 bytes as the key entry at that device offset and re-serializes the
        /// record. It then sends the full bytes, Base64-encoded, with the offset; for a macro this
        /// includes the body after the header.
        /// </summary>
        protected void WriteKeyActionPacket(byte[] data, int position)
        {
            var data_inline = Convert.ToBase64String(data);
            var m = Locator
                .Current
                .GetService<MessageBus>(Device.DevicePath);
            KeyMatrix[position] = data.Take(5).ToArray();
            {
                var (_data, _macros) = GetRawPacket();
                this.ProfileRaw.ProfileRawPacket = _data;
                this.ProfileRaw.ProfileMacroData = _macros;
                this.ProfileRaw.Updata?.Invoke();
            }
                
            m.SendMessage((data_inline, position), "WriteActionPacket");
        }
    }
}
