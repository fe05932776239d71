/*
 * Three boolean attached properties let a key button template react to selection state.
 * KeyLayoutButtonView pushes the view model's IsSelected into IsChecked. Its click handler reads
 * EnableToggle: when it is false, a click opens the context menu; when it is true, the click flips
 * IsSelected, which then flows back into IsChecked. IsPreviewChecked follows the same Get/Set
 * pattern, and every property defaults to false.
 */
using System.Windows;

namespace Galbetor.UI.KeyLayout
{
    public class ButtonIsCheckedExtension
    {
        /// <summary>
        /// The getter casts straight to bool. This works because the metadata default is false, so
        /// an element that never had the property set still yields a boolean.
        /// </summary>
        public static readonly DependencyProperty IsCheckedToggleProperty =
            DependencyProperty.RegisterAttached("IsChecked", typeof(bool),
                                                typeof(ButtonIsCheckedExtension),
                                                new PropertyMetadata(false));

        public static void SetIsChecked(UIElement element, bool value)
        {
            element.SetValue(IsCheckedToggleProperty, value);
        }

        public static bool GetIsChecked(UIElement element)
        {
            return (bool)element.GetValue(IsCheckedToggleProperty);
        }

        /// <summary>
        /// A click only looks at this property when the button has a ContextMenu. While it is
        /// false, the menu is built and opened; while it is true, the button behaves like a toggle
        /// instead.
        /// </summary>
        public static readonly DependencyProperty EnableToggleProperty =
            DependencyProperty.RegisterAttached("EnableToggle", typeof(bool),
                                                typeof(ButtonIsCheckedExtension),
                                                new PropertyMetadata(false));

        public static void SetEnableToggle(UIElement element, bool value)
        {
            element.SetValue(EnableToggleProperty, value);
        }

        public static bool GetEnableToggle(UIElement element)
        {
            return (bool)element.GetValue(EnableToggleProperty);
        }

        /// <summary>
        /// This is kept separate from IsChecked so a template can show a checked look without
        /// changing the actual selection.
        /// </summary>
        public static readonly DependencyProperty IsPreviewCheckedProperty =
            DependencyProperty.RegisterAttached("IsPreviewChecked", typeof(bool),
                                                typeof(ButtonIsCheckedExtension),
                                                new PropertyMetadata(false));

        public static void SetIsPreviewChecked(UIElement element, bool value)
        {
            element.SetValue(IsPreviewCheckedProperty, value);
        }

        public static bool GetIsPreviewChecked(UIElement element)
        {
            return (bool)element.GetValue(IsPreviewCheckedProperty);
        }
    }
}
