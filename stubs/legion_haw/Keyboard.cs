// STAND-IN part of legion_haw (see Program.cs): the K300 and K500 keyboards. Each keeps a factory profile and the
// profile the keyboard holds now, in the byte layout the client parses (Module/K300|K500/Protocol/Profile.cs):
// name 0x40, key matrix (K300 0x140, K500 0x100), lighting 0x40, game mode 0x40, then 0x100-byte macro blocks.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LegionHaw
{
    /// <summary>
    /// A K300 or K500 keyboard: the factory profile and the current one, changed by every write.
    /// </summary>
    internal class KeyboardDevice : Device
    {
        private readonly int MatrixSize;
        private byte[] Factory;
        private byte[] Current;

        private int LightingOffset => 0x40 + MatrixSize;
        private int GameModeOffset => LightingOffset + 0x40;
        private int HeaderSize => GameModeOffset + 0x40;

        public KeyboardDevice(string model, JObject entry)
        {
            MatrixSize = model == "K300" ? 0x140 : 0x100;
            Factory = BuildDefault(model, Layout(model, entry["deviceMode"]));
            Current = (byte[])Factory.Clone();
        }

        protected override JToken DefaultMode()
        {
            return ModelName == "K300" ? 104 : 0;
        }

        protected override bool Apply(string action, JObject content, Action<string, JToken> reply, Action<string, JToken> notify)
        {
            switch (action)
            {
                case "sync":
                    // [0] the factory profile (template for new profiles), [1] the profile the keyboard holds now.
                    reply("sync", new JObject(new JProperty("profiles", new JArray(
                        new JObject(new JProperty("profile", Convert.ToBase64String(Factory))),
                        new JObject(new JProperty("profile", Convert.ToBase64String(Current)))))));
                    return true;
                case "send_profile":
                    var profile = Bytes(content, "profile_packet");
                    if (profile != null && profile.Length >= HeaderSize)
                    {
                        Current = profile;
                    }
                    return true;
                case "key_matrix":
                    // The matrix followed by macro_count macro blocks; the blocks replace the stored ones.
                    var matrix = Bytes(content, "matrix");
                    if (matrix != null)
                    {
                        int blocks = Math.Min(Int(content, "macro_count"), Math.Max(0, matrix.Length - MatrixSize) / 0x100);
                        var header = Current.Take(HeaderSize).ToArray();
                        Array.Copy(matrix, 0, header, 0x40, Math.Min(MatrixSize, matrix.Length));
                        Current = header.Concat(matrix.Skip(MatrixSize).Take(blocks * 0x100)).ToArray();
                    }
                    return true;
                case "lighting":
                    Write(Bytes(content, "lighting"), LightingOffset);
                    return true;
                case "game_mode":
                    Write(Bytes(content, "game_mode"), GameModeOffset);
                    return true;
                case "set_lighting_effect":
                    if (ModelName != "K300")
                    {
                        return false;
                    }
                    Current[LightingOffset + 1] = (byte)Int(content, "light_effect");
                    return true;
                case "restore_factory":
                    Current = (byte[])Factory.Clone();
                    return true;
            }
            return false;
        }

        private void Write(byte[] block, int offset)
        {
            if (block != null)
            {
                Array.Copy(block, 0, Current, offset, Math.Min(0x40, block.Length));
            }
        }

        /// <summary>
        /// Layout from deviceMode: K300 sends the layout number (104..108); K500 sends 0 → 104, 1 → 105, 2 → 107,
        /// 106, 108 (K500Extra). Anything else is taken as 104.
        /// </summary>
        private static int Layout(string model, JToken mode)
        {
            int value = mode != null && mode.Type == JTokenType.Integer ? mode.ToObject<int>() : -1;
            if (model == "K500")
            {
                value = value == 0 ? 104 : value == 1 ? 105 : value == 2 ? 107 : value;
            }
            return value >= 104 && value <= 108 ? value : 104;
        }

        /// <summary>
        /// Factory profile: every key of the layout sends itself (its HID usage turned into the firmware's two-byte
        /// code), static lighting at full brightness in the client's default colours, game mode off, no macros.
        /// </summary>
        private byte[] BuildDefault(string model, int layout)
        {
            var profile = new byte[HeaderSize];
            foreach (var key in Keys(model, layout))
            {
                var code = FirmwareCode(model, key.Value);
                profile[0x40 + key.Key * 2] = code[0];
                profile[0x40 + key.Key * 2 + 1] = code[1];
            }
            int lighting = LightingOffset;
            profile[lighting + 1] = 0x01;
            profile[lighting + 2] = 0x02;
            profile[lighting + 3] = 0x01;
            new byte[] { 0x25, 0x7E, 0xEF }.CopyTo(profile, lighting + 0x10);
            new byte[] { 0xFF, 0xFF, 0xFF }.CopyTo(profile, lighting + 0x14);
            return profile;
        }

        // Key tables from the client's Protocol/Layout/Mutation/US10xLayoutKeyboard.cs: "device offset, HID usage"
        // pairs in hex for the 104 layout, then what each other layout changes (usage 00 = key not present).
        private const string K300Keys104 =
            "04e7 071e 0be2 0d3e 0e3a 0f09 11e0 1513 160e 1729 1838 1a4b 1b48 1c47 1d45 1e0f 1f08 22e1 253f 263b 2728 " +
            "2836 290b 2a4c 2b4a 2c46 2d44 2e2a 2f1a 3037 314e 3227 3331 3543 360d 3714 3933 3a24 3b4d 3c1c 3d40 3e35 " +
            "3f2b 4011 4149 4225 432f 4418 4541 462d 4716 4934 4a26 4b30 4c0c 4d42 4e2e 4f07 5512 563d 5704 5959 5a5c " +
            "5b5f 5c53 5e10 5f1f 63e6 6639 671d 6862 695a 6a5d 6b60 6c54 6e22 6f19 7063 715b 725e 7361 7455 7623 7715 " +
            "7958 7b57 7c56 7e3c 7f21 84e3 8617 872c 8ae5 8e05 8f1b 904f 9351 9450 9552 9620 9765 99e4 9e0a 9f06";

        private const string K500Keys104 =
            "0029 0135 022b 0339 04e1 05e0 0653 0756 083a 091e 0a14 0b04 0c1d 0de3 0e5f 0f57 103b 111f 121a 1316 141b " +
            "15e2 165c 183c 1920 1a08 1b07 1c06 1e59 1f58 203d 2121 2215 2309 2419 2662 283e 2922 2a17 2b0a 2c05 2d2c " +
            "2e54 303f 3123 321c 330b 3411 3660 3840 3924 3a18 3b0d 3c10 3e5d 4041 4125 420c 430e 4436 45e6 465a 4842 " +
            "4926 4a12 4b0f 4c37 4de7 4e55 5043 5127 5213 5333 5438 5565 5661 5844 592d 5a2f 5b34 5ce5 5de4 5e5e 6045 " +
            "612e 6230 6328 665b 6846 692a 6a31 6e63 7047 7149 724c 734b 7452 7550 7848 794a 7a4d 7b4e 7c4f 7d51";

        private static readonly Dictionary<string, string> LayoutChanges = new Dictionary<string, string>
        {
            { "K300/105", "3864" },
            { "K300/106", "0591 3300 5831 6300 6d90 75e6" },
            { "K300/107", "3864 6d87 8385" },
            { "K300/108", "058b 3332 5889 6300 6d8a 7588 7d87" },
            { "K500/105", "6464 6a00 6b31" },
            { "K500/106", "1d91 3d90 6a00 7731" },
            { "K500/107", "1785 6464 6a00 6b31 6c87" },
            { "K500/108", "1d8b 3d8a 4588 6a00 6b32 6c87 7789" },
        };

        private static IDictionary<int, int> Keys(string model, int layout)
        {
            var keys = new SortedDictionary<int, int>();
            LayoutChanges.TryGetValue(model + "/" + layout, out string changes);
            foreach (var pair in ((model == "K300" ? K300Keys104 : K500Keys104) + " " + changes).Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                int offset = Convert.ToInt32(pair.Substring(0, 2), 16);
                int usage = Convert.ToInt32(pair.Substring(2, 2), 16);
                if (usage == 0)
                {
                    keys.Remove(offset);
                }
                else
                {
                    keys[offset] = usage;
                }
            }
            return keys;
        }

        /// <summary>
        /// HID usage → two-byte matrix code, following the client's KeyboardActionTable.KeyMatrixMap: most keys
        /// are {usage, 0}; modifiers E0..E7 are {1 &lt;&lt; (usage - E0), 0x08}; the listed keys move to {x, 0x02}.
        /// On the K300 the right GUI key (E7) is Fn, {0, 0x0C}.
        /// </summary>
        private static byte[] FirmwareCode(string model, int usage)
        {
            if (model == "K300")
            {
                if (usage >= 0x3D && usage <= 0x45)
                {
                    return new byte[] { (byte)(0x13 + usage - 0x3D), 0x02 };
                }
                switch (usage)
                {
                    case 0x05: return new byte[] { 0x04, 0x02 };
                    case 0x0E: return new byte[] { 0x0A, 0x02 };
                    case 0x13: return new byte[] { 0x08, 0x02 };
                    case 0x16: return new byte[] { 0x03, 0x02 };
                    case 0xE7: return new byte[] { 0x00, 0x0C };
                }
            }
            else
            {
                if (usage >= 0x1E && usage <= 0x27)
                {
                    return new byte[] { (byte)(0x1C + usage - 0x1E), 0x02 };
                }
                switch (usage)
                {
                    case 0x4D: return new byte[] { 0x26, 0x02 };
                    case 0x4F: return new byte[] { 0x28, 0x02 };
                    case 0x50: return new byte[] { 0x27, 0x02 };
                    case 0x51: return new byte[] { 0x2A, 0x02 };
                    case 0x52: return new byte[] { 0x29, 0x02 };
                    case 0xE3: return new byte[] { 0x2B, 0x02 };
                }
            }
            if (usage >= 0xE0 && usage <= 0xE7)
            {
                return new byte[] { (byte)(1 << (usage - 0xE0)), 0x08 };
            }
            return new byte[] { (byte)usage, 0x00 };
        }
    }
}
