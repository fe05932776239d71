/*
 * Splits a device sync response into the active profile index and four raw profile records. Each
 * record is paired with the macro records whose first byte is in that profile's id set from
 * MacroIdMap. The records are later decoded one by one by Profile.
 */
using DynamicData;
using Galbetor.Database.Macro;
using Galbetor.Database.Macro.Interface;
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
using Legion.Pelvevo;
using NLog;
using ReactiveUI;
using Splat;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Galbetor.Module.M500.Protocol
{
    public class SyncPacket
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public byte CurrentProfileIndex;
        public List<ProfileRaw> Profiles;
        private readonly PrimitiveDevice Device;
        /// <summary>
        /// Full response buffer as received.
        /// </summary>
        private readonly byte[] ProfilesData;

        public SyncPacket(PrimitiveDevice device, byte[] profile_data, List<byte[]> macros)
        {
            ProfilesData = profile_data;
            BinaryReader reader = new BinaryReader(new MemoryStream(profile_data));
            Device = device;
            Parse(reader, macros);
        }

        /// <summary>
        /// The layout is 1 skipped byte, the current index, 4 skipped bytes, then four 154-byte
        /// records, 622 bytes in all; a shorter buffer gives shorter records, because ReadBytes
        /// stops at the end.
        /// </summary>
        private void Parse(BinaryReader reader, List<byte[]> macros)
        {
            reader.ReadByte();
            CurrentProfileIndex = reader.ReadByte();
            reader.ReadBytes(4);
            Profiles = new List<ProfileRaw>();
            List<List<byte[]>> profile_m_list = new List<List<byte[]>>();
            for(int i = 0; i < 4; i++)
            {
                var macro_id_set = MacroIdMap.GetProfileMacroIdSet(i);
                // A macro whose first byte is in none of the sets is dropped; the set is declared
                // inside the loop, so each lambda sees its own profile's set.
                profile_m_list.Add(macros.FindAll((x) => { return macro_id_set.Contains(x[0]); }));
            }
            
            for (int i = 0; i < 4; i++)
            {
                var p = reader.ReadBytes(154);
                Logger.Trace("Profile {0}:\n{1}", i, string.Join(",",p));
                var profile = new ProfileRaw()
                {
                    ProfileName = string.Format("{0} {1}", Internationalization.FindString("Legion.OnboardProfile"), i + 1),
                    ProfileRawPacket = p,
                    ProfileMacroData = profile_m_list[i]
                };
                Profiles.Add(profile);
            }
        }

        /// <summary>
        /// Only changes the stored index; no data is re-serialized and no device message is sent.
        /// </summary>
        public void SetProfileIndex(byte id)
        {
            CurrentProfileIndex = id;
        }
    }
}
