/*
 * Key location that adds an outline Geometry to the rectangle, offset and alignment it inherits,
 * for keys whose border is not a plain rectangle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Galbetor.UI.KeyLayout
{
    public class KeyLayoutPathLocation : KeyLayoutRectLocation
    {
        /// <summary>
        /// The geometry is stored as passed, and it may be null.
        /// </summary>
        public Geometry BorderPath { get; }

        public KeyLayoutPathLocation(int offset, double x, double y, double width, double height, Geometry path,
                                    VerticalAlignment vertical = VerticalAlignment.Center,
                                    HorizontalAlignment horizontal = HorizontalAlignment.Center) :
            base(offset, x, y, width, height, vertical, horizontal)
        {
            BorderPath = path;
        }
    }
}
