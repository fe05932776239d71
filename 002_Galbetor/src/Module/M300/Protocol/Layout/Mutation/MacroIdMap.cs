/*
 * Maps a device-side macro slot index (0–9) to a key code for each of two profiles and exposes
 * each profile's set of codes. Both tables are built once when the class is first used and are
 * read through the two accessors.
 */
using System.Collections.Generic;

namespace Galbetor.Module.M300.Protocol.Layout.Mutation
{
    /// <summary>
    ///     不同profile lighting宏面板无线接收器对应的键位代码来自于key matrix, 每个profile的宏面板键位代码不完全一样
    /// </summary>
    public static class MacroIdMap
    {
        private static readonly Dictionary<int, int> DeviceToKeyProfil0 = new Dictionary<int, int>
        {
            { 0, 1 }, { 1, 2 }, { 2, 3 }, { 3, -1 }, { 4, -1 }, { 5, 4 }, { 6, 5 }, { 7, 6 }, { 8, 7 }, { 9, 8 }
        };

        private static readonly Dictionary<int, int> DeviceToKeyProfil1 = new Dictionary<int, int>
        {
            { 0, 9 }, { 1, 10 }, { 2, 11 }, { 3, -1 }, { 4, -1 }, { 5, 12 }, { 6, 13 }, { 7, 14 }, { 8, 15 },
            { 9, 16 }
        };

        private static readonly List<Dictionary<int, int>> ProfileMacroIdMap = new List<Dictionary<int, int>>
        {
            DeviceToKeyProfil0, DeviceToKeyProfil1
        };

        /// <summary>
        /// Built from the map values, so duplicates collapse: profile 0 gives {1, 2, 3, 4, 5, 6, 7,
        /// 8, -1}, with -1 included.
        /// </summary>
        private static readonly List<HashSet<int>> ProfileMacroIdSet = new List<HashSet<int>>
        {
            new HashSet<int>(DeviceToKeyProfil0.Values), new HashSet<int>(DeviceToKeyProfil1.Values)
        };

        public static byte GetMacroId(int profile_id, int index)
        {
            // profile_id selects the list entry (only 0 or 1, otherwise
            // ArgumentOutOfRangeException) and index the slot (0–9, otherwise
            // KeyNotFoundException). Slots 3 and 4 hold -1, which the byte cast turns into 255.
            // For example, GetMacroId(1, 5) gives 12.
            return (byte) ProfileMacroIdMap[profile_id][index];
        }

        public static HashSet<int> GetProfileMacroIdSet(int profile_id)
        {
            // Returns the stored set itself, so a caller that adds or removes codes changes it for
            // every later call.
            return ProfileMacroIdSet[profile_id];
        }
    }
}
