/*
 * Holds M500 profile records for the LiteDB-backed store: a Configuration that points to the
 * active profile by ObjectId, and ProfileRaw entries that keep a profile's name, raw packet bytes
 * and macro byte arrays. CompareWith checks a packet and macro list passed by the caller against
 * the stored copy, and Clone returns a deep copy so the two share no arrays.
 */
using Galbetor.Database;
using LiteDB;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galbetor.Module.M500
{
    public class Configuration : BaseModel
    {
        public Configuration() { }
        public ObjectId ActivedProfile { get; set; }
    }

    public class ProfileRaw : BaseModel, ICloneable
    {
        public string ProfileName { get; set; }
        public byte[] ProfileRawPacket { get; set; }
        public List<byte[]> ProfileMacroData { get; set; }

        public ProfileRaw() { }

        /// <summary>
        /// Equality rests on the raw packet alone; name and macro data are ignored.
        /// </summary>
        public bool Equals(ProfileRaw other)
        {
            if (ProfileRawPacket.SequenceEqual(other.ProfileRawPacket))
            {
                return true;
            }
            return false;
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        internal bool CompareWith(byte[] profile_base, List<byte[]> macros)
        {
            // Copies byte 104 from the incoming packet into the stored one so this position can
            // never cause a mismatch; the stored packet is changed in place, even when the
            // comparison then fails.
            ProfileRawPacket[104] = profile_base[104];
            if (ProfileRawPacket.SequenceEqual(profile_base))
            {
                try
                {
                    // A null macro list counts as empty, as in M300 and M600.
                    if (ProfileMacroData == null) ProfileMacroData = new List<byte[]>();
                    if(ProfileMacroData.Count != macros.Count)
                    {
                        return false;
                    }
                    // Both lists are sorted in place by their first byte so macros pair up
                    // regardless of order, which also reorders the caller's list; byte subtraction
                    // stays within -255..255, so the comparer cannot overflow.
                    ProfileMacroData.Sort((l, r) => l[0] - r[0]);
                    macros.Sort((l, r) => l[0] - r[0]);

                    var i = 0;
                    foreach (var savedM in ProfileMacroData)
                    {
                        if (!savedM.SequenceEqual(macros[i]))
                        {
                            return false;
                        }
                        i++;
                    }
                    return true;
                }
                catch(Exception)
                {
                    // Any exception, such as an empty macro array met while sorting, counts as a
                    // mismatch.
                    return false;
                }
            }
            else
            {
                Logger.Trace("M500 Profile is change");
            }
            return false;
        }

        public object Clone()
        {
            // Each macro array and the packet are cloned, so edits to the copy leave this instance
            // untouched.
            var macros = (from item in ProfileMacroData
                          select (byte[])item.Clone()).ToList();
            return new ProfileRaw
            {
                ProfileName = ProfileName,
                ProfileRawPacket = ProfileRawPacket.Clone() as byte[],
                ProfileMacroData = macros,
            };
        }
    }
}
