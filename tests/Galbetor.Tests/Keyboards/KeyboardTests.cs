using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galbetor.Database.Macro;
using Galbetor.Database.Macro.Interface;
using Galbetor.Service;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyLayout;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using Splat;
using Xunit;
using K3 = Galbetor.Module.K300.Protocol;
using K5 = Galbetor.Module.K500;
using ScancodeTable = Galbetor.Scancode.Table.Scancode;

namespace Galbetor.Tests.Keyboards
{
    public class KeyboardTests
    {
        /// <summary>
        /// A device with its own bus registered under its path, as BaseDeviceClient does.
        /// </summary>
        static (PrimitiveDevice Device, MessageBus Bus) Connect(int deviceMode)
        {
            var path = Guid.NewGuid().ToString();
            var bus = new MessageBus();
            Locator.CurrentMutable.Register(() => bus, typeof(MessageBus), path);
            var device = new PrimitiveDevice { DevicePath = path, Session = path, Extra = new JObject(new JProperty("deviceMode", deviceMode)) };
            return (device, bus);
        }

        /// <summary>
        /// A K500 profile packet (448 bytes header) with Esc holding macro 1: press A, 50 ms,
        /// release A.
        /// </summary>
        static byte[] K500PacketWithMacro(out int escOffset)
        {
            escOffset = K5.Protocol.Layout.Mutation.US104LayoutKeyboard.KeyMatrix.First(p => p.Offset == 0).DeviceOffset;
            var packet = new byte[448 + 256];
            packet[64 + escOffset * 2] = 0x01;
            packet[64 + escOffset * 2 + 1] = 0x09;
            var block = 448;
            packet[block + 1] = 0x01;
            new byte[] { 0x00, 0x04, 0x00, 0x05, 0x10, 0x04, 0x00, 0x00 }.CopyTo(packet, block + 4);
            return packet;
        }

        static K5.Protocol.Profile ParseK500(byte[] packet, PrimitiveDevice device)
        {
            var client = new K5.DeviceClient { Device = device };
            return new K5.Protocol.Profile(client, new BinaryReader(new MemoryStream(packet)));
        }

        [Fact]
        public void K500Profile_ParsesMacroAndBuildsTheSamePacket()
        {
            var (device, _) = Connect(0);
            var packet = K500PacketWithMacro(out var escOffset);

            var profile = ParseK500(packet, device);

            var esc = profile.KeyActions.GetKeyMatrix().Single(a => a.CurrentAction is MacroAction);
            var sequence = ((MacroAction)esc.CurrentAction).MacroData.MacroActionSequence;
            Assert.Equal(new byte[] { 0x1E }, ((MacroPressKeyboardAction)sequence[0]).Scancode);
            Assert.Equal(50u, ((MacroIntervalAction)sequence[1]).Interval);
            Assert.IsType<MacroReleaseKeyboardAction>(sequence[2]);
            Assert.Equal(packet, profile.GetRawPacket());
        }

        [Fact]
        public void K500Profile_FullMacroBlockReadsAllEntries()
        {
            var (device, _) = Connect(0);
            var packet = K500PacketWithMacro(out _);
            // 63 entries fill the block after its 4-byte header: press or release A, 50 ms.
            for (int i = 0; i < 63; i++)
            {
                new byte[] { (byte)(i % 2 == 0 ? 0x00 : 0x10), 0x04, 0x00, 0x05 }.CopyTo(packet, 448 + 4 + i * 4);
            }

            var profile = ParseK500(packet, device);

            var macro = (MacroAction)profile.KeyActions.GetKeyMatrix().Single(a => a.CurrentAction is MacroAction).CurrentAction;
            Assert.Equal(126, macro.MacroData.MacroActionSequence.Count);
            Assert.Equal(packet, profile.GetRawPacket());
        }

