using System;
using System.Collections.Generic;
using System.Linq;
using Galbetor.Database.Macro;
using Galbetor.Database.Macro.Interface;
using Galbetor.Service;
using Galbetor.UI;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Mouse;
using ReactiveUI;
using Splat;
using Xunit;
using M3 = Galbetor.Module.M300;
using M5 = Galbetor.Module.M500;
using M6 = Galbetor.Module.M600;
using MouseButton = System.Windows.Input.MouseButton;

namespace Galbetor.Tests.Mice
{
    public class MiceTests
    {
        /// <summary>
        /// A device with its own bus registered under its path, as BaseDeviceClient does.
        /// </summary>
        static (T Client, MessageBus Bus) Connect<T>() where T : MouseClientShim, new()
        {
            var path = Guid.NewGuid().ToString();
            var bus = new MessageBus();
            Locator.CurrentMutable.Register(() => bus, typeof(MessageBus), path);
            return (new T { Device = new PrimitiveDevice { DevicePath = path, Session = path } }, bus);
        }

        // Press 'a' (HID 0x04), 10 ms, release 'a', in the stored form: macro id, then ops.
        static readonly byte[] MacroOps = { 0x02, 0x04, 0x01, 0x00, 0x0A, 0x03, 0x04 };

        [Fact]
        public void EveryModel_ParsesItsProfileBackToTheSameBytes()
        {
            var raw3 = new M3.ProfileRaw { ProfileRawPacket = M3.DefaultProfile.Raw, ProfileMacroData = new List<byte[]>() };
            var raw5 = new M5.ProfileRaw { ProfileRawPacket = M5.DefaultProfile.Raw, ProfileMacroData = new List<byte[]>() };
            var raw6 = new M6.ProfileRaw { ProfileRawPacket = M6.DefaultProfile.Raw, ProfileMacroData = new List<byte[]>() };

            Assert.Equal(new[] { 129, 154, 142 }, new[] { raw3.ProfileRawPacket.Length, raw5.ProfileRawPacket.Length, raw6.ProfileRawPacket.Length });
            Assert.Equal(raw3.ProfileRawPacket, new M3.Protocol.Profile(Connect<M3.DeviceClient>().Client, raw3, 0).GetRawPacket().Item1);
            Assert.Equal(raw5.ProfileRawPacket, new M5.Protocol.Profile(Connect<M5.DeviceClient>().Client, raw5, 3).GetRawPacket().Item1);
            Assert.Equal(raw6.ProfileRawPacket, new M6.Protocol.Profile(Connect<M6.DeviceClient>().Client, raw6, 0).GetRawPacket().Item1);
        }

        [Fact]
        public void MacroSlot_DecodesToActionsAndEncodesBack()
        {
            var packet = M3.DefaultProfile.Raw;
            // Slot 1 (right button) holds macro id 2 of profile 0.
            Array.Copy(new byte[] { 0xF2, 0x02, 0, 0, 0 }, 0, packet, 32 + 5, 5);
            var stored = new byte[] { 0x02 }.Concat(MacroOps).ToArray();
            var raw = new M3.ProfileRaw { ProfileRawPacket = packet, ProfileMacroData = new List<byte[]> { stored } };

            var profile = new M3.Protocol.Profile(Connect<M3.DeviceClient>().Client, raw, 0);

            var macro = Assert.IsType<MacroAction>(profile.DeviceMatrix.Single(x => x.DefaultAction.Equals(new MouseButtonAction(MouseButton.Right))).CurrentAction);
            Assert.Equal(3, macro.MacroData.MacroActionSequence.Count);
            Assert.Equal(new byte[] { 0x1E }, ((MacroPressKeyboardAction)macro.MacroData.MacroActionSequence[0]).Scancode);
            Assert.Equal(10u, ((MacroIntervalAction)macro.MacroData.MacroActionSequence[1]).Interval);
            var (bytes, macros) = profile.GetRawPacket();
            Assert.Equal(packet, bytes);
            Assert.Equal(stored, Assert.Single(macros));

            // An M500 onboard slot that names a macro the device holds no record for reads as an
            // empty macro, and the profile still builds.
            var packet5 = M5.DefaultProfile.Raw;
            Array.Copy(new byte[] { 0xF2, 0x12, 0, 0, 0 }, 0, packet5, 32 + 5 * 2, 5);
            var raw5 = new M5.ProfileRaw { ProfileRawPacket = packet5, ProfileMacroData = new List<byte[]>() };
            var (bytes5, macros5) = new M5.Protocol.Profile(Connect<M5.DeviceClient>().Client, raw5, 2).GetRawPacket();
            Assert.Equal(packet5, bytes5);
            Assert.Equal(new byte[] { 0x12 }, Assert.Single(macros5));
        }

