// STAND-IN part of legion_haw (see Program.cs): the M300, M500 and M600 mice. Each keeps its onboard profile slots
// (M300 one, M500 four, M600 two) and their macros in the byte layout the client parses (Module/Mxxx/Protocol/
// Profile.cs): reserved 2, name 30, key slots of 5 bytes, DPI pairs (u16 x, y), report rate, current DPI, default
// DPI, DPI count - 1, lock XY 6, surface thresh, surface min sq, acc, lightness, sleep, then lighting.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LegionHaw
{
    /// <summary>
    /// An M300, M500 or M600 mouse: onboard profile slots with their macros, the selected slot and the flash count.
    /// </summary>
    internal class MouseDevice : Device
    {
        private readonly int SlotCount;
        private readonly int KeyCount;
        private readonly int DpiCount;
        private readonly int DpiLevels;
        private readonly int LightingZones;
        private readonly int ProfileSize;
        private readonly byte[] DefaultKeys;
        private readonly ushort[] DefaultDpi;
        private readonly DateTime Started = DateTime.Now;

        private byte[][] Profiles;
        private List<byte[]>[] Macros;
        private int CurrentIndex;
        private int FlashCount;

        private int DpiOffset => 32 + 5 * KeyCount;
        private int RateOffset => DpiOffset + 4 * DpiCount;
        private int LightingOffset => RateOffset + 15;

        /// <summary>
        /// The factory profiles equal the client's Module/Mxxx/DefaultProfile.cs, so a fresh client finds the device
        /// holding the profile it stores and sends nothing back.
        /// </summary>
        public MouseDevice(string model, JObject entry)
        {
            // Key slots by device offset with the default action's first byte (MxxxLayoutKeyboard with
            // MouseActionTable): B0 left, B1 right, B2 middle, B5/B6 wheel up/down, B3 XButton2, B4 XButton1,
            // 00/01 disabled, C1 DPI switch, C4/C5 DPI up/down, CA profile button, D0 stealth.
            switch (model)
            {
                case "M300":
                    SlotCount = 1;
                    DefaultKeys = new byte[] { 0xB0, 0xB1, 0xB2, 0xB5, 0xB6, 0xB3, 0xB4, 0x01, 0x00, 0xC1 };
                    DefaultDpi = new ushort[] { 8, 16, 32, 48, 64 };   // x100 DPI
                    DpiLevels = 3;
                    LightingZones = 1;
                    ProfileSize = 129;
                    break;
                case "M500":
                    SlotCount = 4;
                    DefaultKeys = new byte[] { 0xB0, 0xB1, 0xB2, 0xB5, 0xB6, 0xB3, 0xB4, 0xC4, 0xC5, 0xCA };
                    DefaultDpi = new ushort[] { 8, 16, 32, 64, 96 };   // x50 DPI
                    DpiLevels = 5;
                    LightingZones = 3;
                    ProfileSize = 154;
                    break;
                default:
                    SlotCount = 2;
                    DefaultKeys = new byte[] { 0xB0, 0xB1, 0xB2, 0xB5, 0xB6, 0xB3, 0xB4, 0x00, 0x01, 0xC1, 0xD0 };
                    // DPI table indices (the client's M600 DPITable, index n = (n + 1) x 100 DPI): 800 to 6400 DPI.
                    DefaultDpi = new ushort[] { 7, 15, 31, 63 };
                    DpiLevels = 4;
                    LightingZones = 2;
                    ProfileSize = 142;
                    break;
            }
            KeyCount = DefaultKeys.Length;
            DpiCount = DefaultDpi.Length;
            Restore();
        }

        protected override JToken DefaultMode()
        {
            // M600: true = wired (cable), false = 2.4 GHz receiver.
            return ModelName == "M600" ? false : null;
        }

        /// <summary>
        /// The M600 also reports its flash count after every write that changed its memory, so the client keeps
        /// the count its profile was written with (the next sync re-sends only when someone else changed it).
        /// </summary>
        protected override bool Apply(string action, JObject content, Action<string, JToken> reply, Action<string, JToken> notify)
        {
            int before = FlashCount;
            bool known = ApplyAction(action, content, reply, notify);
            if (ModelName == "M600" && FlashCount != before)
            {
                notify("flash_count", new JObject(new JProperty("flash_count", FlashCount)));
            }
            return known;
        }

        private bool ApplyAction(string action, JObject content, Action<string, JToken> reply, Action<string, JToken> notify)
        {
            var profile = Profiles[CurrentIndex];
            switch (action)
            {
                case "sync":
                    reply("sync", Sync());
                    return true;
                case "send_profile":
                    // The M500 keeps saved (non-onboard) profiles in its shared slot 3; the others in the current slot.
                    int slot = ModelName == "M500" ? 3 : CurrentIndex;
                    var packet = Bytes(content, "profile_packet");
                    if (packet != null)
                    {
                        Array.Resize(ref packet, ProfileSize);
                        Profiles[slot] = packet;
                        var macros = content["profile_macro"] as JArray;
                        Macros[slot] = macros == null ? new List<byte[]>() : macros.Select(m => Convert.FromBase64String((string)m)).ToList();
                        FlashCount++;
                    }
                    return true;
                case "lighting":
                    var lighting = Bytes(content, "lighting_data");
                    if (lighting != null)
                    {
                        Array.Copy(lighting, 0, profile, LightingOffset, Math.Min(lighting.Length, ProfileSize - LightingOffset));
                        FlashCount++;
                    }
                    return true;
                case "set_dpi_max_level":
                    profile[RateOffset + 3] = (byte)Int(content, "max_level");
                    FlashCount++;
                    return true;
                case "set_dpi_active_index":
                    profile[RateOffset + 1] = (byte)Int(content, "active_level");
                    FlashCount++;
                    return true;
                case "set_dpi_value":
                    int index = Int(content, "index");
                    if (index >= 0 && index < DpiCount)
                    {
                        SetUInt16(profile, DpiOffset + 4 * index, Int(content, "x"));
                        SetUInt16(profile, DpiOffset + 4 * index + 2, Int(content, "y"));
                        FlashCount++;
                    }
                    return true;
                case "set_report_rate":
                    profile[RateOffset] = (byte)Int(content, "report_rate");
                    FlashCount++;
                    return true;
                case "set_keyaction":
                    SetKeyAction(Int(content, "key_index"), Bytes(content, "key_data"));
                    return true;
                case "set_current_profile_id":
                    if (ModelName == "M300")
                    {
                        return false;
                    }
                    int selected = Int(content, "selected_profile_id");
                    if (selected >= 0 && selected < SlotCount)
                    {
                        CurrentIndex = selected;
                    }
                    return true;
                case "restore_factory":
                    Restore();
                    FlashCount++;
                    return true;
                case "start_surface_tuning":
                    if (ModelName != "M500")
                    {
                        return false;
                    }
                    StartSurfaceTuning(notify);
                    return true;
                case "get_battery":
                    if (ModelName != "M600")
                    {
                        return false;
                    }
                    int percent = BatteryPercent();
                    reply("battery", new JObject(
                        new JProperty("battery", percent),
                        new JProperty("battery_voltage", 3300 + percent * 9),
                        new JProperty("battery_raw_percent", percent)));
                    return true;
                case "get_flash_count":
                    if (ModelName != "M600")
                    {
                        return false;
                    }
                    reply("flash_count", new JObject(new JProperty("flash_count", FlashCount)));
                    return true;
            }
            return false;
        }

        /// <summary>
        /// M600: only the flash count (the client re-sends its profile when it differs). M300: [0, current, 0] and
        /// the one profile. M500: [0, current, 0, 0, 0, 0] and the four profiles. Macros of every slot follow.
        /// </summary>
        private JObject Sync()
        {
            if (ModelName == "M600")
            {
                return new JObject(new JProperty("profile_flash_count", FlashCount));
            }
            var head = ModelName == "M300" ? new byte[] { 0, (byte)CurrentIndex, 0 } : new byte[] { 0, (byte)CurrentIndex, 0, 0, 0, 0 };
            var blob = head.Concat(Profiles.SelectMany(p => p)).ToArray();
            return new JObject(
                new JProperty("profiles", Convert.ToBase64String(blob)),
                new JProperty("macros", new JArray(Macros.SelectMany(m => m).Select(m => Convert.ToBase64String(m)))));
        }

        /// <summary>
        /// key_data is a 5-byte slot, or a whole macro in device form: {F2, id, 0, 0, 0}, 27 bytes, repeat, a 2-byte
        /// interval, then the operations. The slot keeps the first 5 bytes; the macro is stored as {id, operations}.
        /// Macros no key of the profile points at any more are dropped.
        /// </summary>
        private void SetKeyAction(int key, byte[] data)
        {
            if (data == null || data.Length < 5 || key < 0 || key >= KeyCount)
            {
                return;
            }
            var profile = Profiles[CurrentIndex];
            Array.Copy(data, 0, profile, 32 + 5 * key, 5);
            var macros = Macros[CurrentIndex];
            if (data[0] == 0xF2 && data.Length > 35)
            {
                macros.RemoveAll(m => m.Length > 0 && m[0] == data[1]);
                macros.Add(new[] { data[1] }.Concat(data.Skip(35)).ToArray());
            }
            var used = Enumerable.Range(0, KeyCount).Where(k => profile[32 + 5 * k] == 0xF2).Select(k => profile[33 + 5 * k]).ToList();
            macros.RemoveAll(m => m.Length == 0 || !used.Contains(m[0]));
            FlashCount++;
        }

        /// <summary>
        /// Calibrates to the surface the mouse lies on, the "surface" value of its legion_haw.json entry: false
        /// fails, a number is the reading (0x0800 when absent). A few seconds later a reading is stored as the
        /// current profile's surface value (thresh high byte, min sq low byte); surface_finished reports the result.
        /// </summary>
        private void StartSurfaceTuning(Action<string, JToken> notify)
        {
            var surface = Entry["surface"];
            Task.Run(async () =>
            {
                await Task.Delay(3000);
                if (surface?.Type == JTokenType.Boolean && !surface.ToObject<bool>())
                {
                    notify("surface_finished", new JObject(new JProperty("status", false)));
                    return;
                }
                int thresh = surface?.Type == JTokenType.Integer ? surface.ToObject<int>() : 0x0800;
                lock (this)
                {
                    var profile = Profiles[CurrentIndex];
                    profile[RateOffset + 10] = (byte)(thresh >> 8);
                    profile[RateOffset + 11] = (byte)thresh;
                    FlashCount++;
                }
                notify("surface_finished", new JObject(new JProperty("status", true), new JProperty("thresh", thresh)));
            });
        }

        /// <summary>
        /// The M600 battery: charging on the cable (+1 % a minute), draining on the receiver (-1 % each 5 minutes),
        /// from 80 % at start.
        /// </summary>
        private int BatteryPercent()
        {
            int minutes = (int)(DateTime.Now - Started).TotalMinutes;
            bool wired = Entry["deviceMode"]?.Type == JTokenType.Boolean && Entry["deviceMode"].ToObject<bool>();
            return wired ? Math.Min(100, 80 + minutes) : Math.Max(5, 80 - minutes / 5);
        }

        /// <summary>
        /// Factory state: every slot holds the default profile, no macros, slot 0 selected.
        /// </summary>
        private void Restore()
        {
            Profiles = new byte[SlotCount][];
            Macros = new List<byte[]>[SlotCount];
            for (int i = 0; i < SlotCount; i++)
            {
                var profile = new byte[ProfileSize];
                for (int k = 0; k < KeyCount; k++)
                {
                    profile[32 + 5 * k] = DefaultKeys[k];
                }
                for (int d = 0; d < DpiCount; d++)
                {
                    SetUInt16(profile, DpiOffset + 4 * d, DefaultDpi[d]);
                    SetUInt16(profile, DpiOffset + 4 * d + 2, DefaultDpi[d]);
                }
                // Report rate raw 0 (the fastest), DPI level 2 current and default, DpiLevels levels in use.
                profile[RateOffset + 1] = 1;
                profile[RateOffset + 2] = 1;
                profile[RateOffset + 3] = (byte)(DpiLevels - 1);
                // Lighting (UI/Mouse/MouseLighting.cs): the M500 block starts with one kept byte, then 12-byte
                // zones of effect (01 static), primary RGB, alternate RGB and 5 kept bytes: static red, blue alternate.
                int zone = ProfileSize - 12 * LightingZones;
                for (int z = 0; z < LightingZones; z++, zone += 12)
                {
                    profile[zone] = 0x01;
                    profile[zone + 1] = 0xFF;
                    profile[zone + 6] = 0xFF;
                }
                Profiles[i] = profile;
                Macros[i] = new List<byte[]>();
            }
            CurrentIndex = 0;
        }

        private static void SetUInt16(byte[] data, int offset, int value)
        {
            data[offset] = (byte)value;
            data[offset + 1] = (byte)(value >> 8);
        }
    }
}
