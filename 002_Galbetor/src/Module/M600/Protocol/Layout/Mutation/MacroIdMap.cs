using System.Collections.Generic;

namespace Galbetor.Module.M600.Protocol.Layout.Mutation
{
    /// <summary>
    /// Every key that can write Macro. mapping key configuration index.
    /// </summary>
    public static class MacroIdMap
    {
        // Profile 1
        private readonly static Dictionary<int, int> DeviceToKeyProfil0 = new Dictionary<int, int>
        {
            { 0, 1 },//L
            { 1, 2 },//R
            { 2, 3 },//M

            { 3, -1 },   // wheel left
            { 4, -1 },   // wheel right

            { 5, 4 },//X1
            { 6, 5 },//X2
            { 7, 6 },//scroll up 
            { 8, 7 },//scroll down
            { 9, 8 }, //dpi
            { 10, -1 },//disable
        };

        // Profile 2
        private readonly static Dictionary<int, int> DeviceToKeyProfil1 = new Dictionary<int, int>
        {
           { 0, 9 },//L
           { 1, 10 },//R
           { 2, 11 },//M

           { 3, -1 },   // wheel left
           { 4, -1 },   // wheel right

           { 5, 12 },//X1
           { 6, 13 },//X2
           { 7, 14 },//scroll up 
           { 8, 15 },//scroll down
           { 9, 16 }, //dpi
           { 10, -1 },//disable
        };

        /// <summary>
        /// Indexed by profile id. Each entry maps a device slot 0..10 to a macro index: profile 0
        /// uses 1..8, profile 1 uses 9..16, and -1 marks slots that cannot hold a macro.
        /// </summary>
        private readonly static List<Dictionary<int, int>> ProfileMacroIdMap = new List<Dictionary<int, int>>
        {
            DeviceToKeyProfil0,
            DeviceToKeyProfil1,
        };

        /// <summary>
        /// Built from the map values, so each set also holds -1.
        /// </summary>
        private readonly static List<HashSet<int>> ProfileMacroIdSet = new List<HashSet<int>>
        {
            new HashSet<int>(DeviceToKeyProfil0.Values),
            new HashSet<int>(DeviceToKeyProfil1.Values),
        };

        /// <summary>
        /// Get key configration index base on key device id.
        /// </summary>
        public static byte GetMacroId(int profile_id, int index)
        {
            // An unknown profile or slot throws, and -1 casts to 0xFF. Example: GetMacroId(1, 5)
            // gives 12.
            return (byte)ProfileMacroIdMap[profile_id][index];
        }

        public static HashSet<int> GetProfileMacroIdSet(int profile_id)
        {
            return ProfileMacroIdSet[profile_id];
        }
    }
}
