/*
 * Splits the device's sync data into a short header and two ProfileRaw records. Each record has a
 * 142-byte profile block plus the macro packets whose first byte is one of that profile's macro
 * ids. Profile later decodes each record.
 */
using Galbetor.Module.M600.Protocol.Layout.Mutation;
using Galbetor.Service;
using Legion.Pelvevo;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;

namespace Galbetor.Module.M600.Protocol
{
    public class SyncPacket
    {
        private readonly PrimitiveDevice Device;

        public byte CurrentProfileIndex;

        public List<ProfileRaw> Profiles;

        private readonly byte[] ProfilesData;

        public int Stealth { get; protected set; }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public SyncPacket(PrimitiveDevice device, byte[] profile_data, List<byte[]> macros)
        {
            ProfilesData = profile_data;
            BinaryReader reader = new BinaryReader(new MemoryStream(profile_data));
            Device = device;
            Parse(reader, macros);
        }

        private void Parse(BinaryReader reader, List<byte[]> macros)
        {
            // Byte 0 is skipped, byte 1 is the profile index and byte 2 is the stealth byte. The
            // profiles take bytes 3 to 144 and 145 to 286.
            reader.ReadByte();
            CurrentProfileIndex = reader.ReadByte();
            Stealth = reader.ReadByte();
            Stealth = 1;
            Profiles = new List<ProfileRaw>();
            List<List<byte[]>> profiles_macros_packet = new List<List<byte[]>>();
            for (int i = 0; i < 2; i++)
            {
                var MacroIdSet = MacroIdMap.GetProfileMacroIdSet(i);
                // Macro packets are matched to a profile by their first byte, the macro id.
                profiles_macros_packet.Add(macros.FindAll(x => MacroIdSet.Contains(x[0])));
            }
            for (var i = 0; i < 2; i++)
            {
                // ReadBytes returns fewer than 142 bytes if the data ends early.
                var ProfileRawPacket = reader.ReadBytes(142);
                Logger.Trace("Profile {0}:\n{1}", i, string.Join(",", ProfileRawPacket));
                var profile_raw = new ProfileRaw() { ProfileName = $"{Internationalization.FindString("Legion.Profile")} {i + 1}", ProfileRawPacket = ProfileRawPacket, ProfileMacroData = profiles_macros_packet[i] };
                Profiles.Add(profile_raw);
            }
        }

        public void SetProfileIndex(byte id)
        {
            // Only the stored index changes; no device message is sent.
            CurrentProfileIndex = id;
        }
    }
}
