/*
 * Decodes one stored mouse profile from its raw packet and macro blobs into editable fields, and
 * encodes them back in the same byte order. The constructor parses a fixed header, ten 5-byte key
 * slots, five DPI pairs, rate and DPI bytes, surface bytes and a lighting block. Each slot becomes
 * a button action, and macro slots are resolved against the macro manager. Each setter changes
 * fields, re-encodes the whole profile into the shared ProfileRaw and fires its Updata callback.
 * Most setters also post a write message on the device's message bus. Button changes go through
 * SetAction, which guards the left-click mapping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using ReactiveUI;
using Legion.Pelvevo;
using Microsoft.Win32;
using Galbetor.Scancode.Table;
using Galbetor.Database.Macro;
using Galbetor.Database.Macro.Interface;
using Splat;
using Galbetor.Service;
using Galbetor.Module.M300.Protocol.Layout.Mutation;
using Galbetor.UI;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyLayout;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.Macro;
using Galbetor.UI.KeyAction.Mouse;
using Galbetor.UI.KeyAction.Keyboard;

namespace Galbetor.Module.M300.Protocol
{
    /// <summary>
    /// A mice profile parser
    /// </summary>
    public class Profile
    {
        #region basic configs
        /// <summary>
        /// Read and written as exactly 30 raw bytes; no text encoding is applied here.
        /// </summary>
        public byte[] Name; //30 bytes
        /// <summary>
        /// Ten 5-byte slots in read order, so the list index equals the device offset that
        /// WriteKeyActionPacket uses. A macro slot starts with 0xf2 followed by the macro id.
        /// </summary>
        public List<byte[]> KeyMatrix;
        /// <summary>
        /// Five pairs of X and Y in units of 100 DPI, each read and written as a little-endian
        /// UInt16.
        /// </summary>
        public List<UInt16[]> PerformanceOptions; // DPI
        public byte PerformanceReportRate;
        public byte PerformanceCurrentDPI; // 0-4
        public byte PerformanceDefaultDPI; // 0-4
        /// <summary>
        /// Stored as the level count minus one, so 4 means five levels; see
        /// GetPerformanceOptionsCount.
        /// </summary>
        public byte PerformanceOptionsCount; // 0-4
        /// <summary>
        /// Six bytes that are only read and written back unchanged.
        /// </summary>
        public List<byte> PerformanceLockXY;
        public byte SurfacePixThresh;
        public byte SurfaceMinSq;
        public byte UnusedAcc;
        public byte UnusedLightness;
        public byte UnusedSleep;
        public Lighting LightingChannelParam;
        #endregion

        #region mutable fields
        /// <summary>
        /// Its DevicePath selects the message bus that receives every write message.
        /// </summary>
        readonly PrimitiveDevice Device;

        /// <summary>
        /// Combined with a button offset through MacroIdMap to give macro ids.
        /// </summary>
        public readonly byte ProfileHardwareIndex;
        /// <summary>
        /// One entry per key slot, pairing the slot's current action with its default action.
        /// GetRawPacket derives the macro blobs from this set.
        /// </summary>
        public ISet<IDeviceButtonAction> DeviceMatrix;
        #endregion

        #region private fields
        /// <summary>
        /// The first two packet bytes, kept so that re-encoding reproduces them.
        /// </summary>
        byte[] Reserved1;
        /// <summary>
        /// Shared with its owner. Each setter replaces its packet and macro list and then invokes
        /// its Updata callback.
        /// </summary>
        ProfileRaw ProfileRaw;
        /// <summary>
        /// Number of slots currently mapped to left click. It is counted during parsing and kept up
        /// to date by SetAction.
        /// </summary>
        int LeftButtonCount = 0;
        /// <summary>
        /// Supplies the macro manager for parsed macro actions and the disposables for the warning
        /// dialog.
        /// </summary>
        DeviceClient CurrentDeviceClient;

        static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        /// <summary>
        /// Writes the fields in exactly the order Parse reads them, so a change to one method must
        /// be mirrored in the other. Before the lighting block this comes to 2 + 30 + 50 + 20 + 4 +
        /// 6 + 5 = 117 bytes. The second result holds one blob for each slot whose current action
        /// is a macro, in ConvertMacro's short form. That form is the macro id followed by
        /// commands, which is how ParseKeyMatrix finds a blob by its first byte.
        /// </summary>
        public (byte[], List<byte[]>) GetRawPacket()
        {
            var memory_stream = new MemoryStream();
            var writer = new BinaryWriter(memory_stream);

            writer.Write(this.Reserved1);
            writer.Write(this.Name);
            foreach (var e in this.KeyMatrix)
            {
                writer.Write(e);
            }
            foreach (var e in this.PerformanceOptions)
            {
                var dpi_x = e[0];
                var dpi_y = e[1];
                writer.Write(dpi_x);
                writer.Write(dpi_y);
            }
            writer.Write(this.PerformanceReportRate);
            writer.Write(this.PerformanceCurrentDPI);
            writer.Write(this.PerformanceDefaultDPI);
            writer.Write(this.PerformanceOptionsCount);
            foreach (var e in this.PerformanceLockXY)
            {
                writer.Write(e);
            }
            writer.Write(this.SurfacePixThresh);
            writer.Write(this.SurfaceMinSq);
            writer.Write(this.UnusedAcc);
            writer.Write(this.UnusedLightness);
            writer.Write(this.UnusedSleep);
            writer.Write(this.LightingChannelParam.GetPacketRaw());

            var macro_packet = new List<byte[]>();

            foreach (var e in this.DeviceMatrix)
            {
                // The position comes from the slot's default action, so the macro id follows the
                // slot rather than the action.
                var position = M300LayoutKeyboard.GetDefaultPosition(e.DefaultAction);
                if (e.CurrentAction is MacroAction macro_e)
                {
                    macro_packet.Add(ConvertMacro(position.DeviceOffset, macro_e, false));
                }
            }

            // GetBuffer returns the whole internal buffer, which can be longer than the data
            // written, so it is cut to Length.
            return (memory_stream.GetBuffer().Take((int)memory_stream.Length).ToArray(), macro_packet);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device">The device client.</param>
        /// <param name="profile_raw">The raw profile data</param>
        /// <param name="profile_index">The current profile index</param>
        public Profile(DeviceClient device, ProfileRaw profile_raw, int profile_index)
        {
            // ProfileRaw, Device and CurrentDeviceClient must be set before Parse, because the
            // lighting block and the parsed macro actions are built from them.
            this.ProfileRaw = profile_raw;
            var reader = new BinaryReader(new MemoryStream(profile_raw.ProfileRawPacket));
            ProfileHardwareIndex = (byte)profile_index;
            CurrentDeviceClient = device;
            Device = device.Device;
            this.Parse(reader, profile_raw.ProfileMacroData, device.CurrentMacroManager as MacroManager);
        }

        /// <summary>
        /// Get performance setting
        /// </summary>
        public int GetDPIOptionX(int index)
        {
            // Stored in units of 100; for example, a stored 16 reads as 1600.
            return (int)this.PerformanceOptions[index][0] * 100;
        }

        /// <summary>
        /// Set performance setting
        /// </summary>
        public void SetDPIOptionX(int index, int DPI)
        {
            // Integer division drops the remainder, so 1650 is stored as 16 and reads back as
            // 1600. Y gets the same value, so X and Y stay equal.
            this.PerformanceOptions[index][0] = (ushort)(DPI / 100);
            this.PerformanceOptions[index][1] = (ushort)(DPI / 100);

            // The message carries the level index and the stored value in hundreds for both X and
            // Y. It is sent before the raw profile is rebuilt.
            Locator.Current.GetService<MessageBus>(this.Device.DevicePath)
                .SendMessage((
                        index,
                        (int)this.PerformanceOptions[index][0],
                        (int)this.PerformanceOptions[index][0]
                        ),
                    "WritePerformanceValuePacket");

            // Re-encoding the whole profile keeps the shared ProfileRaw in step with the fields;
            // Updata then signals that the packet changed.
            var (raw_packet, macros) = GetRawPacket();
            this.ProfileRaw.ProfileRawPacket = raw_packet;
            this.ProfileRaw.ProfileMacroData = macros;

            this.ProfileRaw.Updata?.Invoke();
        }

        /// <summary>
        /// Sets the lighting effect.
        /// </summary>
        public void SetLightingEffect(byte channel, Int32 effect, Color c, Color c_alt)
        {
            // Lighting keeps its own state, and GetRawPacket picks up the new effect through
            // GetPacketRaw.
            this.LightingChannelParam.SetLightingEffect(channel, effect, c, c_alt);
            var (raw_packet, macros) = GetRawPacket();
            this.ProfileRaw.ProfileRawPacket = raw_packet;
            this.ProfileRaw.ProfileMacroData = macros;
            this.ProfileRaw.Updata?.Invoke();
        }

        /// <summary>
        /// Get interrupt rate option
        /// </summary>
        /// <returns></returns>
        public int GetReportRate()
        {
            // Raw bytes 0, 2, 4 and 8 map to UI indexes 3, 2, 1 and 0; any other byte gives -1.
            switch (this.PerformanceReportRate)
            {
                case (0):
                    return 3;
                case (2):
                    return 2;
                case (4):
                    return 1;
                case (8):
                    return 0;
            }
            return -1;
        }

        /// <summary>
        /// Set interrupt rate at 0-3
        /// </summary>
        public void SetReportRate(int index)
        {
            // Reverses GetReportRate. An index outside 0 to 3 leaves the rate at 0, which then
            // reads back as index 3.
            var rate = 0;
            switch (index)
            {
                case 0:
                    rate = 8;
                    break;
                case 1:
                    rate = 4;
                    break;
                case 2:
                    rate = 2;
                    break;
                case 3:
                    rate = 0;
                    break;
            }
            this.PerformanceReportRate = (byte)(rate);
            var (raw_packet, macros) = GetRawPacket();
            this.ProfileRaw.ProfileRawPacket = raw_packet;
            this.ProfileRaw.ProfileMacroData = macros;
            this.ProfileRaw.Updata?.Invoke();

            // The raw rate byte, not the UI index, is sent, and only after ProfileRaw has been
            // updated.
            Locator.Current.GetService<MessageBus>(this.Device.DevicePath).SendMessage(rate, "WriteReportRatePacket");
        }

        public void SetPerformanceActiveIndex(int active)
        {
            // The stored byte is sent, so an input above 255 is truncated the same way it was
            // saved; for example, 257 goes out as 1.
            this.SetPerformanceActiveIndexWithoutNotifiyDevice(active);

            Locator
                .Current
                .GetService<MessageBus>(this.Device.DevicePath)
                .SendMessage<int>(
                    this.PerformanceCurrentDPI,
                    "WriteDPIActiveIndexPacket");
        }

        /// <summary>
        /// Updates the field and ProfileRaw without posting any device message;
        /// SetPerformanceActiveIndex adds that message.
        /// </summary>
        public void SetPerformanceActiveIndexWithoutNotifiyDevice(int active)
        {
            this.PerformanceCurrentDPI = (byte)active;
            var (raw_packet, macros) = GetRawPacket();
            this.ProfileRaw.ProfileRawPacket = raw_packet;
            this.ProfileRaw.ProfileMacroData = macros;
            this.ProfileRaw.Updata?.Invoke();
        }

        public void SetPerformanceOptionsCount(int count)
        {
            // For example, 3 levels are stored as 2, and that stored value is what the device
            // message carries.
            this.PerformanceOptionsCount = (byte)(count - 1);
            var (raw_packet, macros) = GetRawPacket();
            this.ProfileRaw.ProfileRawPacket = raw_packet;
            this.ProfileRaw.ProfileMacroData = macros;
            this.ProfileRaw.Updata?.Invoke();

            Locator.Current.GetService<MessageBus>(this.Device.DevicePath).SendMessage<int>(this.PerformanceOptionsCount, "WriteDPIMaxLevelPacket");
        }

        public int GetPerformanceOptionsCount()
        {
            return this.PerformanceOptionsCount + 1;
        }

        public int GetSurfaceValue()
        {
            // The high byte is the pixel threshold and the low byte the minimum square; for
            // example, 3 and 0x20 give 0x0320 = 800.
            return (this.SurfacePixThresh << 8) | this.SurfaceMinSq;
        }

        public void SetSurfaceValue(int v)
        {
            // Splits the value the way GetSurfaceValue joins it; bits above the low 16 are lost in
            // the byte casts.
            var pixel = v >> 8;
            var squal = v & 0xFF;
            this.SurfacePixThresh = (byte)(pixel);
            this.SurfaceMinSq = (byte)(squal);
            var (raw_packet, macros) = GetRawPacket();
            this.ProfileRaw.ProfileRawPacket = raw_packet;
            this.ProfileRaw.ProfileMacroData = macros;
            this.ProfileRaw.Updata?.Invoke();
        }

        /// <summary>
        /// Reads the ten 5-byte key slots that follow the name. Each raw slot is kept in KeyMatrix,
        /// which must already exist, and one DeviceButtonAction per slot is added to a new
        /// DeviceMatrix. Slot i is bound to the layout entry whose DeviceOffset is i, which
        /// supplies its default action.
        /// </summary>
        void ParseKeyMatrix(BinaryReader reader, List<byte[]> macros, MacroManager macroManager)
        {
            DeviceMatrix = new HashSet<IDeviceButtonAction>();
            for (var i = 0; i < 10; ++i)
            {
                var rmb = reader.ReadBytes(5);
                KeyMatrix.Add(rmb);
                var key_position = M300LayoutKeyboard.KeyMatrix.FirstOrDefault(x => x.DeviceOffset == i);
                // 0xf2 marks a macro slot whose second byte is the macro id. Its blob is the one
                // whose first byte equals that id.
                if (rmb[0] == 0xf2)
                {
                    var macro = macros.FirstOrDefault(s => s[0] == rmb[1]);
                    if (macro == null)
                    {
                        Logger.Fatal("Cannot get the macro data of {0} in M300", i);
                    }
                    // Skips the id byte. The rest is a stream of one-byte commands, each followed
                    // by its own operand length.
                    var memory_reader = new BinaryReader(new MemoryStream(macro, 1, macro.Length - 1));
                    var list = new List<IMacroAction>();
                    while (true)
                    {
                        // ReadBytes returns an empty array at the end of the stream, which ends
                        // the loop.
                        var d = memory_reader.ReadBytes(1);
                        if (d.Length == 0)
                            break;
                        var cmd = d[0];
                        // Command bytes not listed here are skipped, and no operand is read for
                        // them.
                        switch (cmd)
                        {
                            case 0x01:
                                try
                                {
                                    // The interval is two bytes in big-endian order; for example,
                                    // 0x01 0xF4 gives 500. If fewer than two bytes remain,
                                    // BitConverter throws an ArgumentException and the interval
                                    // becomes 0.
                                    list.Add(new MacroIntervalAction{ Interval = BitConverter.ToUInt16(memory_reader.ReadBytes(2).Reverse().ToArray(), 0) });
                                }
                                catch (ArgumentException)
                                {
                                    list.Add(new MacroIntervalAction { Interval = 0 });
                                }
                                break;
                            case 0x02:
                                // The operand is one USB HID key byte, the form ConvertMacro
                                // writes, and it is turned into a PS/2 set 1 scancode.
                                list.Add(new MacroPressKeyboardAction {
                                    Scancode = Scancode.Table.Scancode.ConvertToPS2Set1(new byte[] { memory_reader.ReadByte() })
                                });
                                break;
                            case 0x03:
                                list.Add(new MacroReleaseKeyboardAction {
                                    Scancode = Scancode.Table.Scancode.ConvertToPS2Set1(new byte[] { memory_reader.ReadByte() })
                                });
                                break;
                            case 0x04:
                                // The button operand is a one-byte code that MouseActionTable
                                // translates.
                                list.Add(new MacroPressMouseButtonAction { Scancode = MouseActionTable.ConvertMacroMouseButton(memory_reader.ReadByte()) });
                                break;
                            case 0x05:
                                list.Add(new MacroReleaseMouseButtonAction { Scancode = MouseActionTable.ConvertMacroMouseButton(memory_reader.ReadByte()) });
                                break;
                            case 0x08:
                                list.Add(new MacroMouseWheelUpAction { });
                                break;
                            case 0x09:
                                list.Add(new MacroMouseWheelDownAction { });
                                break;
                        }
                    }
                    // The decoded sequence is matched against stored macros. The resulting
                    // MacroAction also keeps the raw 5-byte slot.
                    var q = macroManager.FindByMacroActionSequence(list);
                    var d3 = new DeviceButtonAction(key_position.DeviceOffset, new MacroAction(CurrentDeviceClient.CurrentMacroManager as MacroManager, rmb, q), key_position.KeyAction);
                    DeviceMatrix.Add(d3);
                }
                else
                {
                    // Non-macro slots are decoded directly from their 5 bytes. Each slot mapped to
                    // left click raises LeftButtonCount, which SetAction relies on later.
                    var d2 = MouseActionTable.GetKeyMatrixAction(rmb);
                    if (d2 is MouseButtonAction mouse_action)
                    {
                        if (mouse_action.Scancode == MouseButton.Left)
                        {
                            LeftButtonCount++;
                        }
                    }
                    var d3 = new DeviceButtonAction(key_position.DeviceOffset, d2, key_position.KeyAction);
                    DeviceMatrix.Add(d3);
                }
            }
        }

        /// <summary>
        /// Reads the fields in the order GetRawPacket writes them. The reader is left just after
        /// the sleep byte, where Lighting reads its own block.
        /// </summary>
        void Parse(BinaryReader reader, List<byte[]> macros, MacroManager macroManager)
        {
            this.Reserved1 = reader.ReadBytes(2);
            this.Name = reader.ReadBytes(30);
            this.KeyMatrix = new List<byte[]>();
            ParseKeyMatrix(reader, macros, macroManager);

            this.PerformanceOptions = new List<UInt16[]>();
            // Five levels, each read as X then Y as little-endian UInt16 values.
            for (int i=0; i < 5; i++)
            {
                this.PerformanceOptions.Add(new UInt16[]
                {
                    reader.ReadUInt16(),
                    reader.ReadUInt16()
                });
            }
            this.PerformanceReportRate = reader.ReadByte();
            this.PerformanceCurrentDPI = reader.ReadByte();
            this.PerformanceDefaultDPI = reader.ReadByte();
            this.PerformanceOptionsCount = reader.ReadByte();
            this.PerformanceLockXY = new List<byte>();
            for (int i = 0; i < 6; i++)
            {
                this.PerformanceLockXY.Add(reader.ReadByte());
            }
            this.SurfacePixThresh = reader.ReadByte();
            this.SurfaceMinSq = reader.ReadByte();
            this.UnusedAcc = reader.ReadByte();
            this.UnusedLightness = reader.ReadByte();
            this.UnusedSleep = reader.ReadByte();

            // Lighting receives the reader, positioned at its block, together with the shared
            // ProfileRaw.
            this.LightingChannelParam = new Lighting(Device, reader, this.ProfileRaw);
        }

        /// <summary>
        /// Encodes a macro's action sequence into the command stream that ParseKeyMatrix decodes.
        /// With for_device set, the result starts with a 35-byte header. The header is the 5-byte
        /// slot (0xf2, the macro id and three zeros), then 27 zero bytes, a zero repeat count and a
        /// zero two-byte interval. Without it, the result starts with only the macro id, which is
        /// the stored blob form.
        /// </summary>
        internal byte[] ConvertMacro(int button_offset, Galbetor.UI.KeyAction.MacroAction m, bool for_device = true)
        {
            var unknown = new byte[27];
            var repeatNum = (byte)0;
            var interval = BitConverter.GetBytes((Int16)0).Reverse();

            var packet = new List<byte>();
            // The id depends on both the profile and the button slot, so each slot in each profile
            // gets its own macro id.
            var macro_id = MacroIdMap.GetMacroId(this.ProfileHardwareIndex, button_offset);

            if (for_device)
            {
                packet.AddRange(new byte[] { 0xf2, macro_id, 0, 0, 0 });
                packet.AddRange(unknown);
                packet.Add(repeatNum);
                packet.AddRange(interval);
            }
            else
            {
                packet.Add(macro_id);
            }

            // Action types not matched below are left out of the stream.
            foreach (var e in m.MacroData.MacroActionSequence)
            {
                if (e is MacroReleaseKeyboardAction e1)
                {
                    // Keyboard scancodes are written as the first byte of their USB HID form,
                    // which the parser turns back into PS/2 set 1.
                    var scancode = Scancode.Table.Scancode.ConvertToUSBHID(e1.Scancode);
                    packet.Add(0x03);
                    packet.Add(scancode[0]);
                }
                else if (e is MacroPressKeyboardAction e2)
                {
                    var scancode = Scancode.Table.Scancode.ConvertToUSBHID(e2.Scancode);
                    packet.Add(0x02);
                    packet.Add(scancode[0]);
                }
                else if (e is MacroIntervalAction e3)
                {
                    packet.Add(0x01);
                    // The value is cast to Int16 and its bytes reversed, which gives big-endian on
                    // a little-endian host to match the parser. Values above 32767 keep their 16
                    // bits: 40000 is written as 0x9C 0x40 and read back as 40000.
                    var inter = BitConverter.GetBytes((Int16)e3.Interval).Reverse().ToArray();
                    packet.AddRange(inter);
                }
                else if (e is MacroPressMouseButtonAction e4)
                {
                    packet.Add(0x04);
                    packet.Add(MouseActionTable.MacroMouseButtonMap[e4.Scancode]);
                }
                else if (e is MacroReleaseMouseButtonAction e5)
                {
                    packet.Add(0x05);
                    packet.Add(MouseActionTable.MacroMouseButtonMap[e5.Scancode]);
                }
                else if (e is MacroMouseWheelUpAction)
                {
                    packet.Add(0x08);
                }
                else if (e is MacroMouseWheelDownAction)
                {
                    packet.Add(0x09);
                }
            }

            return packet.ToArray();
        }

        /// <summary>
        /// Writes action f into the slot of current. It finds the slot from current's default
        /// action and encodes f as a macro, mouse or keyboard slot. It then updates both the
        /// DeviceMatrix entry and current so they agree. Any other action type, or a macro without
        /// a sequence, changes nothing.
        /// </summary>
        internal void DoSetAction(IDeviceButtonAction current, IBareButtonAction f)
        {
            var kp = M300LayoutKeyboard.GetDefaultPosition(current.DefaultAction);

            // literally find the old button
            var old_action = DeviceMatrix.FirstOrDefault(x =>
            {
                // Matching by default action finds the DeviceMatrix entry for the same slot even
                // when current is a different object.
                return x.DefaultAction.Equals(kp.KeyAction);
            });

            var macro_id = MacroIdMap.GetMacroId(this.ProfileHardwareIndex, kp.DeviceOffset);

            if (f is MacroAction m && m.MacroData.MacroActionSequence != null)
            {
                var param = ConvertMacro(kp.DeviceOffset, m);
                // The DeviceMatrix entry is updated before WriteKeyActionPacket runs, because that
                // method rebuilds the macro blobs from DeviceMatrix.
                old_action.CurrentAction = f;
                this.WriteKeyActionPacket(param, kp.DeviceOffset);
                current.CurrentAction = f;
            }
            else if (f is MouseButtonAction mb)
            {
                // Mouse and keyboard actions are both turned into slot bytes by MouseActionTable.
                var param = MouseActionTable.GetKeyMatrixRaw(mb);
                old_action.CurrentAction = f;
                this.WriteKeyActionPacket(param, kp.DeviceOffset);
                current.CurrentAction = f;
            }
            else if (f is KBBaseAction kb)
            {
                var param = MouseActionTable.GetKeyMatrixRaw(kb);
                old_action.CurrentAction = f;
                this.WriteKeyActionPacket(param, kp.DeviceOffset);
                current.CurrentAction = f;
            }
        }

        /// <summary>
        /// Blocks any change that would leave no slot mapped to left click; in that case it shows a
        /// warning and changes nothing. With LeftButtonCount at 1, replacing the left slot with
        /// Right gives tempLeftButton 0, so the warning appears. With a count of 2 the change goes
        /// ahead and the count drops to 1. Replacing Left with Left decrements and then increments,
        /// so the count is unchanged.
        /// </summary>
        internal void SetAction(IDeviceButtonAction current, IBareButtonAction f)
        {
            var tempLeftButton = LeftButtonCount;
            if (current.CurrentAction is MouseButtonAction a)
            {
                if (a.Scancode == MouseButton.Left)
                {
                    if (f is MouseButtonAction b)
                    {
                        if (b.Scancode != MouseButton.Left)
                        {
                            tempLeftButton--;
                        }
                    }
                    else
                    {
                        tempLeftButton--;
                    }
                    if (tempLeftButton < 1)
                    {
                        var m = new LegionMessageWindow(CurrentDeviceClient.Disposables)
                        {
                            Owner = Application.Current.MainWindow,
                            MessageText = { Text = Internationalization.FindString("Legion.Mouse.LeftButtonMessage") }
                        };
                        m.ShowDialog();
                        // After the warning the change is abandoned, with no field or device
                        // write.
                        return;
                    }
                    else
                    {
                        LeftButtonCount--;
                    }
                }
            }
            // The count is adjusted here because DoSetAction writes without checking it.
            if (f is MouseButtonAction ba)
            {
                if (ba.Scancode == MouseButton.Left)
                {
                    LeftButtonCount++;
                }
            }
            DoSetAction(current, f);
        }

        /// <summary>
        /// Stores the first 5 bytes of data as the slot at position in KeyMatrix, rebuilds
        /// ProfileRaw, and posts the full data to the device as Base64 together with the slot. For
        /// a device macro, the full data includes the header and commands, while the stored slot
        /// keeps only 0xf2, the id and three zeros.
        /// </summary>
        protected void WriteKeyActionPacket(byte[] data, int position)
        {
            var data_string = Convert.ToBase64String(data);
            var messageBus = Locator.Current.GetService<MessageBus>(Device.DevicePath);
            // position is the slot's device offset used directly as a list index. This works
            // because KeyMatrix was filled in slot order 0 to 9.
            this.KeyMatrix[position] = data.Take(5).ToArray();

            var (raw_packet, macros) = GetRawPacket();
            this.ProfileRaw.ProfileRawPacket = raw_packet;
            this.ProfileRaw.ProfileMacroData = macros;

            this.ProfileRaw.Updata?.Invoke();
            messageBus.SendMessage((data_string, position), "WriteActionPacket");
        }
    }
}
