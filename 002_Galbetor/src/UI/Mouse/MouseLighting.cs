using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using Galbetor.Service;
using Legion.Pelvevo;
using ReactiveUI;
using Splat;

namespace Galbetor.UI.Mouse
{
    /// <summary>
    /// The lighting block at the end of a mouse profile, split into zones of ZoneSize bytes. A zone
    /// holds [0] the effect code, [1..3] the primary RGB, [4..6] the alternate RGB and [7..11]
    /// bytes that are kept as read. Bytes before the first zone are kept as read too.
    /// </summary>
    public abstract class MouseLighting
    {
        /// <summary>
        /// Bytes per lighting zone.
        /// </summary>
        public const int ZoneSize = 12;

        /// <summary>
        /// Effect codes in the order of EffectOptions: static, breathing, breathing rainbow, off.
        /// </summary>
        static readonly byte[] EffectCodes = { 0x01, 0x02, 0x03, 0x00 };

        /// <summary>
        /// The effect names shown in the effect boxes, in UI index order.
        /// </summary>
        public static List<string> EffectOptions => new List<string>
        {
            Internationalization.FindString("Legion.Keyboard.Lighting.Static"),
            Internationalization.FindString("Legion.Keyboard.Lighting.Breathing"),
            Internationalization.FindString("Legion.Keyboard.Lighting.BreathingRainbow"),
            Internationalization.FindString("Legion.Action.Disable"),
        };

        readonly PrimitiveDevice Device;
        readonly byte[] Raw;
        readonly int FirstZone;

        /// <summary>
        /// Reads exactly length bytes: the rest of the profile after the surface bytes.
        /// </summary>
        protected MouseLighting(PrimitiveDevice device, BinaryReader reader, int length, int firstZone)
        {
            Device = device;
            FirstZone = firstZone;
            Raw = new byte[length];
            var read = reader.ReadBytes(length);
            Array.Copy(read, Raw, read.Length);
        }

        /// <summary>
        /// A copy of the lighting bytes, in the form Parse read them.
        /// </summary>
        public byte[] GetPacketRaw()
        {
            return (byte[])Raw.Clone();
        }

        /// <summary>
        /// UI effect index of a zone, or -1 for a code outside EffectOptions.
        /// </summary>
        public int GetEffect(int channel)
        {
            return Array.IndexOf(EffectCodes, Raw[Zone(channel)]);
        }

        public Color GetColor(int channel)
        {
            var z = Zone(channel);
            return Color.FromRgb(Raw[z + 1], Raw[z + 2], Raw[z + 3]);
        }

        public Color GetColorAlt(int channel)
        {
            var z = Zone(channel);
            return Color.FromRgb(Raw[z + 4], Raw[z + 5], Raw[z + 6]);
        }

        /// <summary>
        /// Static and breathing use the primary colour.
        /// </summary>
        public static bool IsColorEnable(int effect)
        {
            return effect == 0 || effect == 1;
        }

        /// <summary>
        /// Only breathing alternates with a second colour.
        /// </summary>
        public static bool IsColorAltEnable(int effect)
        {
            return effect == 1;
        }

        /// <summary>
        /// Writes the effect and both colours of one zone, then sends the whole block (Base64) as
        /// "WriteLightingPacket" on the device bus. An effect outside EffectOptions is ignored.
        /// </summary>
        public void SetLightingEffect(byte channel, int effect, Color c, Color c_alt)
        {
            if (effect < 0 || effect >= EffectCodes.Length) return;
            var z = Zone(channel);
            Raw[z] = EffectCodes[effect];
            Raw[z + 1] = c.R;
            Raw[z + 2] = c.G;
            Raw[z + 3] = c.B;
            Raw[z + 4] = c_alt.R;
            Raw[z + 5] = c_alt.G;
            Raw[z + 6] = c_alt.B;
            Locator.Current.GetService<MessageBus>(Device.DevicePath).SendMessage(Convert.ToBase64String(Raw), "WriteLightingPacket");
        }

        int Zone(int channel)
        {
            return FirstZone + channel * ZoneSize;
        }
    }
}
