/*
 * Attached property that lets a key button carry its own outline shape as a Geometry, so a button
 * template can draw a border of any shape. It is read and written through the static Get/Set pair
 * below.
 */
using System.Windows;
using System.Windows.Media;

namespace Galbetor.UI.KeyLayout
{
    public class ButtonBorderPathGeometryExtension
    {
        /// <summary>
        /// Registered under the name "BorderPathGeometry" even though the field name says Toggle.
        /// The default is null, and the getter's "as" cast returns null for any value that is not a
        /// Geometry.
        /// </summary>
        public static readonly DependencyProperty BorderPathGeometryToggleProperty =
            DependencyProperty.RegisterAttached("BorderPathGeometry", typeof(Geometry),
                                                typeof(ButtonBorderPathGeometryExtension),
                                                new PropertyMetadata(null));

        public static void SetBorderPathGeometry(UIElement element, Geometry value)
        {
            element.SetValue(BorderPathGeometryToggleProperty, value);
        }

        public static Geometry GetBorderPathGeometry(UIElement element)
        {
            return element.GetValue(BorderPathGeometryToggleProperty) as Geometry;
        }
    }
}
