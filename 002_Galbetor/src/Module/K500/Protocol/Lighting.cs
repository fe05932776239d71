/*
 * Holds one 64-byte lighting parameter block of a keyboard profile, edits it in place and pushes
 * it to the device. Each effect setter writes that effect's colours into the block and stamps the
 * mode byte at index 1. SetLightingEffect, SetPrimaryColor, SetAuxColor, SetFrequency and
 * SetCustomLightingOfSelectedKey then encode the whole block as base64 and pass it to
 * WriteLightingPacket, which skips the send when the text equals the last one sent. Colour choices
 * are also kept per effect in a LiteDB file, so GetColor and GetColorAlt can return either the
 * block's bytes or the last saved colour. The Effects table ties list index, internal name, label
 * and setter together, and GetEffect maps the mode byte back to that index.
 */
using ReactiveUI;
using Splat;
using NLog;
using Galbetor.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Resources;
using System.Collections;
using LiteDB;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyLayout;
using Legion.Pelvevo;

namespace Galbetor.Module.K500.Protocol
{
    public class Lighting
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Raw parameter block filled by the constructor and written back as-is by
        /// Profile.GetRawPacket, so setters only overwrite bytes and never resize it. Index 1 is
        /// the mode, 2 brightness, 3 frequency, 16-18 primary RGB, 20-22 aux RGB, 24-42 the palette
        /// slots and 48 onward the per-key bitmask.
        /// </summary>
        public byte[] LightParam;
        /// <summary>
        /// Key positions whose DeviceOffset selects a bit of the per-key bitmask; used to translate
        /// between bits and key actions in both directions.
        /// </summary>
        public ISet<KeyPosition> KeyMatrix;
        private readonly Service.PrimitiveDevice Device;
        /// <summary>
        /// Base64 text of the last block sent; it starts null, so the first write always goes out,
        /// because no base64 string compares equal to null.
        /// </summary>
        protected string buffered_lighting_packet; 

        /// <summary>
        /// List order defines the effect index used everywhere else (surfing 0, static 1, ...
        /// customize 10), which differs from the mode byte each setter writes; GetEffect converts
        /// between them. Each entry holds the name for GetEffectByName, the localized label and a
        /// delegate taking the primary and alternate colours, which most effects ignore.
        /// </summary>
        private static List<(string, string, Action<Lighting, Color, Color>)> Effects { get; } =
            new List<(string, string, Action<Lighting, Color, Color>)>
            {
                ("surfing", Internationalization.FindString("Legion.Keyboard.Lighting.Surfing"),
                    (Lighting l, Color c, Color c_alt) => l.SetEffectSurfing()),
                ("static", Internationalization.FindString("Legion.Keyboard.Lighting.Static"),
                    (Lighting l, Color c, Color c_alt) => l.SetEffectStatic(c)),
                ("spiral", Internationalization.FindString("Legion.Keyboard.Lighting.Spiral"),
                    (Lighting l, Color c, Color c_alt) => l.SetEffectSpiral()),
                ("drifting", Internationalization.FindString("Legion.Keyboard.Lighting.Drifting"),
                    (Lighting l, Color c, Color c_alt) => l.SetEffectDrifting()),
                ("breathing", Internationalization.FindString("Legion.Keyboard.Lighting.Breathing"),
                    (Lighting l, Color c, Color c_alt) => l.SetEffectBreathing(c ,c_alt)),
                ("breathing_rainbow",
                    Internationalization.FindString("Legion.Keyboard.Lighting.BreathingRainbow"),
                    (Lighting l, Color c, Color c_alt) => l.SetEffectBreathingRainbow()),
                ("starlight", Internationalization.FindString("Legion.Keyboard.Lighting.Starlight"),
                    (Lighting l, Color c, Color c_alt) => l.SetEffectStarlight()),
                ("starlight_dual_colors", Internationalization.FindString("Legion.Keyboard.Lighting.StarlightDaulColors"),
                    (Lighting l, Color c, Color c_alt) => l.SetEffectStartlightDualColors(c, c_alt)),
                ("laser", Internationalization.FindString("Legion.Keyboard.Lighting.Laser"),
                    (Lighting l, Color c, Color c_alt) => l.SetEffectLaser()),
                ("fading_trace", Internationalization.FindString("Legion.Keyboard.Lighting.FadingTrace"),
                    (Lighting l, Color c, Color c_alt) => l.SetEffectFadingTrace(c)),
                ("customize", Internationalization.FindString("Legion.Keyboard.Lighting.Customize"),
                    (Lighting l, Color c, Color c_alt) => l.SetEffectCustomize(c))
            };
        /// <summary>
        /// Filled by the static constructor with the labels in Effects order, so position i here is
        /// the index SetLightingEffect expects.
        /// </summary>
        public static List<string> EffectOptions { get; } = new List<string>();