        [Fact]
        public void SyncPackets_SliceProfilesAndHandMacrosToTheirProfile()
        {
            var m300 = new byte[] { 0, 1, 0 }.Concat(M3.DefaultProfile.Raw).ToArray();
            var sync3 = new M3.Protocol.SyncPacket(null, m300, new List<byte[]> { new byte[] { 2, 8 }, new byte[] { 9, 8 } });
            Assert.Equal(1, sync3.CurrentProfileIndex);
            Assert.Equal(M3.DefaultProfile.Raw, Assert.Single(sync3.Profiles).ProfileRawPacket);
            Assert.Equal(2, Assert.Single(sync3.Profiles[0].ProfileMacroData)[0]);

            var m500 = new byte[] { 0, 2, 0, 0, 0, 0 }.Concat(Enumerable.Range(0, 4).SelectMany(i => M5.DefaultProfile.Raw.Select(b => (byte)(b ^ i)))).ToArray();
            var sync5 = new M5.Protocol.SyncPacket(null, m500, new List<byte[]> { new byte[] { 0x12, 8 }, new byte[] { 0x17, 8 } });
            Assert.Equal(4, sync5.Profiles.Count);
            Assert.Equal(3, sync5.Profiles[3].ProfileRawPacket[0]);
            Assert.Empty(sync5.Profiles[1].ProfileMacroData);
            Assert.Equal(0x12, Assert.Single(sync5.Profiles[2].ProfileMacroData)[0]);
            Assert.Equal(0x17, Assert.Single(sync5.Profiles[3].ProfileMacroData)[0]);

            Assert.Equal(0x12, M5.Protocol.Layout.Mutation.MacroIdMap.GetMacroId(2, 2));
            Assert.Equal(0xFF, M3.Protocol.Layout.Mutation.MacroIdMap.GetMacroId(0, 3));
            Assert.Equal(9, M6.Protocol.Layout.Mutation.MacroIdMap.GetMacroId(1, 0));
        }

        [Fact]
        public void ButtonRemap_WritesTheSlotAndSendsSetKeyactionContent()
        {
            var (client, bus) = Connect<M3.DeviceClient>();
            var sent = new List<(string Data, int Index)>();
            bus.Listen<(string, int)>("WriteActionPacket").Subscribe(sent.Add);
            var raw = new M3.ProfileRaw { ProfileRawPacket = M3.DefaultProfile.Raw, ProfileMacroData = new List<byte[]>() };
            var profile = new M3.Protocol.Profile(client, raw, 0);
            IDeviceButtonAction Button(MouseButton b) => profile.DeviceMatrix.Single(x => x.DefaultAction.Equals(new MouseButtonAction(b)));

            profile.SetAction(Button(MouseButton.XButton1), M3.Protocol.Layout.Mutation.MouseActionTable.VolUp);
            var model = new MacroModel { MacroActionSequence = new List<IMacroAction>
            {
                new MacroPressKeyboardAction { Scancode = new byte[] { 0x1E } },
                new MacroIntervalAction { Interval = 10 },
                new MacroReleaseKeyboardAction { Scancode = new byte[] { 0x1E } },
            } };
            profile.SetAction(Button(MouseButton.Right), new MacroAction(client.CurrentMacroManager, null, model));

            Assert.Equal(("kAAAAAA=", 6), sent[0]);
            Assert.Equal(0x90, raw.ProfileRawPacket[32 + 6 * 5]);
            var keyData = Convert.FromBase64String(sent[1].Data);
            Assert.Equal(1, sent[1].Index);
            Assert.Equal(new byte[] { 0xF2, 0x02, 0, 0, 0 }, keyData.Take(5));
            Assert.Equal(new byte[30], keyData.Skip(5).Take(30));
            Assert.Equal(MacroOps, keyData.Skip(35));
            Assert.Equal(new byte[] { 0x02 }.Concat(MacroOps), Assert.Single(raw.ProfileMacroData));
        }

