/*
 * Declares an empty lighting effect type, with no members or behavior.
 */
using System.Reactive.Disposables;
using System.Windows;

namespace Galbetor.Module.K300.Protocol
{
    public class LightingEffect
    {
    }
}
