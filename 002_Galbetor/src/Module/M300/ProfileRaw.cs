/*
 * Holds a profile's name, raw packet bytes and macro byte arrays, and checks whether a freshly
 * read packet and macro set match it. CompareWith checks the packet first, then sorts both macro
 * lists by first byte and compares them pair by pair; Clone copies every array.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Galbetor.Database;
using Newtonsoft.Json;
using NLog;

namespace Galbetor.Module.M300
{
    public class ProfileRaw : BaseModel, ICloneable
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public string ProfileName { get; set; }
        public byte[] ProfileRawPacket { get; set; }
        public List<byte[]> ProfileMacroData { get; set; }

        #region Profile Comparision
        public bool Equals(ProfileRaw other)
        {
            // Only the packet bytes decide equality; name and macros are ignored.
            if (ProfileRawPacket.SequenceEqual(other.ProfileRawPacket))
                return true;
            return false;
        }

        internal bool CompareWith(byte[] profile_base, List<byte[]> macros)
        {
            // Copying byte 104 from profile_base first means that position never causes a
            // mismatch; it overwrites this packet, and an array shorter than 105 bytes throws
            // outside the try.
            ProfileRawPacket[104] = profile_base[104];
            if (ProfileRawPacket.SequenceEqual(profile_base))
            {
                try
                {
                    if (this.ProfileMacroData == null) this.ProfileMacroData = new List<byte[]>();
                    
                    if (this.ProfileMacroData.Count != macros.Count)
                    {
                        return false;
                    }

                    // Both lists are sorted in place, the caller's too, so macros with first bytes
                    // 3,1 in either order line up as 1,3.
                    this.ProfileMacroData.Sort((l, r) => (l[0] - r[0]));
                    macros.Sort((l, r) => (l[0] - r[0]));
                    
                    int index = 0;
                    foreach (var macroData in this.ProfileMacroData)
                    {
                        if(!macroData.SequenceEqual(macros[index]))
                        {
                            return false;
                        }

                        index++;

                    }
                    return true;
                }
                catch (Exception)
                {
                    // Any exception, such as from an empty macro array, counts as a mismatch.
                    return false;
                }
            }
            else
            {
                Logger.Trace("M300 Profile is change");
                return false;
            }

        }
        #endregion

        #region Implementations
        public object Clone()
        {
            // Each macro array is copied, not shared; a null list throws here.
            List<byte[]> macrosRoot = ProfileMacroData.Select(item => (byte[])item.Clone()).ToList();
            return new ProfileRaw
            {
                ProfileName = this.ProfileName,
                ProfileRawPacket = this.ProfileRawPacket.Clone() as byte[],
                ProfileMacroData = macrosRoot
            };
        }
        #endregion
    }
}