        static Lighting()
        {
            foreach (var effect in Effects)
            {
                EffectOptions.Add(effect.Item2);
            }
        }

        /// <summary>
        /// Only the primary slot 16-18 and the mode byte change; the alpha of c is dropped and the
        /// aux bytes keep their old values.
        /// </summary>
        public void SetEffectStatic(Color c)
        {
            LightParam[16] = c.R;
            LightParam[17] = c.G;
            LightParam[18] = c.B;
            LightParam[1] = 1;
        }

        /// <summary>
        /// Multi-colour effects load the fixed palette first and then set their own mode byte (2
        /// here); the mode byte alone tells the effects apart.
        /// </summary>
        public void SetEffectSpiral()
        {
            SetColorfull();
            LightParam[1] = 2;
        }

        public void SetEffectLaser()
        {
            SetColorfull();
            LightParam[1] = 3;
        }

        public void SetEffectSurfing()
        {
            SetColorfull();
            LightParam[1] = 11;
        }

        public void SetEffectDrifting()
        {
            SetColorfull();
            LightParam[1] = 4;
        }

        /// <summary>
        /// Writes the same colour bytes as the static effect; only mode 5 distinguishes it.
        /// </summary>
        public void SetEffectFadingTrace(Color c)
        {
            LightParam[16] = c.R;
            LightParam[17] = c.G;
            LightParam[18] = c.B;
            LightParam[1] = 5;
        }

        /// <summary>
        /// Mode 6 is the one IsLayoutEnable tests, the mode in which the per-key bitmask from byte
        /// 48 applies.
        /// </summary>
        public void SetEffectCustomize(Color c)
        {
            LightParam[16] = c.R;
            LightParam[17] = c.G;
            LightParam[18] = c.B;
            LightParam[1] = 6;
        }

        /// <summary>
        /// Primary colour goes to 16-18 and the alternate colour to 20-22, the same slots
        /// SetPrimaryColor and SetAuxColor edit later.
        /// </summary>
        public void SetEffectBreathing(Color c, Color c_alt)
        {
            LightParam[16] = c.R;
            LightParam[17] = c.G;
            LightParam[18] = c.B;

            LightParam[20] = c_alt.R;
            LightParam[21] = c_alt.G;
            LightParam[22] = c_alt.B;

            LightParam[1] = 7;
        }
        /// <summary>
        /// Sets only the primary slot to fixed values; the mode and all other bytes are left
        /// unchanged.
        /// </summary>
        protected void SetDefaultPrimaryColor()
        {
            LightParam[16] = 0x25;
            LightParam[17] = 0x7e;
            LightParam[18] = 0xef;
        }

        /// <summary>
        /// Sets each aux byte to 255 without touching the mode byte.
        /// </summary>
        protected void SetDefaultAuxColor()
        {
            LightParam[20] = 255;
            LightParam[21] = 255;
            LightParam[22] = 255;
        }
        /// <summary>
        /// Overwrites the primary and aux slots plus five more 3-byte slots at 24, 28, 32, 36 and
        /// 40, each followed by an untouched byte. A colour the user picked earlier is therefore
        /// replaced in the block, while its database copy stays.
        /// </summary>
        protected void SetColorfull()
        {
            LightParam[16] = 0xff;
            LightParam[17] = 0x00;
            LightParam[18] = 0x00;
            LightParam[20] = 0xff;
            LightParam[21] = 0xff;
            LightParam[22] = 0xff;
            LightParam[24] = 0x00;
            LightParam[25] = 0xff;
            LightParam[26] = 0x00;
            LightParam[28] = 0x00;
            LightParam[29] = 0x00;
            LightParam[30] = 0xff;
            LightParam[32] = 0xff;
            LightParam[33] = 0x00;
            LightParam[34] = 0xff;
            LightParam[36] = 0xff;
            LightParam[37] = 0xff;
            LightParam[38] = 0x00;
            LightParam[40] = 0x00;
            LightParam[41] = 0xff;
            LightParam[42] = 0xff;
        }

