/*
 * Splits a sync reply into the current profile index and raw profile packets with their macro
 * blobs. Parse skips one byte, reads the index, skips another byte, and then reads one 129-byte
 * profile packet. Each macro blob is assigned by testing its first byte, the macro id, against
 * profile 0's id set. The result is one ProfileRaw labelled with the localized profile word and
 * the number 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using NLog;

using Legion.Pelvevo;
using Galbetor.Service;
using Galbetor.Module.M300.Protocol.Layout.Mutation;

namespace Galbetor.Module.M300.Protocol
{
    /// <summary>
    /// A sync packet parser
    /// </summary>
    public class SyncPacket
    {
        public byte CurrentProfileIndex;
        public List<ProfileRaw> Profiles;

        readonly PrimitiveDevice Device;
        readonly byte[] ProfilesData;

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public SyncPacket(PrimitiveDevice device, byte[] profile_data, List<byte[]> macros)
        {
            ProfilesData = profile_data;
            var reader = new BinaryReader(new MemoryStream(profile_data));
            Device = device;
            Parse(reader, macros);
        }
        void Parse(BinaryReader reader, List<byte[]> macros)
        {
            reader.ReadByte();
            CurrentProfileIndex = reader.ReadByte();
            reader.ReadByte();
            Profiles = new List<ProfileRaw>();

            var macro_ids = new List<List<byte[]>>();

            var set = MacroIdMap.GetProfileMacroIdSet(0);

            // Blobs whose id is not in profile 0's set are left out.
            macro_ids.Add(macros.FindAll(x => set.Contains(x[0])));

            var profile_index = 0;

            // ReadBytes returns fewer than 129 bytes if the reply is shorter, without throwing.
            var packet = reader.ReadBytes(129);
            Logger.Trace("Profile {0}:\n{1}", profile_index, string.Join(",", packet));
            var profile = new ProfileRaw
            {
                ProfileName = $"{Internationalization.FindString("Legion.Profile")} {profile_index + 1}",
                ProfileRawPacket = packet,
                ProfileMacroData = macro_ids[profile_index],
            };
            Profiles.Add(profile);
        }

        /// <summary>
        /// Set current profile index
        /// </summary>
        public void SetProfileIndex(byte id)
        {
            
        }
    }
}