        [Fact]
        public void LastLeftButton_IsNotRemapped()
        {
            var (client, bus) = Connect<M6.DeviceClient>();
            var sent = new List<(string, int)>();
            bus.Listen<(string, int)>("WriteActionPacket").Subscribe(sent.Add);
            var raw = new M6.ProfileRaw { ProfileRawPacket = M6.DefaultProfile.Raw, ProfileMacroData = new List<byte[]>() };
            var profile = new M6.Protocol.Profile(client, raw, 0);
            var left = profile.DeviceMatrix.Single(x => x.DefaultAction.Equals(new MouseButtonAction(MouseButton.Left)));
            var middle = profile.DeviceMatrix.Single(x => x.DefaultAction.Equals(new MouseButtonAction(MouseButton.Middle)));
            var shown = LegionMessageWindow.Shown;

            profile.SetAction(left, new MouseButtonAction(MouseButton.Right));
            Assert.Equal(shown + 1, LegionMessageWindow.Shown);
            Assert.Empty(sent);

            profile.SetAction(middle, new MouseButtonAction(MouseButton.Left));
            profile.SetAction(left, new MouseButtonAction(MouseButton.Right));
            Assert.Equal(shown + 1, LegionMessageWindow.Shown);
            Assert.Equal(2, sent.Count);
        }

        [Fact]
        public void DPIValues_MapToTheStoredSteps()
        {
            var (client, bus) = Connect<M6.DeviceClient>();
            var sent = new List<(int, int, int)>();
            bus.Listen<(int, int, int)>("WritePerformanceValuePacket").Subscribe(sent.Add);
            var m600 = new M6.Protocol.Profile(client, new M6.ProfileRaw { ProfileRawPacket = M6.DefaultProfile.Raw }, 0);
            m600.SetDPIOptionX(2, 1600);
            Assert.Equal((2, 15, 15), sent.Single());
            Assert.Equal(1600, m600.GetDPIOptionX(2));
            Assert.Equal(1600, M6.Protocol.DPITable.Nearest(1649));
            Assert.Equal(16000, M6.Protocol.DPITable.Nearest(20000));

            var m300 = new M3.Protocol.Profile(Connect<M3.DeviceClient>().Client, new M3.ProfileRaw { ProfileRawPacket = M3.DefaultProfile.Raw }, 0);
            m300.SetDPIOptionX(0, 1650);
            Assert.Equal(1600, m300.GetDPIOptionX(0));
            var m500 = new M5.Protocol.Profile(Connect<M5.DeviceClient>().Client, new M5.ProfileRaw { ProfileRawPacket = M5.DefaultProfile.Raw }, 3);
            m500.SetDPIOptionX(0, 1625);
            Assert.Equal(1600, m500.GetDPIOptionX(0));
        }

