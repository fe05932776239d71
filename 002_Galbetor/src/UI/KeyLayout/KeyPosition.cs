/*
 * Pairs a key's layout index with its device offset and the action bound to that key.
 */
using System.Windows;
using System.Windows.Controls;
using Galbetor.UI.KeyAction.Interface;

namespace Galbetor.UI.KeyLayout
{
    public class KeyPosition
    {
        public KeyPosition(int id, int offset, IBareButtonAction kbAction)
        {
            // The id parameter becomes Offset, and the offset parameter becomes DeviceOffset.
            Offset = id;
            DeviceOffset = offset;
            KeyAction = kbAction;
        }

        public int Offset { get; }

        public int DeviceOffset { get; }

        public IBareButtonAction KeyAction { get; }
    }
}
