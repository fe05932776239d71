/*
 * Parses and re-serializes one device profile: a 64-byte name, a 256-byte key-action table, the
 * 64-byte lighting block, a 64-byte game-mode block, then macro data in 256-byte chunks. Parse
 * reads these in that order, passes the lighting part to Lighting and the keys plus macros to
 * KeyMatrix, and GetRawPacket writes them back in the same order. The game-mode bytes are flags
 * edited in place; the per-key setters send the block over the device's message bus only when a
 * byte changes.
 */
using Galbetor.Utility;
using Microsoft.Win32;
using Newtonsoft.Json;
using NLog;
using ReactiveUI;
using Splat;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galbetor.UI.KeyLayout;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Keyboard;
using Galbetor.UI.KeyAction.Mouse;
using Galbetor.Module.K500;
using Galbetor.UI.Macro;

namespace Galbetor.Module.K500.Protocol
{
    public class Profile
    {
        public byte[] Name;
        public KeyMatrix KeyActions;
        public Lighting LightingParam;
        public byte[] GameMode;

        private DeviceClient CurrentDeviceClient;

        /// <summary>
        /// GetBuffer returns the stream's whole internal array, which can be longer than the data
        /// written, so it is cut to m.Length.
        /// </summary>
        public byte[] GetRawPacket()
        {
            var m = new MemoryStream();
            var bw = new BinaryWriter(m);
            bw.Write(Name);
            bw.Write(KeyActions.Matrix);
            bw.Write(LightingParam.LightParam);
            bw.Write(GameMode);

            if (KeyActions.Macros != null)
            {
                foreach (byte[] p in KeyActions.Macros)
                {
                    bw.Write(p);
                }
            }

            return m.GetBuffer().Take((int)m.Length).ToArray();
        }

        /// <summary>
        /// The device's lighting and action key matrices are looked up first, because Lighting and
        /// KeyMatrix need them during parsing.
        /// </summary>
        public Profile(DeviceClient deviceClient, BinaryReader reader)
        {
            CurrentDeviceClient = deviceClient;
            Parse(reader, K500Extra.GetDeviceMatrixOfLighting(CurrentDeviceClient.Device), 
                K500Extra.GetDeviceMatrixOfAction(CurrentDeviceClient.Device));
        }

        private void Parse(BinaryReader reader, 
            ISet<KeyPosition> lighting_key_matrix, 
            ISet<KeyPosition> action_key_matrix)
        {
            Name = reader.ReadBytes(64);

            // Held until the macro data has been read, because KeyMatrix is built from both at the
            // end.
            var TempKeyActions = reader.ReadBytes(256);
            // Lighting reads its own 64 bytes here, so this call must stay between the key-action
            // and game-mode reads.
            LightingParam = new Lighting(reader, 
                lighting_key_matrix,
                CurrentDeviceClient.Device);
            GameMode = reader.ReadBytes(64);

            var macroStore = new List<byte>();
            // Reads 256-byte chunks until a read comes back short, discarding any trailing partial
            // chunk: 600 remaining bytes give two chunks (512 bytes) and the last 88 are dropped.
            while (true)
            {
                var a = reader.ReadBytes(256);

                if (a.Length != 256)
                {
                    break;
                }

                macroStore.AddRange(a);
            }

            KeyActions = new KeyMatrix(CurrentDeviceClient.Device, 
                CurrentDeviceClient.CurrentMacroManager as MacroManager, TempKeyActions, 
                macroStore.ToArray(), 
                action_key_matrix);
        }

        /// <summary>
        /// Flag bytes: 0 enables game mode, 1 Windows key, 2 Alt+Tab, 3 Alt+F4 and 4 Shift+Tab; any
        /// nonzero value counts as set.
        /// </summary>
        internal bool GetGameModeDisableWin()
        {
            return GameMode[1] != 0;
        }

        internal bool GetGameModeDisableShiftTab()
        {
            return GameMode[4] != 0;
        }

        internal bool GetGameModeDisableAltTab()
        {
            return GameMode[2] != 0;
        }

        internal bool GetGameModeDisableAltF4()
        {
            return GameMode[3] != 0;
        }

        internal string GetGameModePacket()
        {
            var str = Convert.ToBase64String(GameMode);
            return str;
        }

        /// <summary>
        /// Publishes the base64 game-mode block on the device's message bus under the tag
        /// "WriteGameModePacket".
        /// </summary>
        private void WriteGameModePacket(string game_mode_packet)
        {
            Locator.Current.GetService<MessageBus>(CurrentDeviceClient.Device.DevicePath).SendMessage<string>(GetGameModePacket(), "WriteGameModePacket");
        }

        /// <summary>
        /// Stores 1 or 0 and sends only when the byte actually changes, so repeated calls with the
        /// same value send nothing; the other three setters work the same way.
        /// </summary>
        internal void SetGameModeDisableWin(bool disabled)
        {
            byte bv = disabled ? (byte)0x1 : (byte)0x0;

            if (GameMode[1] != bv)
            {
                GameMode[1] = bv;
                WriteGameModePacket(GetGameModePacket());
            }
        }

        internal void SetGameModeDisableShiftTab(bool disabled)
        {
            byte bv = disabled ? (byte)0x1 : (byte)0x0;

            if (GameMode[4] != bv)
            {
                GameMode[4] = bv;
                WriteGameModePacket(GetGameModePacket());
            }
        }

        internal void SetGameModeDisableAltTab(bool disabled)
        {
            byte bv = disabled ? (byte)0x1 : (byte)0x0;

            if (GameMode[2] != bv)
            {
                GameMode[2] = bv;
                WriteGameModePacket(GetGameModePacket());
            }
        }

        internal void SetGameModeDisableAltF4(bool disabled)
        {
            byte bv = disabled ? (byte)0x1 : (byte)0x0;

            if (GameMode[3] != bv)
            {
                GameMode[3] = bv;
                WriteGameModePacket(GetGameModePacket());
            }
        }

        /// <summary>
        /// Changes only byte 0 in memory; unlike the per-key setters it sends nothing.
        /// </summary>
        internal void SetGameModeEnable(bool enable)
        {
            var new_state = enable ? (byte)0x1 : (byte)0x0;
            GameMode[0] = new_state;
        }

        internal bool GetGameModelEnable()
        {
            return GameMode[0] != 0;
        }

        /// <summary>
        /// Any nonzero byte 0 reads as enabled, so toggling stores 0, and 0 becomes 1.
        /// </summary>
        internal void ToggleGameMode()
        {
            SetGameModeEnable(!GetGameModelEnable());
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