        [Fact]
        public void K500Remap_WritesKeyCodeAndMacroBlockIntoKeyMatrixPacket()
        {
            var (device, bus) = Connect(0);
            var profile = ParseK500(K500PacketWithMacro(out var escOffset), device);
            var sent = new List<(string Matrix, int Count)>();
            bus.Listen<(string, int)>("WriteKeyMatrixPacket").Subscribe(p => sent.Add(p));
            var esc = profile.KeyActions.GetKeyMatrix().Single(a => a.CurrentAction is MacroAction);
            var tab = K5.Protocol.Layout.Mutation.US104LayoutKeyboard.KeyMatrix.First(p => p.KeyAction.Equals(new KBAction(new byte[] { 0x2B })));
            var tabButton = new DeviceButtonAction(tab.DeviceOffset, tab.KeyAction, tab.KeyAction);

            // Esc back to a plain key: the macro leaves the packet.
            profile.KeyActions.SetAction(esc, new KBAction(new byte[] { 0x04 }));
            // Tab gets a macro: it takes id 1 and its block follows the matrix.
            var macro = new MacroModel { Name = "m", MacroActionSequence = new List<IMacroAction>
            {
                new MacroPressKeyboardAction { Scancode = new byte[] { 0x36 } },
                new MacroIntervalAction { Interval = 20 },
                new MacroReleaseKeyboardAction { Scancode = new byte[] { 0x36 } },
            } };
            profile.KeyActions.SetAction(tabButton, new MacroAction(null, null, macro));

            var first = Convert.FromBase64String(sent[0].Matrix);
            Assert.Equal((256, 0), (first.Length, sent[0].Count));
            Assert.Equal(K5.Protocol.Layout.Mutation.KeyboardActionTable.GetKeyMatrixRaw(new KBAction(new byte[] { 0x04 })), first.Skip(escOffset * 2).Take(2));
            var last = Convert.FromBase64String(sent[1].Matrix);
            Assert.Equal((512, 1), (last.Length, sent[1].Count));
            Assert.Equal(new byte[] { 0x01, 0x09 }, last.Skip(tab.DeviceOffset * 2).Take(2));
            // Right Shift (set 1 0x36) takes the firmware's code 0xE4 from the patch table, not
            // the standard 0xE5; the delay is in 10 ms units.
            Assert.Equal(new byte[] { 0x00, 0xE4, 0x00, 0x02, 0x10, 0xE4 }, last.Skip(256 + 4).Take(6));
        }

        [Fact]
        public void K300Lighting_EffectAndColourPackets()
        {
            var (device, bus) = Connect(104);
            var lighting = new K3.Lighting(new BinaryReader(new MemoryStream(new byte[64])), K3.Layout.Mutation.US104LayoutLighting.KeyMatrix, device);
            var effects = new List<int>();
            var packets = new List<string>();
            bus.Listen<int>("WriteLightingIndexPacket").Subscribe(effects.Add);
            bus.Listen<string>("WriteLightingPacket").Subscribe(packets.Add);

            lighting.SetLightingEffect(4, true);
            lighting.SetPrimaryColor(new System.Windows.Media.Color { R = 1, G = 2, B = 3, A = 255 });

            Assert.Equal(new[] { 12 }, effects);
            var packet = Convert.FromBase64String(packets.Last());
            Assert.Equal(0x0C, packet[1]);
            Assert.Equal(new byte[] { 1, 2, 3 }, packet.Skip(0x10).Take(3));
        }

        [Fact]
        public void K300CustomLighting_SelectedKeysBecomeTheBitmaskSentAndReadBack()
        {
            var (device, bus) = Connect(104);
            var matrix = K3.Layout.Mutation.US104LayoutLighting.KeyMatrix;
            var lighting = new K3.Lighting(new BinaryReader(new MemoryStream(new byte[64])), matrix, device);
            var packets = new List<string>();
            bus.Listen<string>("WriteLightingPacket").Subscribe(packets.Add);
            var esc = matrix.First(p => p.Offset == 0);
            // Key names come from Windows (user32), which this machine lacks; the trace reads it.
            esc.KeyAction.Name = "Esc";

            // The lighting layout's keys hold the table's own actions, as the profile page builds them.
            lighting.SetCustomLightingOfSelectedKey(new HashSet<IDeviceButtonAction> { new DeviceButtonAction(esc.Offset, esc.KeyAction, esc.KeyAction) });

            var mask = Convert.FromBase64String(packets.Single()).Skip(0x30).Take(15).ToArray();
            Assert.Equal(1 << (esc.DeviceOffset % 8), mask[esc.DeviceOffset / 8]);
            Assert.Equal(1, mask.Sum(b => System.Numerics.BitOperations.PopCount(b)));
            Assert.Equal(((KBAction)esc.KeyAction).Scancode, lighting.GetCustomLightingOfSelectedKey().Single());
        }

        [Fact]
        public void K500GameMode_SwitchSendsThePacketOnlyOnChange()
        {
            var (device, bus) = Connect(0);
            var profile = ParseK500(new byte[448], device);
            var packets = new List<string>();
            bus.Listen<string>("WriteGameModePacket").Subscribe(packets.Add);

            profile.SetGameModeDisableWin(true);
            profile.SetGameModeDisableWin(true);
            profile.SetGameModeDisableAltF4(true);

            Assert.Equal(2, packets.Count);
            Assert.Equal(new byte[] { 0, 1, 0, 1, 0 }, Convert.FromBase64String(packets.Last()).Take(5));
        }

