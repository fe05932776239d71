/*
 * Maps a profile number and a button's device offset to the one-byte macro slot id that the mouse
 * uses for that button's macro. The four per-profile tables are gathered into a list indexed by
 * profile number. A parallel list of value sets lets callers sort incoming macro records into
 * profiles by their first byte. Offsets 3, 4 and 9 have no slot and map to -1.
 */
using System.Collections.Generic;

namespace Galbetor.Module.M500.Protocol.Layout.Mutation
{
    public static class MacroIdMap
    {
        /// <summary>
        /// Keys are device offsets 0 to 9 and values are the macro ids for profile 0; later tables
        /// continue the numbering for profiles 1 to 3.
        /// </summary>
        static readonly Dictionary<int, int> DeviceToKeyProfil0 = new Dictionary<int, int>()
        {
           { 0, 0x1 },
           { 1, 0x2 },
           { 2, 0x3 },
           { 3, -1 },
           { 4, -1 },
           { 5, 0x4 },
           { 6, 0x5 },
           { 7, 0x6 },
           { 8, 0x7 },
           { 9, -1 }
        };

        static readonly Dictionary<int, int> DeviceToKeyProfil1 = new Dictionary<int, int>()
        {
           { 0, 0x8 },
           { 1, 0x9 },
           { 2, 0xa },
           { 3, -1 },
           { 4, -1 },
           { 5, 0xb },
           { 6, 0xc },
           { 7, 0xd },
           { 8, 0xe },
           { 9, -1 }
        };

        static readonly Dictionary<int, int> DeviceToKeyProfil2 = new Dictionary<int, int>()
        {
           { 0, 0xf },
           { 1, 0x10 },
           { 2, 0x12 },
           { 3, -1 },
           { 4, -1 },
           { 5, 0x13 },
           { 6, 0x14 },
           { 7, 0x15 },
           { 8, 0x16 },
           { 9, -1 }
        };

        static readonly Dictionary<int, int> DeviceToKeyProfil3 = new Dictionary<int, int>()
        {
           { 0, 0x17 },
           { 1, 0x18 },
           { 2, 0x19 },
           { 3, -1 },
           { 4, -1 },
           { 5, 0x1a },
           { 6, 0x1b },
           { 7, 0x1c },
           { 8, 0x1d },
           { 9, -1 }
        };

        /// <summary>
        /// The list position is the profile id, so profile 1 uses DeviceToKeyProfil1.
        /// </summary>
        static readonly List<Dictionary<int, int>> ProfileMacroIdMap = new List<Dictionary<int, int>>() {
            DeviceToKeyProfil0,
            DeviceToKeyProfil1,
            DeviceToKeyProfil2,
            DeviceToKeyProfil3,
        };

        /// <summary>
        /// Built from the table values, so each set also holds -1, which a byte id read from a
        /// record can never equal.
        /// </summary>
        static readonly List<HashSet<int>> ProfileMacroIdSet = new List<HashSet<int>>()
        {
            new HashSet<int>(DeviceToKeyProfil0.Values),
            new HashSet<int>(DeviceToKeyProfil1.Values),
            new HashSet<int>(DeviceToKeyProfil2.Values),
            new HashSet<int>(DeviceToKeyProfil3.Values)
        };

        /// <summary>
        /// A profile_id outside 0 to 3 throws ArgumentOutOfRangeException, and an index outside 0
        /// to 9 throws KeyNotFoundException; for example profile 1, index 5 gives 0x0b, and a -1
        /// entry becomes 0xFF through the unchecked byte cast.
        /// </summary>
        public static byte GetMacroId(int profile_id, int index)
        {
            return (byte)ProfileMacroIdMap[profile_id][index];
        }

        /// <summary>
        /// Returns the shared set itself, so a caller that changes it changes every later lookup.
        /// </summary>
        public static HashSet<int> GetProfileMacroIdSet(int profile_id)
        {
            return ProfileMacroIdSet[profile_id];
        }
    }
}
