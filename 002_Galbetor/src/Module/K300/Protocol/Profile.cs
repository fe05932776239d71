/*
 * Parses and rebuilds a device profile record with a fixed 0x200-byte header followed by macro
 * data. The header holds a 0x40-byte name, a 0x140-byte key matrix, a 0x40-byte lighting block
 * read by Lighting, and a 0x40-byte game-mode block. Macros follow in 0x100-byte chunks.
 * GetRawPacket writes the fields back in the same order. Game-mode flags live at fixed GameMode
 * bytes. The disable setters post the block on the device's MessageBus only when a byte changes,
 * while the enable flag changes locally.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using ReactiveUI;
using Splat;
using Newtonsoft.Json.Linq;
using LiteDB;
using NLog;
using ILogger = NLog.ILogger;
namespace Galbetor.Module.K300.Protocol
{
    public partial class Profile
    {
        public byte[] Name;
        public KeyMatrix KeyActions;
        public Lighting LightingParam;
        public byte[] GameMode;
        private readonly DeviceClient CurrentDeviceClient;
        /// <summary>
        /// MemoryStream.GetBuffer can return a backing array longer than the written data, so the
        /// bytes are trimmed to stream.Length.
        /// </summary>
        public byte[] GetRawPacket()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(Name);
            writer.Write(KeyActions.Matrix);
            writer.Write(LightingParam.LightParam);
            writer.Write(GameMode);
            if (KeyActions.Macros != null)
            {
                foreach (var m in KeyActions.Macros)
                {
                    writer.Write(m);
                }
            }
            return stream.GetBuffer().Take((int)stream.Length).ToArray();
        }
        public Profile(DeviceClient deviceClient, BinaryReader reader)
        {
            CurrentDeviceClient = deviceClient;
            // The lighting and action key matrices are looked up per device before parsing,
            // because Lighting and KeyMatrix both need them.
            Parse(reader, K300Extra.GetDeviceMatrixOfLighting(CurrentDeviceClient.Device), K300Extra.GetDeviceMatrixOfAction(CurrentDeviceClient.Device));
        }

        private void Parse(BinaryReader reader, ISet<UI.KeyLayout.KeyPosition> lighting_key_matrix, ISet<UI.KeyLayout.KeyPosition> action_key_matrix)
        {
            Name = reader.ReadBytes(0x40);
            var key_matrix = reader.ReadBytes(0x140);
            // Lighting reads its 0x40 bytes from the same reader here, so this call must stay
            // between the key matrix read and the GameMode read.
            LightingParam = new Lighting(reader, lighting_key_matrix, CurrentDeviceClient.Device);
            GameMode = reader.ReadBytes(0x40);
            var macros = new List<byte>();
            // Reads 0x100-byte chunks until a short read. A trailing partial chunk is dropped, so
            // 0x250 bytes of remaining data keep 0x200 bytes of macros.
            for (;;)
            {
                byte[] data = reader.ReadBytes(0x100);
                if (data.Length != 0x100)
                {
                    break;
                }
                else
                {
                    macros.AddRange(data);
                }
            }
            KeyActions = new KeyMatrix(CurrentDeviceClient.Device, CurrentDeviceClient.CurrentMacroManager as UI.Macro.MacroManager, key_matrix, macros.ToArray(), action_key_matrix);
        }

        internal bool GetGameModeDisableWin()
        {
            return GameMode[0x01] != 0;
        }
        internal bool GetGameModeDisableShiftTab()
        {
            return GameMode[0x04] != 0;
        }
        internal bool GetGameModeDisableAltTab()
        {
            return GameMode[0x02] != 0;
        }
        internal bool GetGameModeDisableAltF4()
        {
            return GameMode[0x03] != 0;
        }

        internal string GetGameModePacket()
        {
            return Convert.ToBase64String(GameMode);
        }

        /// <summary>
        /// Sends the current GameMode as Base64 under the device-path contract on the message bus.
        /// </summary>
        private void WriteGameModePacket(string game_mode_packet)
        {
            Locator.Current.GetService<MessageBus>(CurrentDeviceClient.Device.DevicePath)
                .SendMessage(GetGameModePacket(), "WriteGameModePacket");
        }

        /// <summary>
        /// Each disable setter stores 1 or 0 and sends only if the byte changed, so repeating the
        /// same value produces no traffic.
        /// </summary>
        internal void SetGameModeDisableWin(bool disabled)
        {
            byte v = disabled ? (byte)0x01 : (byte)0x00;
            if (GameMode[0x01] != v)
            {
                GameMode[0x01] = v;
                WriteGameModePacket(GetGameModePacket());
            }
        }
        internal void SetGameModeDisableShiftTab(bool disabled)
        {
            byte v = disabled ? (byte)0x01 : (byte)0x00;
            if (GameMode[0x04] != v)
            {
                GameMode[0x04] = v;
                WriteGameModePacket(GetGameModePacket());
            }
        }
        internal void SetGameModeDisableAltTab(bool disabled)
        {
            byte v = disabled ? (byte)0x01 : (byte)0x00;
            if (GameMode[0x02] != v)
            {
                GameMode[0x02] = v;
                WriteGameModePacket(GetGameModePacket());
            }
        }
        internal void SetGameModeDisableAltF4(bool disabled)
        {
            byte v = disabled ? (byte)0x01 : (byte)0x00;
            if (GameMode[0x03] != v)
            {
                GameMode[0x03] = v;
                WriteGameModePacket(GetGameModePacket());
            }
        }


        /// <summary>
        /// Changes byte 0 only locally. Neither this method nor ToggleGameMode sends a packet.
        /// </summary>
        internal void SetGameModeEnable(bool enable)
        {
            GameMode[0x00] = enable ? (byte)0x01 : (byte)0x00;
        }
        internal bool GetGameModelEnable()
        {
            return GameMode[0x00] != 0;
        }

        internal void ToggleGameMode()
        {
            SetGameModeEnable(!GetGameModelEnable());
        }
        private static readonly Logger Logger =
           LogManager.GetCurrentClassLogger();
    }
}