        [Fact]
        public void PerformanceSettings_SendRawValuesAndDeviceChangesStayLocal()
        {
            var (client, bus) = Connect<M5.DeviceClient>();
            var sent = new List<(string, int)>();
            foreach (var topic in new[] { "WriteReportRatePacket", "WriteDPIMaxLevelPacket", "WriteDPIActiveIndexPacket" })
                bus.Listen<int>(topic).Subscribe(v => sent.Add((topic, v)));
            var raw = new M5.ProfileRaw { ProfileRawPacket = M5.DefaultProfile.Raw };
            var profile = new M5.Protocol.Profile(client, raw, 3);

            profile.SetReportRate(0);
            profile.SetPerformanceOptionsCount(3);
            profile.SetPerformanceActiveIndex(1);
            Assert.Equal(new[] { ("WriteReportRatePacket", 4), ("WriteDPIMaxLevelPacket", 2), ("WriteDPIActiveIndexPacket", 1) }, sent);
            Assert.Equal(0, profile.GetReportRate());
            Assert.Equal(new byte[] { 4, 1, 1, 2 }, raw.ProfileRawPacket.Skip(102).Take(4));

            // A DPI level switched on the device, and a surface tuning result, only update the stored profile.
            profile.SetPerformanceActiveIndexWithoutNotifiyDevice(2);
            profile.SetSurfaceValue(0x0BF8);
            Assert.Equal(3, sent.Count);
            Assert.Equal(2, raw.ProfileRawPacket[103]);
            Assert.Equal(new byte[] { 0x0B, 0xF8 }, raw.ProfileRawPacket.Skip(112).Take(2));
        }

        [Fact]
        public void ProfileCompare_FollowsEachModelsRules()
        {
            var device = M3.DefaultProfile.Raw;
            device[104] ^= 0xFF;
            var stored3 = new M3.ProfileRaw { ProfileRawPacket = M3.DefaultProfile.Raw, ProfileMacroData = new List<byte[]> { new byte[] { 2, 1 }, new byte[] { 1, 1 } } };
            Assert.True(stored3.CompareWith(device, new List<byte[]> { new byte[] { 1, 1 }, new byte[] { 2, 1 } }));
            Assert.False(stored3.CompareWith(device, new List<byte[]> { new byte[] { 1, 1 }, new byte[] { 2, 2 } }));
            device[40] ^= 0xFF;
            Assert.False(stored3.CompareWith(device, new List<byte[]> { new byte[] { 1, 1 }, new byte[] { 2, 1 } }));

            // A stored profile without macros equals a device reporting none.
            var stored5 = new M5.ProfileRaw { ProfileRawPacket = M5.DefaultProfile.Raw, ProfileMacroData = null };
            Assert.True(stored5.CompareWith(M5.DefaultProfile.Raw, new List<byte[]>()));

            // The M600 compares every byte.
            var device6 = M6.DefaultProfile.Raw;
            device6[104] ^= 0xFF;
            Assert.False(new M6.ProfileRaw { ProfileRawPacket = M6.DefaultProfile.Raw }.CompareWith(device6, new List<byte[]>()));
        }

        [Fact]
        public void LightingChange_WritesTheZoneAndSendsTheBlock()
        {
            var (client, bus) = Connect<M5.DeviceClient>();
            var sent = new List<string>();
            bus.Listen<string>("WriteLightingPacket").Subscribe(sent.Add);
            var raw = new M5.ProfileRaw { ProfileRawPacket = M5.DefaultProfile.Raw };
            var profile = new M5.Protocol.Profile(client, raw, 3);

            profile.SetLightingEffect(2, 1, System.Windows.Media.Color.FromRgb(1, 2, 3), System.Windows.Media.Color.FromRgb(4, 5, 6));

            var block = Convert.FromBase64String(sent.Single());
            Assert.Equal(37, block.Length);
            Assert.Equal(new byte[] { 0x02, 1, 2, 3, 4, 5, 6 }, block.Skip(25).Take(7));
            Assert.Equal(block, raw.ProfileRawPacket.Skip(117));
            Assert.Equal(1, profile.LightingChannelParam.GetEffect(2));
        }
    }
}
