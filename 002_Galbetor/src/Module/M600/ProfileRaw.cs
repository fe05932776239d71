/*
 * Holds a named M600 profile as one raw byte packet plus a list of macro byte arrays. CompareWith
 * checks stored data against incoming bytes, and Clone makes a deep copy.
 */
using LiteDB;
using Galbetor.Database;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galbetor.Module.M600
{
    public class ProfileRaw : BaseModel, ICloneable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public string ProfileName { get; set; }
        public byte[] ProfileRawPacket { get; set; }
        public List<byte[]> ProfileMacroData { get; set; }

        public bool Equals(ProfileRaw other)
        {
            // Equality rests only on the packet bytes; the name and macros are ignored.
            if (ProfileRawPacket.SequenceEqual(other.ProfileRawPacket))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Internal check profile
        /// </summary>
        internal bool CompareWith(byte[] profile_base, List<byte[]> macros)
        {
            if (!ProfileRawPacket.SequenceEqual(profile_base))
            {
                Logger.Trace("M600 Profile is change");
                return false;
            }

            try
            {
                if (ProfileMacroData == null)
                {
                    // A null macro list becomes empty, so a profile without macros matches an
                    // empty incoming list.
                    ProfileMacroData = new List<byte[]>(0);
                }

                if (ProfileMacroData.Count != macros.Count)
                {
                    return false;
                }

                // Both lists are sorted in place by first byte, which also reorders the caller's
                // list. For first bytes 10 and 3, 10 - 3 = 7 is positive, so 3 comes first.
                ProfileMacroData.Sort((l, r) => l.First() - r.First());
                macros.Sort((l, r) => l.First() - r.First());

                var i = 0;

                foreach (var d in ProfileMacroData)
                {
                    if (!d.SequenceEqual(macros[i]))
                    {
                        return false;
                    }
                    i++;
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception here, such as First() on an empty macro array, counts as a
                // mismatch.
                return false;
            }
        }

        public object Clone()
        {
            // Each macro array is cloned, so the copy shares no byte arrays with this profile.
            var macros = ProfileMacroData.Select(item => (byte[])item.Clone()).ToList();
            return new ProfileRaw
            {
                ProfileName = this.ProfileName,
                ProfileRawPacket = this.ProfileRawPacket.Clone() as byte[],
                ProfileMacroData = macros,
            };
        }
    }
}
