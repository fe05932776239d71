/*
 * Maps a K500 device's layout code, read from the "deviceMode" entry of its Extra data, to the key
 * tables and names for that layout. Every lookup starts with GetK500KeyboardLayout. So each call
 * reads Extra again, and on failure it shows the error box again and falls back to code 0. The
 * three table lookups share one mapping: 0 to the 104 tables, 1 to 105, 106 to 106, 2 to 107 and
 * 108 to 108. Any other code gives null. GetAcceptPS2Set1Scancode builds on the lighting table to
 * gather keyboard scancodes.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;

using System.Windows;

using Newtonsoft.Json.Linq;
using Galbetor.Service;
using Galbetor.UI;
using Galbetor.UI.KeyLayout;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Keyboard;

using Galbetor.Module.K500.Protocol.Layout.Mutation;

namespace Galbetor.Module.K500
{
    /// <summary>
    ///     A static helper class to using K500 Specfication
    /// </summary>
    public static class K500Extra
    {
        // default to us 104
        // 0 (for unknow keyboard layout)
        public static int GetK500KeyboardLayout(this PrimitiveDevice device)
        {
            // Any exception while reading or converting the value lands in the catch below.
            try
            {
                var device_mode = device.Extra["deviceMode"].ToObject<int>();
                return device_mode;
            }
            catch (Exception)
            {
                // The box is modal, so the calling lookup waits until the user closes it before
                // the fallback value is returned.
                MessageBox.Show("Sorry! We cann't detect your K500 device, please updating this Application.");
            }

            // Reached only after a failure. 0 selects the same tables as a device reporting code
            // 0, so a failed read still yields usable tables.
            return 0;
        }


        public static string GetLayoutAwareableName(this PrimitiveDevice device)
        {
            // For a device reporting code 1 this gives "K500_1".
            return $"K500_{device.GetK500KeyboardLayout()}";
        }

        public static string GetK500LayoutAwareableName(this PrimitiveDevice device, string name = null)
        {
            // Without a name the result matches GetLayoutAwareableName. With name "Game" and code
            // 1 it gives "K500_1_Game".
            if(name == null)
                return $"K500_{device.GetK500KeyboardLayout()}";

            return $"K500_{device.GetK500KeyboardLayout()}_{name}";
        }

        public static ISet<KeyPosition> GetDeviceMatrixOfLighting(this PrimitiveDevice device)
        {
            var keyboard_layout = device.GetK500KeyboardLayout();

            // Stays null when the code matches no case, so callers get null for an unrecognized
            // layout.
            ISet<KeyPosition> key_position_definition = null;

            // The codes are not contiguous: 2 maps to the 107 table, while 106 and 108 use their
            // own numbers.
            switch(keyboard_layout)
            {
                case 0:
                    key_position_definition = US104LayoutLighting.KeyMatrix;
                    break;
                case 1:
                    key_position_definition = US105LayoutLighting.KeyMatrix;
                    break;
                case 106:
                    key_position_definition = US106LayoutLighting.KeyMatrix;
                    break;
                case 2:
                    key_position_definition = US107LayoutLighting.KeyMatrix;
                    break;
                case 108:
                    key_position_definition = US108LayoutLighting.KeyMatrix;
                    break;
            }

            return key_position_definition;
        }

        public static ISet<KeyPosition> GetDeviceMatrixOfAction(this PrimitiveDevice device)
        {
            var keyboard_layout = device.GetK500KeyboardLayout();

            ISet<KeyPosition> key_position_definition = null;

            // Uses the same code-to-layout mapping as the lighting lookup but returns the
            // key-action tables, which ProfileViewModel pairs with the profile's stored actions.
            switch (keyboard_layout)
            {
                case 0:
                    key_position_definition = US104LayoutKeyboard.KeyMatrix;
                    break;
                case 1:
                    key_position_definition = US105LayoutKeyboard.KeyMatrix;
                    break;
                case 106:
                    key_position_definition = US106LayoutKeyboard.KeyMatrix;
                    break;
                case 2:
                    key_position_definition = US107LayoutKeyboard.KeyMatrix;
                    break;
                case 108:
                    key_position_definition = US108LayoutKeyboard.KeyMatrix;
                    break;
            }

            return key_position_definition;
        }

        public static IList<IKeyLayoutLocation> GetLogicLayout(this PrimitiveDevice device)
        {
            var keyboard_layout = device.GetK500KeyboardLayout();

            IList<IKeyLayoutLocation> layout_location = null;

            // Returns the on-screen key locations; both layout builders in ProfileViewModel join
            // these to a matrix by Offset.
            switch (keyboard_layout)
            {
                case 0:
                    layout_location = Galbetor.UI.KeyLayout.Mutation.Standard104.Locations;
                    break;
                case 1:
                    layout_location = Galbetor.UI.KeyLayout.Mutation.Standard105.Locations;
                    break;
                case 106:
                    layout_location = Galbetor.UI.KeyLayout.Mutation.Standard106.Locations;
                    break;
                case 2:
                    layout_location = Galbetor.UI.KeyLayout.Mutation.Standard107.Locations;
                    break;
                case 108:
                    layout_location = Galbetor.UI.KeyLayout.Mutation.Standard108.Locations;
                    break;
            }


            return layout_location;
        }

        /// <summary>
        /// Not an extension method, so the device is passed as a plain argument.
        /// </summary>
        public static ISet<byte[]> GetAcceptPS2Set1Scancode(PrimitiveDevice device)
        {
            var s = new HashSet<byte[]>();

            foreach(var keyboard_scancode_definition in device.GetDeviceMatrixOfLighting())
            {
                // Keys whose action is not a KBAction add nothing to the set.
                if(keyboard_scancode_definition.KeyAction is KBAction kb)
                {
                    s.Add(kb.Scancode);
                }
            }

            return s;
        }
    }
}
