/*
 * A stored keyboard profile: a name plus the raw packet, and only the packet decides equality.
 */
using LiteDB;
using Galbetor.Database;
using System;
using System.Linq;

namespace Galbetor.Module.K500
{
    public class ProfileRaw : BaseModel, IEquatable<ProfileRaw>
    {
        public string ProfileName { get; set; }

        public byte[] ProfileRawPacket { get; set; }

        public ProfileRaw() { }

        /// <summary>
        /// Compares packet bytes only; name and Id are ignored.
        /// </summary>
        public bool Equals(ProfileRaw other)
        {
            if (ProfileRawPacket.SequenceEqual(other.ProfileRawPacket))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Overwrites the stored packet at 322 and 384 with the given data, so those two bytes
        /// never count as a difference.
        /// </summary>
        internal bool CompareWith(byte[] binaryData0)
        {
            // 322
            // 384
            // part of battery level
            ProfileRawPacket[322] = binaryData0[322];
            ProfileRawPacket[384] = binaryData0[384];
            return ProfileRawPacket.SequenceEqual(binaryData0);
        }
    }
}