        public void SetEffectBreathingRainbow()
        {   
            SetColorfull();
            LightParam[1] = 8 ;
        }

        public void SetEffectStarlight()
        {
            SetColorfull();
            LightParam[1] = 9;
        }

        /// <summary>
        /// Same two-slot layout as breathing, with mode 10.
        /// </summary>
        public void SetEffectStartlightDualColors(Color c, Color c_alt)
        {
            LightParam[16] = c.R;
            LightParam[17] = c.G;
            LightParam[18] = c.B;

            LightParam[20] = c_alt.R;
            LightParam[21] = c_alt.G;
            LightParam[22] = c_alt.B;

            LightParam[1] = 10;
        }

        /// <summary>
        /// True only while the mode byte maps to the customize entry, which means mode 6.
        /// </summary>
        internal bool IsLayoutEnable()
        {
            if (GetEffect() == GetEffectByName("customize"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// value is an index into Effects, not a mode byte: value 1 runs SetEffectStatic, which
        /// writes mode 1, while value 0 runs SetEffectSurfing, which writes mode 11. An index
        /// outside the list throws ArgumentOutOfRangeException before anything is saved or sent.
        /// </summary>
        internal void SetLightingEffect(int value, Color c, Color c_alt)
        {
            Logger.Trace("lighting {0}", value);
            Effects[value].Item3(this, c, c_alt);
            /* Save history to datebase*/
            SaveHistoryColor(value, c, c_alt);
            // Sent after the colours are saved; if the setter produced an identical block,
            // WriteLightingPacket drops it.
            WriteLightingPacket(GetLigthingPacket());
        }

        /// <summary>
        /// effect only keys the saved history record; the aux bytes change whichever effect is
        /// active.
        /// </summary>
        internal void SetAuxColor(int effect, Color value)
        {
            LightParam[20] = value.R;
            LightParam[21] = value.G;
            LightParam[22] = value.B;
            SaveHistoryAuxColor(effect,value);
            WriteLightingPacket(GetLigthingPacket());
        }

        /// <summary>
        /// Same steps as SetAuxColor, applied to the primary slot 16-18 and the record's primary
        /// fields.
        /// </summary>
        internal void SetPrimaryColor(int effect, Color value)
        {
            LightParam[16] = value.R;
            LightParam[17] = value.G;
            LightParam[18] = value.B;
            SaveHistoryPrimaryColor(effect,value);
            WriteLightingPacket(GetLigthingPacket());
        }
        /// <summary>
        /// LightingParam
        /// [0] default 0
        /// [1] effect mode :
        ///         static = 1   
        ///         spiral = 2
        ///         laser = 3
        ///         drifting = 4
        ///         fading trace = 5
        ///         customize = 6
        ///         breathing = 7
        /// [2] brightness = 0, 1, 2      
        /// [3] frequency = 0, 1, 2, 3
        /// [4] default 0
        /// [5] default 0
        /// [6] default 0
        /// [7] default 0
        /// [8] default 0
        /// [9] default 0
        /// [10] default 0
        /// [11] default 0
        /// [12] default 0
        /// [13] default 0
        /// [14] default 0
        /// [15] default 0
        /// [16] color picker for effect {1, 5, 6, 7, 10} 
        /// [17] color picker for effect {1, 5, 6, 7, 10} 
        /// [18] color picker for effect {1, 5, 6, 7, 10} 
        /// [19] default 0
        /// [20] Aux Primary for effect breathing 
        /// [21] Aux Primary for effect breathing 
        /// [22] Aux Primary for effect breathing 
        /// [23] default 0
        /// [24-31] pallet for effect 'spiral'
        /// [32-39] pallet for effect 'spiral'
        /// [40-47] pallet for effect 'spiral'
        /// [48-63] custom layout
        /// </summary>
        public Lighting(BinaryReader reader, ISet<KeyPosition> Matrix, Service.PrimitiveDevice device)
        {
            // Consumes exactly the next 64 bytes of the profile stream, leaving the reader at the
            // game-mode block that Profile.Parse reads next.
            LightParam = reader.ReadBytes(64);
            Device = device;
            KeyMatrix = Matrix;
        }

        /// <summary>
        /// Returns the list position of the first entry with that internal name; for example
        /// "customize" gives 10.
        /// </summary>
        protected int GetEffectByName(string name)
        {
            var target = Effects.Where(e => e.Item1 == name).FirstOrDefault();
            return Effects.IndexOf(target);
        }

        /// <summary>
        /// Maps the mode byte to an Effects index: mode 11 gives "surfing", index 0, and mode 1
        /// gives "static", index 1. Any mode outside 1-11, including 0, yields -1, which matches
        /// none of the named effects in the Is...Enable checks.
        /// </summary>
        public int GetEffect()
        {
            switch (LightParam[1])
            {
                case 1:
                    return GetEffectByName("static");
                case 2:
                    return GetEffectByName("spiral");
                case 3:
                    return GetEffectByName("laser");
                case 4:
                    return GetEffectByName("drifting");
                case 5:
                    return GetEffectByName("fading_trace");
                case 6:
                    return GetEffectByName("customize");
                case 7:
                    return GetEffectByName("breathing");
                case 8:
                    return GetEffectByName("breathing_rainbow");
                case 9:
                    return GetEffectByName("starlight");
                case 10:
                    return GetEffectByName("starlight_dual_colors");
                case 11:
                    return GetEffectByName("surfing");
                default:
                    return -1;
            }
        }

        /// <summary>
        /// True for the five modes whose setters take the user's primary colour: static, fading
        /// trace, customize, breathing and starlight dual colours.
        /// </summary>
        public bool IsColorEnable()
        {
            if (GetEffect() == GetEffectByName("static"))
            {
                return true;
            }
            if (GetEffect() == GetEffectByName("fading_trace"))
            {
                return true;
            }
            if (GetEffect() == GetEffectByName("customize"))
            {
                return true;
            }
            if (GetEffect() == GetEffectByName("breathing"))
            {
                return true;
            }
            if (GetEffect() == GetEffectByName("starlight_dual_colors"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for the two effects whose setters also write the alternate colour.
        /// </summary>
        public bool IsColorAltEnable()
        {
            if (GetEffect() == GetEffectByName("starlight_dual_colors"))
            {
                return true;
            }
            if (GetEffect() == GetEffectByName("breathing"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True for every named effect except static and customize; an unrecognised mode gives
        /// false.
        /// </summary>
        public bool IsFrequencyEnable()
        {
            if (GetEffect() == GetEffectByName("spiral"))
            {
                return true;
            }
            if (GetEffect() == GetEffectByName("laser"))
            {
                return true;
            }
            if (GetEffect() == GetEffectByName("drifting"))
            {
                return true;
            }
            if (GetEffect() == GetEffectByName("fading_trace"))
            {
                return true;
            }
            if (GetEffect() == GetEffectByName("breathing"))
            {
                return true;
            }
            if (GetEffect() == GetEffectByName("breathing_rainbow"))
            {
                return true;
            }
            if (GetEffect() == GetEffectByName("starlight"))
            {
                return true;
            }
            if (GetEffect() == GetEffectByName("starlight_dual_colors"))
            {
                return true;
            }
            if (GetEffect() == GetEffectByName("surfing"))
            {
                return true;
            }

            return false;
        }

        /* Using Color History Datebase*/
        /* Load through LightParam when init true, default use database*/
        public Color GetColor(int effect, bool init = false)
        {
            // Alpha is forced to 0xFF because the block stores only RGB.
            if (init)
            {
                /* Default load from lightingparam */
                return new Color
                {
                    R = LightParam[16],
                    G = LightParam[17],
                    B = LightParam[18],
                    A = 0xFF
                };
            }
            else
            {
                // Opens the database file for this one call and disposes it on return; FindOne
                // yields the first record saved for the effect.
                using (var db = new LiteDatabase(ColorHistoryDbPath))
                {
                    var colors = db.GetCollection<ColorHistory>("ColorHistory");
                    var color = colors.FindOne(o => (o.Effect == effect));
                    /* return color huistory, if not set return black*/
                    return (color != null)? color.CreateColor() : Color.FromRgb(0x00, 0x00, 0x00);
                }
            }

        }

        /// <summary>
        /// Mirrors GetColor, using the aux bytes 20-22 and the record's alternate colour fields.
        /// </summary>
        public Color GetColorAlt(int effect, bool init = false)
        {
            if (init)
            {
                return new Color
                {
                    R = LightParam[20],
                    G = LightParam[21],
                    B = LightParam[22],
                    A = 0xFF
                };
            }
            else
            {
                using (var db = new LiteDatabase(ColorHistoryDbPath))
                {
                    var colors = db.GetCollection<ColorHistory>("ColorHistory");
                    var color = colors.FindOne(o => (o.Effect == effect));
                    /* return color huistory, if not set return black*/
                    return (color != null)? color.CreateAltColor() : Color.FromRgb(0x00, 0x00, 0x00);
                }
            }

        }

        /// <summary>
        /// Raw byte 3, which SetFrequency keeps within 0-3.
        /// </summary>
        internal int GetFrequency()
        {
            return LightParam[3];
        }

        internal void SetFrequency(int value)
        {
            // Clamps into 0-3: for example 5 becomes 3 and -2 becomes 0, so the byte cast below
            // cannot wrap.
            if (value < 0)
            {
                value = 0;
            }

            if (value > 3)
            {
                value = 3;
            }

            byte new_value = (byte)value;
            LightParam[3] = new_value;
            WriteLightingPacket(GetLigthingPacket());
        }

        public int GetBrightness()
        {
            return LightParam[2];
        }

        /// <summary>
        /// Steps brightness down and wraps around: 2 → 1 → 0 → 2. It only edits byte 2 and sends
        /// nothing itself.
        /// </summary>
        internal void ToggleLightingBrightness()
        {
            byte current_value = LightParam[2];

            if (current_value > 0)
            {
                current_value--;
            }
            else
            {
                current_value = 2;
            }
            LightParam[2] = current_value;
        }

        /// <summary>
        /// The block is published on the MessageBus registered under this device's path with the
        /// tag "WriteLightingPacket"; nothing here touches the device directly.
        /// </summary>
        protected void WriteLightingPacket(string lighting)
        {
            // The same block twice in a row is sent once, and the buffer is updated only when a
            // message actually goes out.
            if (string.Compare(lighting, buffered_lighting_packet) != 0)
            {
                buffered_lighting_packet = lighting;
                Locator.Current.GetService<MessageBus>(Device.DevicePath).SendMessage<string>(lighting, "WriteLightingPacket");
            }
            else
            {
                Logger.Trace("Ignore Write");
            }
        }

        /// <summary>
        /// Per-user LiteDB file shared by GetColor, GetColorAlt and the SaveHistory methods; each
        /// call opens and closes it.
        /// </summary>
        protected string ColorHistoryDbPath = CommonPath.GetFilePath("legion_user_K500_color.db");

        /// <summary>
        /// Reads 15 bytes from index 48 as 120 bits, numbered from the low bit of each byte upward,
        /// so DeviceOffset 10 is byte 49, bit 2 (mask 0x04). A DeviceOffset of 120 or more throws.
        /// It collects the scancodes of set keys whose action is a KBAction and leaves other keys
        /// out.
        /// </summary>
        internal ISet<byte[]> GetCustomLightingOfSelectedKey()
        {
            var bitArray = new BitArray(LightParam.Skip(48).Take(15).ToArray());
            var intList = new HashSet<byte[]>();
            foreach (var k in KeyMatrix)
            {
                if (bitArray[k.DeviceOffset] && k.KeyAction is KBAction o)
                {
                    intList.Add(o.Scancode);
                }
            }

            return intList;
        }

        /// <summary>
        /// Rebuilds the bitmask from scratch, so any key not in the set is turned off. Each action
        /// is matched to the key position whose KeyAction equals its current KBAction; the bits
        /// then overwrite bytes 48-62 and the block is sent.
        /// </summary>
        internal void SetCustomLightingOfSelectedKey(ISet<IDeviceButtonAction> ligting_on_set)
        {
            var bitArray = new BitArray(15*8);
            foreach (var k in ligting_on_set)
            {
                /* Full Search Is Slow*/
                var keyPosition = KeyMatrix.FirstOrDefault(o =>
                {
                    // Actions that are not keyboard actions match no position.
                    if (o == null || !(k.CurrentAction is KBAction o2))
                    {
                        return false;
                    }

                    return o.KeyAction == o2;
                });
                Logger.Trace("Selected index = {0} , and key name = {1}", keyPosition.DeviceOffset, k.CurrentAction.Name);
                bitArray.Set(keyPosition.DeviceOffset, true);
            }
            // 120 bits are copied as 15 bytes starting at 48, so byte 63 keeps its old value.
            bitArray.CopyTo(LightParam, 48);
            WriteLightingPacket(GetLigthingPacket());
        }

        /// <summary>
        /// Base64 of all 64 bytes; this is also the text WriteLightingPacket compares.
        /// </summary>
        public string GetLigthingPacket()
        {
            return Convert.ToBase64String(LightParam);
        }

        /// <summary>
        /// Upserts the effect's record. When none exists it inserts one with only the primary
        /// colour and Channel 0; otherwise it updates the primary fields and keeps the alternate
        /// ones.
        /// </summary>
        protected void SaveHistoryPrimaryColor(int effect, Color c)
        {
            using (var db = new LiteDatabase(ColorHistoryDbPath))
            {
                var colors = db.GetCollection<ColorHistory>("ColorHistory");
                var color = colors.FindOne(o => o.Effect == effect);
                /* if not has any primary color in datebase, insert the teddy */
                if (color == null)
                {
                    colors.Insert(new ColorHistory{ R = c.R, G = c.G, B = c.B, Effect = effect, Channel = 0});
                }
                else
                {
                    color.R = c.R;
                    color.G = c.G;
                    color.B = c.B;
                    colors.Update(color);                    
                }
            }
        }

        /// <summary>
        /// Same upsert for the alternate fields; a new record gets only the alternate colour, with
        /// Channel 0.
        /// </summary>
        protected void SaveHistoryAuxColor(int effect, Color c_alt)
        {        
            using (var db = new LiteDatabase(ColorHistoryDbPath))
            {
                var colors = db.GetCollection<ColorHistory>("ColorHistory");
                var color = colors.FindOne(o => (o.Effect == effect));
                /* if not has any primary color in datebase, insert the teddy */
                if (color == null)
                {
                    colors.Insert(new ColorHistory{Effect = effect, Channel = 0,RAlt = c_alt.R, GAlt = c_alt.G, BAlt = c_alt.B});
                }
                else
                {
                    color.RAlt = c_alt.R;
                    color.GAlt = c_alt.G;
                    color.BAlt = c_alt.B;
                    colors.Update(color);
                }
            }
        }

        /* Save Both Primary Color and Aux Color*/
        protected void SaveHistoryColor(int effect, Color c, Color c_alt)
        {
            // Called by SetLightingEffect before the send, so the history holds both colours
            // passed in even when the chosen effect ignored them.
            using (var db = new LiteDatabase(ColorHistoryDbPath))
            {
                var colors = db.GetCollection<ColorHistory>("ColorHistory");
                var color = colors.FindOne(o => o.Effect == effect);
                /* if not has any primary color in datebase, insert the teddy */
                if (color == null)
                {
                    colors.Insert(new ColorHistory{ R = c.R, G = c.G, B = c.B, Effect = effect, Channel = 0,
                        RAlt = c_alt.R, GAlt = c_alt.G, BAlt = c_alt.B});
                }
                else
                {
                    color.R = c.R;
                    color.G = c.G;
                    color.B = c.B;

                    color.RAlt = c_alt.R;
                    color.GAlt = c_alt.G;
                    color.BAlt = c_alt.B;
                    colors.Update(color);                    
                }
            }          
        }
    }
}
