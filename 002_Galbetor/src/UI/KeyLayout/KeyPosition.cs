using System.Windows;
using System.Windows.Controls;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyLayout.ViewModel;

namespace Galbetor.UI.KeyLayout
{
    public class KeyPosition
    {
        /// <summary>
        /// The layout button id becomes Offset. It is kept separate from DeviceOffset, the device's
        /// own numbering.
        /// </summary>
        public KeyPosition(int layout_button_id, int device_offset, IBareButtonAction action)
        {
            Offset = layout_button_id;
            DeviceOffset = device_offset;
            KeyAction = action;
        }

        public int Offset { get; }

        public int DeviceOffset { get; }

        public IBareButtonAction KeyAction { get; }
    }
}
