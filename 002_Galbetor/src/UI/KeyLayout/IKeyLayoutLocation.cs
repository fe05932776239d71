/*
 * Describes a key's placement as an offset plus a vertical and a horizontal alignment.
 */
using System.Windows;

namespace Galbetor.UI.KeyLayout
{
    public interface IKeyLayoutLocation
    {
        int Offset { get; }
        VerticalAlignment Vertical { get; }
        HorizontalAlignment Horizontal { get; }
    }
}