        [Fact]
        public void K500Sync_StoredProfileMatchesDeviceDespiteHotKeyBytesOnly()
        {
            var stored = new K5.ProfileRaw { ProfileRawPacket = new byte[448] };
            var device = new byte[448];
            device[322] = 2;
            device[384] = 1;
            Assert.True(stored.CompareWith(device));
            device[64] = 0x29;
            Assert.False(stored.CompareWith(device));
        }

        [Fact]
        public void MacroRecording_HookEventsBecomeStepsWithIntervalsBetween()
        {
            var list = new UI.Macro.Actions.MacroListBoxViewModel(null, 0, null);
            UI.Macro.Hook.IHookaware recorder = list;

            recorder.MouseButtonDown(new UI.Macro.Hook.HookMouseEventArgs { Interval = 900, Message = UI.Macro.Hook.Win32HookAPI.WM_XBUTTONDOWN, MouseData = 2 << 16 });
            recorder.MouseButtonUp(new UI.Macro.Hook.HookMouseEventArgs { Interval = 30, Message = UI.Macro.Hook.Win32HookAPI.WM_XBUTTONUP, MouseData = 2 << 16 });
            recorder.MouseRollerUp(new UI.Macro.Hook.HookMouseEventArgs { Interval = 40 });

            var stored = UI.Macro.MacroConvertor.ConvertToDatebase(list.MacroItems);
            Assert.Collection(stored,
                a => Assert.Equal(System.Windows.Input.MouseButton.XButton2, ((MacroPressMouseButtonAction)a).Scancode),
                a => Assert.Equal(30u, ((MacroIntervalAction)a).Interval),
                a => Assert.IsType<MacroReleaseMouseButtonAction>(a),
                a => Assert.Equal(40u, ((MacroIntervalAction)a).Interval),
                a => Assert.IsType<MacroMouseWheelUpAction>(a));
        }

        [Fact]
        public void Scancode_TranslatesBothWaysAndMissesGiveNull()
        {
            Assert.Equal(new byte[] { 0x01 }, ScancodeTable.ConvertToPS2Set1(new byte[] { 0x29 }));
            Assert.Equal(new byte[] { 0xE0, 0x48 }, ScancodeTable.ConvertToPS2Set1(new byte[] { 0x52 }));
            Assert.Equal(new byte[] { 0x52 }, ScancodeTable.ConvertToUSBHID(new byte[] { 0xE0, 0x48 }));
            Assert.Equal(new byte[] { 0xE4 }, ScancodeTable.ConvertToUSBHID(new byte[] { 0xE0, 0x1D }));
            Assert.Null(ScancodeTable.ConvertToPS2Set1(new byte[] { 0x00 }));
            Assert.Null(ScancodeTable.ConvertToUSBHID(new byte[] { 0xE0, 0x01 }));
        }

        [Fact]
        public void KeyTables_DefaultFormMatchesFlaggedFormAndFindsEveryKey()
        {
            Assert.True(new KBAction(new byte[] { 0x29 }).Equals(new KBAction(new byte[] { 0x29 }, true)));
            // K300's comma and period keep their own codes.
            Assert.Equal(new byte[] { 0x36, 0x00 }, K3.Layout.Mutation.KeyboardActionTable.GetKeyMatrixRaw(new KBAction(new byte[] { 0x36 })));
            Assert.Equal(new byte[] { 0x37, 0x00 }, K3.Layout.Mutation.KeyboardActionTable.GetKeyMatrixRaw(new KBAction(new byte[] { 0x37 })));
            // K500's 106 table is written without the flag; each key must still find its code.
            foreach (var key in K5.Protocol.Layout.Mutation.US106LayoutKeyboard.KeyMatrix.Where(k => k.KeyAction is KBAction))
            {
                Assert.NotNull(K5.Protocol.Layout.Mutation.KeyboardActionTable.GetKeyMatrixRaw(key.KeyAction));
            }
        }

        [Fact]
        public void LayoutTables_KeyIdsExistInTheirDrawnLayouts()
        {
            var ids104 = UI.KeyLayout.Mutation.Standard104.Locations.Select(l => l.Offset).ToList();
            Assert.Equal(Enumerable.Range(0, 104), ids104.OrderBy(i => i));
            Assert.Subset(ids104.ToHashSet(), K3.Layout.Mutation.US104LayoutKeyboard.KeyMatrix.Select(k => k.Offset).Where(i => i >= 0).ToHashSet());
            foreach (var mode in new[] { 0, 1, 2, 106, 108 })
            {
                var (device, _) = Connect(mode);
                var drawn = K5.K500Extra.GetLogicLayout(device).Select(l => l.Offset).ToHashSet();
                Assert.Subset(drawn, K5.K500Extra.GetDeviceMatrixOfAction(device).Select(k => k.Offset).Where(i => i >= 0).ToHashSet());
            }
        }
    }
}
