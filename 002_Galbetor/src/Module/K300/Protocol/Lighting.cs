/*
 * Holds a 64-byte lighting parameter block for one keyboard profile and turns effect choices,
 * colors, speed and per-key selections into edits of that block. Effect setters write fixed color
 * triples plus an effect code into byte 1. GetEffect maps that code back to an index in the
 * Effects table, and the Is*Enable checks built on it decide which colors the getters expose.
 * Color, frequency and key-bitmap changes are sent as Base64 of the whole block on the device's
 * MessageBus, skipping the send when the string equals the last one sent. Effect changes instead
 * send a single effect index.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using Splat;
using ReactiveUI;
using Newtonsoft.Json;
using LiteDB;
using NLog;
using System.Collections;

namespace Galbetor.Module.K300.Protocol
{
    public partial class Lighting
    {
        private static readonly Logger Logger =
            LogManager.GetCurrentClassLogger();
        #region Polymorphism Model
        /// <summary>
        /// Raw block read in the constructor. Known offsets: 1 effect code, 2 brightness, 3
        /// frequency, 0x10–0x12 primary RGB, 0x14–0x16 aux RGB, 0x18–0x22 three further RGB slots,
        /// and 0x30–0x3E a 120-bit key bitmap. Every offset assumes at least 0x3F bytes.
        /// </summary>
        public byte[] LightParam;
        /// <summary>
        /// Key positions whose DeviceOffset is a bit index into the key bitmap at 0x30.
        /// </summary>
        public ISet<UI.KeyLayout.KeyPosition> KeyMatrix;
        /// <summary>
        /// The position in this list is the effect index used by SetLightingEffect, GetEffect and
        /// EffectOptions. Reordering entries changes what every stored or UI index means and breaks
        /// the firmware index switch in SetLightingEffect.
        /// </summary>
        private static List<(string value, string name, Action<Lighting> action)> Effects { get; } =
            new List<(string, string, Action<Lighting>)>() {
                ("surfing", Legion.Pelvevo.Internationalization.FindString("Legion.Keyboard.Lighting.Surfing"),
                    (Lighting l) => l.SetEffectSurfing()),
                ("breathing_rainbow", Legion.Pelvevo.Internationalization.FindString("Legion.Keyboard.Lighting.BreathingRainbow"),
                    (Lighting l) => l.SetEffectBreathingRainbow()),
                ("drifting", Legion.Pelvevo.Internationalization.FindString("Legion.Keyboard.Lighting.Drifting"),
                    (Lighting l) => l.SetEffectDrifting()),
                ("static", Legion.Pelvevo.Internationalization.FindString("Legion.Keyboard.Lighting.Static"),
                    (Lighting l) => l.SetEffectStatic()),
                ("static_area", Legion.Pelvevo.Internationalization.FindString("Legion.Keyboard.Lighting.Static_area"),
                    (Lighting l) => l.SetEffectStatic_area()),
                ("breathing_area",Legion.Pelvevo.Internationalization.FindString("Legion.Keyboard.Lighting.Breathing_area"),
                    (Lighting l) => l.SetEffectBreathing_area())
            };
        /// <summary>
        /// Display names in the same order as Effects, filled by the static constructor, so a
        /// selected option's position can be passed straight to SetLightingEffect.
        /// </summary>
        public static List<string> EffectOptions { get; } = new List<string>();
#endregion
        #region Effects
        /// <summary>
        /// The effect setters only edit LightParam and send nothing themselves. SetLightingEffect
        /// does the sending when asked.
        /// </summary>
        public void SetEffectStatic()
        {
            SetDefaultPrimaryColor();
            LightParam[1] = 0x1;
        }
        public void SetEffectSpiral()
        {
            SetColorfull();
            LightParam[1] = 0x2;
        }
        public void SetEffectLaser()
        {
            SetColorfull();
            // 光柱
            LightParam[1] = 0x3;
        }
        public void SetEffectSurfing()
        {
            SetColorfull();
            // 迸发
            LightParam[1] = 0xB;
        }
        public void SetEffectDrifting()
        {
            SetColorfull();
            // 漂移
            LightParam[1] = 0x4;
        }
        public void SetEffectFadingTrace()
        {
            SetDefaultPrimaryColor();
            // 渐变轨迹
            LightParam[1] = 0x5;
        }
        public void SetEffectCustomize()
        {
            SetDefaultPrimaryColor();
            // 自定义逻辑
            LightParam[1] = 0x6;
        }
        public void SetEffectBreathing()
        {
            SetDefaultPrimaryColor();
            SetDefaultAuxColor();
            // 呼吸
            LightParam[1] = 0x7;
        }
        /// <summary>
        /// Writes a fixed RGB triple into the primary color slot. Byte 0x13 is left unchanged.
        /// </summary>
        protected void SetDefaultPrimaryColor()
        {
            LightParam[0x10] = 0x25;
            LightParam[0x11] = 0x7e;
            LightParam[0x12] = 0xef;
        }
        protected void SetDefaultAuxColor()
        {
            LightParam[0x14] = 0xff;
            LightParam[0x15] = 0xff;
            LightParam[0x16] = 0xff;
        }
        /// <summary>
        /// Fills six RGB slots at 4-byte strides (0x10, 0x14, 0x18, 0x1C, 0x20, 0x24, 0x28, with
        /// 0x24 and 0x28 included) with fixed triples. Each slot's fourth byte is left unchanged.
        /// </summary>
        protected void SetColorfull()
        {
            LightParam[0x10] = 0xff;
            LightParam[0x11] = 0x00;
            LightParam[0x12] = 0x00;
            LightParam[0x14] = 0xff;
            LightParam[0x15] = 0xff;
            LightParam[0x16] = 0xff;
            LightParam[0x18] = 0x00;
            LightParam[0x19] = 0xff;
            LightParam[0x1a] = 0x00;
            LightParam[0x1c] = 0x00;
            LightParam[0x1d] = 0x00;
            LightParam[0x1e] = 0xff;
            LightParam[0x20] = 0xff;
            LightParam[0x21] = 0x00;
            LightParam[0x22] = 0xff;
            LightParam[0x24] = 0xff;
            LightParam[0x25] = 0xff;
            LightParam[0x26] = 0x00;
            LightParam[0x28] = 0x00;
            LightParam[0x29] = 0xff;
            LightParam[0x2a] = 0xff;
        }
        public void SetEffectBreathingRainbow()
        {
            SetColorfull();
            // 呼吸彩虹
            LightParam[1] = 0x8;
        }
        public void SetEffectStarlight()
        {
            SetColorfull();
            // 星光
            LightParam[1] = 0x9;
        }
        public void SetEffectStartlightDualColors()
        {
            // 双色星光
            LightParam[1] = 0xA;
        }
        public void SetEffectStatic_area()
        {
            SetColorfull();
            // 静态区域
            LightParam[1] = 0xC;
        }
        public void SetEffectBreathing_area()
        {
            SetColorfull();
            // 呼吸区域
            LightParam[1] = 0xD;
        }
        #endregion
        #region Action Function
        /// <summary>
        /// Static field initializers run before this body, so Effects is already built and
        /// EffectOptions is empty when names are appended in table order.
        /// </summary>
        static Lighting()
        {
            foreach (var (_, name, _) in Effects)
            {
                string name_value=name;
                EffectOptions.Add(name_value);
            }
        }

        /// <summary>
        /// True only for the two area effects. This reads the effect code from byte 1 each time, so
        /// it follows the last effect setter or the loaded block.
        /// </summary>
        internal bool IsLayoutEnable()
        {
            if (GetEffect() == GetEffectByName("static_area"))
            {
                return true;
            }
            else if (GetEffect() == GetEffectByName("breathing_area"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// value is an Effects index. Effects[value] throws for a negative value or one of 6 or
        /// more before any send, so the switch default is never reached.
        /// </summary>
        internal void SetLightingEffect(int value, bool IsSendFw)
        {
            Logger.Trace("lighting {0}", value);
            // Runs the matching SetEffect* method, which rewrites colors and byte 1 in the local
            // block only.
            Effects[value].action(this);
            if (IsSendFw)
            {
                int index_fw = 0;
                // Maps the table index to the code that the chosen action wrote to byte 1. For
                // example, value 0 is surfing, which writes 0xB, so 11 is sent. Value 3 is static,
                // which writes 0x1, so 1 is sent.
                switch (value)
                {
                    case 0:
                        index_fw = 11;
                        break;
                    case 1:
                        index_fw = 8;
                        break;
                    case 2:
                        index_fw = 4;
                        break;
                    case 3:
                        index_fw = 1;
                        break;
                    case 4:
                        index_fw = 12;
                        break;
                    case 5:
                        index_fw = 13;
                        break;
                    default:
                        break;
                }
                WriteLightingIndexPacket(index_fw);
            }
        }
        /// <summary>
        /// Each color setter overwrites one RGB slot and then sends the whole block. If the color
        /// already matches the block, WriteLightingPacket drops the duplicate.
        /// </summary>
        internal void SetAuxColor(Color value)
        {
            LightParam[0x14] = value.R;
            LightParam[0x15] = value.G;
            LightParam[0x16] = value.B;
            WriteLightingPacket(GetLigthingPacket());
        }
        internal void SetPrimaryColor(Color value)
        {
            LightParam[0x10] = value.R;
            LightParam[0x11] = value.G;
            LightParam[0x12] = value.B;
            WriteLightingPacket(GetLigthingPacket());
        }
        /// <summary>
        /// Also writes the slot's fourth byte to zero, unlike the primary and aux setters.
        /// </summary>
        internal void SetAuxColor_3(Color value)
        {
            // 区域颜色-RGB‘C’预留
            LightParam[0x18] = value.R;
            LightParam[0x19] = value.G;
            LightParam[0x1A] = value.B;
            LightParam[0x1b] = 0x00;
            WriteLightingPacket(GetLigthingPacket());
        }
        internal void SetAuxColor_4(Color value)
        {
            // 区域颜色-RGB‘D’预留
            LightParam[0x1c] = value.R;
            LightParam[0x1d] = value.G;
            LightParam[0x1e] = value.B;
            LightParam[0x1f] = 0x00;
            WriteLightingPacket(GetLigthingPacket());
        }
        internal void SetAuxColor_5(Color value)
        {
            // 区域颜色-RGB‘E’预留
            LightParam[0x20] = value.R;
            LightParam[0x21] = value.G;
            LightParam[0x22] = value.B;
            LightParam[0x23] = 0x00;
            WriteLightingPacket(GetLigthingPacket());
        }
        // Helpers

        public Lighting(BinaryReader reader,  ISet<UI.KeyLayout.KeyPosition> Matrix, Service.PrimitiveDevice device)
        {
            // The reader advances by 0x40 bytes, so the caller must read the preceding profile
            // fields first. A shorter stream gives a shorter array.
            LightParam = reader.ReadBytes(0x40);
            Device = device;
            KeyMatrix = Matrix;
        }

        /// <summary>
        /// Returns -1 when the name is not in Effects. FirstOrDefault then yields a default tuple
        /// that IndexOf cannot find.
        /// </summary>
        protected int GetEffectByName(string name)
        {
            var e = Effects.Where(o => o.value == name).FirstOrDefault();
            return Effects.IndexOf(e);
        }

        /// <summary>
        /// Translates byte 1 into an Effects index. Codes whose names are absent from Effects, such
        /// as spiral or starlight, therefore return -1, the same as an unknown code.
        /// </summary>
        public int GetEffect()
        {
            switch (LightParam[1])
            {
                case 0x01:
                    return GetEffectByName("static");
                case 0x02:
                    return GetEffectByName("spiral");
                case 0x03:
                    return GetEffectByName("laser");
                case 0x04:
                    return GetEffectByName("drifting");
                case 0x05:
                    return GetEffectByName("fading_trace");
                case 0x06:
                    return GetEffectByName("customize");
                case 0x07:
                    return GetEffectByName("breathing");
                case 0x08:
                    return GetEffectByName("breathing_rainbow");
                case 0x09:
                    return GetEffectByName("starlight");
                case 0x0A:
                    return GetEffectByName("starlight_dual_colors");
                case 0x0B:
                    return GetEffectByName("surfing");
                case 0x0C:
                    return GetEffectByName("static_area");
                case 0x0D:
                    return GetEffectByName("breathing_area");
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Gates GetColor, allowing only static and the two area effects.
        /// </summary>
        public bool IsColorEnable()
        {
            if (GetEffect() == GetEffectByName("static"))
            {
                return true;
            }
            else if (GetEffect() == GetEffectByName("static_area"))
            {
                return true;
            }
            else if (GetEffect() == GetEffectByName("breathing_area"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gates GetColorAlt and GetColor_3 through GetColor_5, allowing only the two area effects.
        /// </summary>
        public bool IsColorAltEnable()
        {
            if (GetEffect() == GetEffectByName("static_area"))
            {
                return true;
            }
            else if (GetEffect() == GetEffectByName("breathing_area"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True for the four effects that read a speed from byte 3.
        /// </summary>
        public bool IsFrequencyEnable()
        {
            if (GetEffect() == GetEffectByName("drifting"))
            {
                return true;
            }
            else if (GetEffect() == GetEffectByName("breathing_rainbow"))
            {
                return true;
            }
            else if (GetEffect() == GetEffectByName("surfing"))
            {
                return true;
            }
            else if (GetEffect() == GetEffectByName("breathing_area"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the primary slot as an opaque color. If the current effect does not use it,
        /// returns default(Color), which is all zero including alpha, so callers see a transparent
        /// color instead of the stored bytes.
        /// </summary>
        public Color GetColor()
        {
            if (IsColorEnable()) {

                return new Color
                {
                    R = LightParam[0x10],
                    G = LightParam[0x11],
                    B = LightParam[0x12],
                    A = 0xff,
                };
            }
            else
            {
                // Returns a zeroed, transparent color, not the stored bytes.
                return new Color();
            }
        }

        public Color GetColorAlt()
        {
            if (IsColorAltEnable())
            {
                return new Color
                {
                    R = LightParam[0x14],
                    G = LightParam[0x15],
                    B = LightParam[0x16],
                    A = 0xff,
                };
            }
            else
            {
                return new Color();
            }
        }
        /// <summary>
        /// Uses the same area-effect gate as GetColorAlt. The remaining slot getters follow the
        /// same pattern at 0x1C and 0x20.
        /// </summary>
        public Color GetColor_3()
        {
            if (IsColorAltEnable())
            {
                return new Color
                {
                    R = LightParam[0x18],
                    G = LightParam[0x19],
                    B = LightParam[0x1A],
                    A = 0xff,
                };
            }
            else
            {
                return new Color();
            }
        }
        public Color GetColor_4()
        {
            if (IsColorAltEnable())
            {
                return new Color
                {
                    R = LightParam[0x1c],
                    G = LightParam[0x1D],
                    B = LightParam[0x1E],
                    A = 0xff,
                };
            }
            else
            {
                return new Color();
            }
        }
        public Color GetColor_5()
        {
            if (IsColorAltEnable())
            {
                return new Color
                {
                    R = LightParam[0x20],
                    G = LightParam[0x21],
                    B = LightParam[0x22],
                    A = 0xff,
                };
            }
            else
            {
                return new Color();
            }
        }
        internal int GetFrequency()
        {
            return LightParam[3];
        }

        /// <summary>
        /// Clamps the value to 0–3 before storing it: 5 becomes 3 and -2 becomes 0. It then sends
        /// the whole block.
        /// </summary>
        internal void SetFrequency(int value)
        {
            if (value < 0)
            {
                value = 0;
            }
            else if (value > 3)
            {
                value = 3;
            }
            byte v = (byte)value;
            LightParam[3] = v;
            WriteLightingPacket(GetLigthingPacket());
        }

        public int GetBrightness()
        {
            return LightParam[2];
        }

        /// <summary>
        /// Steps brightness down and wraps from 0 to 2 (2→1→0→2). A stored 5 becomes 4. It only
        /// edits the block and sends nothing.
        /// </summary>
        internal void ToggleLightingBrightness()
        {
            byte v = LightParam[2];
            if (v > 0)
            {
                v -= 1;
            }
            else
            {
                v = 2;
            }
            LightParam[2] = v;
        }

        /// <summary>
        /// The last Base64 block sent. It is null until the first send, so the first write always
        /// goes out.
        /// </summary>
        protected string buffered_lighting_packet;

        private readonly Service.PrimitiveDevice Device;

        /// <summary>
        /// Sends on the message bus registered under this device's path, with the contract
        /// "WriteLightingPacket".
        /// </summary>
        protected void WriteLightingPacket(string lighting)
        {
            // Any changed byte in the 64-byte block changes the Base64 string, so only a block
            // identical to the last one sent is skipped.
            if (String.Compare(lighting, buffered_lighting_packet) != 0)
            {
                buffered_lighting_packet = lighting;
                Locator.Current.GetService<MessageBus>(Device.DevicePath).SendMessage(lighting, "WriteLightingPacket");
            }
            else
            {
                Logger.Trace("Ignore Write");
            }
        }

        /// <summary>
        /// -1 means there is no effect to send, and nothing is posted. It is not deduplicated the
        /// way full-block writes are.
        /// </summary>
        protected  void WriteLightingIndexPacket(int light_effect) {
            if (light_effect != -1)
            { 
                Locator.Current.GetService<MessageBus>(Device.DevicePath).SendMessage(light_effect, "WriteLightingIndexPacket");
            }
            else
            {
                Logger.Trace("Ignore Write");
            }
        }

        /// <summary>
        /// Returns the scancodes of keyboard-action keys whose bit is set in the key bitmap. Other
        /// key action types are skipped even when their bit is set.
        /// </summary>
        internal ISet<byte[]> GetCustomLightingOfSelectedKey()
        {
            // Takes the 15 bytes at 0x30–0x3E (120 bits). BitArray numbers bits low-first within
            // each byte, so DeviceOffset 10 reads byte 0x31, bit 2.
            BitArray b = new BitArray(LightParam.Skip(0x30).Take(120 / 8).ToArray());
            var ret = new HashSet<byte[]>();
            foreach (var key in KeyMatrix)
            {
                // A DeviceOffset of 120 or more throws, because the bitmap holds only 120 bits.
                if (b[key.DeviceOffset])
                {
                    if (key.KeyAction is UI.KeyAction.Keyboard.KBAction k)
                    {
                        ret.Add(k.Scancode);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Rebuilds the whole bitmap from the given set, so any key not in the set is switched off.
        /// It then sends the full block.
        /// </summary>
        internal void SetCustomLightingOfSelectedKey(ISet<UI.KeyAction.IDeviceButtonAction> ligting_on_set)
        {
            // Starts with all 120 bits cleared.
            BitArray b = new BitArray(120);
            foreach (var k in ligting_on_set)
            {
                // Finds the key position whose KeyAction equals the item's current keyboard
                // action. Items whose action is not a KBAction never match.
                var idx = KeyMatrix.FirstOrDefault(o => { if (o != null) 
                    { 
                        if(k.CurrentAction  is UI.KeyAction.Keyboard.KBAction o1)    
                        {  
                            return o.KeyAction == o1; }
                    }
                    return false; });
                Logger.Trace("Selected index = {0} , and key name = {1}", idx.DeviceOffset,k.CurrentAction.Name);
                b.Set(idx.DeviceOffset, true);
            }
            // Writes the 120 bits back as 15 bytes at 0x30, low bit first, mirroring how
            // GetCustomLightingOfSelectedKey reads them.
            b.CopyTo(LightParam, 0x30);

            WriteLightingPacket(GetLigthingPacket());
        }

        /// <summary>
        /// Encodes all of LightParam, so the string also serves as the comparison key for
        /// deduplication in WriteLightingPacket.
        /// </summary>
        public string GetLigthingPacket() {
            return Convert.ToBase64String(LightParam);
        }
        #endregion
    }
}
