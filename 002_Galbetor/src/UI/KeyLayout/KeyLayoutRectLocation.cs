/*
 * Immutable description of where a key sits on the layout: an offset plus a rectangle and the
 * alignment of content inside it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galbetor.UI.KeyLayout
{
    /// <summary>
    /// Struct keyboard display button position
    /// </summary>
    public class KeyLayoutRectLocation : IKeyLayoutLocation
    {
        public KeyLayoutRectLocation(int offset, double x, double y, double width, double height,
                                    VerticalAlignment vertical = VerticalAlignment.Center,
                                    HorizontalAlignment horizontal = HorizontalAlignment.Center)
        {
            Offset = offset;
            // The WPF Rect constructor throws ArgumentException when the width or height is
            // negative. For example, (10, 20, 40, 30) gives a rectangle spanning x 10–50 and y
            // 20–50.
            Location = new Rect(x, y, width, height);
            Vertical = vertical;
            Horizontal = horizontal;
        }

        public Rect Location { get; }

        public int Offset { get; }

        public VerticalAlignment Vertical { get; }

        public HorizontalAlignment Horizontal { get; }
    }
}
